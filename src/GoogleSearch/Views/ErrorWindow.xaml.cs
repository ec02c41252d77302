using System;
using System.Windows;
using System.Windows.Controls;

namespace GoogleSearch
{
  public partial class ErrorWindow : ChildWindow
  {
    // Exception ctor
    public ErrorWindow(Exception e)
    {
      InitializeComponent();

      // A null exception leaves the text box with its XAML default.
      if (e != null)
      {
        // Combine the message and stacktrace into the ErrorTextBox, use new-line to separate
        this.ErrorTextBox.Text = e.Message + Environment.NewLine + Environment.NewLine + e.StackTrace;
      }
    }

    // 404 ctor
    public ErrorWindow(Uri uri)
    {
      InitializeComponent();

      if (uri != null)
      {
        // Show the address of the page that was not found
        this.ErrorTextBox.Text = "Page not found: \"" + uri.ToString() + "\"";
      }
    }

    // Anything else ctor
    public ErrorWindow(string message, string details)
    {
      InitializeComponent();
      // No null check; a null part just concatenates as empty text.
      this.ErrorTextBox.Text = message + Environment.NewLine + Environment.NewLine + details;
    }

    // Executes when the user clicks OK button.
    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult closes the ChildWindow.
      this.DialogResult = true;
    }
  }
}
