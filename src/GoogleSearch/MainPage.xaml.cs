using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Browser;

namespace GoogleSearch
{
  public partial class MainPage : UserControl
  {
    public MainPage()
    {
      InitializeComponent();

      // If the application is already installed, hide the install image and the divider before it
      if (Application.Current.InstallState == InstallState.Installed)
      {
        // Both collapse together so no divider is left standing beside a hidden install image.
        this.InstallImage.Visibility = this.Divider2.Visibility = Visibility.Collapsed;
      }
    }

    // Navigated event handler.
    // Update the link that is selected based on the page loaded.
    private void ContentFrame_Navigated(object sender, NavigationEventArgs e)
    {
      foreach (UIElement child in this.LinksStackPanel.Children)
      {
        HyperlinkButton hb = child as HyperlinkButton;
        if (hb != null && hb.NavigateUri != null)
        {
          // Only an exact match of the full URI text activates a link; any other form of the same
          // address leaves every link inactive. Children without a NavigateUri are skipped.
          if (hb.NavigateUri.ToString().Equals(e.Uri.ToString()))
          {
            VisualStateManager.GoToState(hb, "ActiveLink", true);
          }
          else
          {
            VisualStateManager.GoToState(hb, "InactiveLink", true);
          }
        }
      }
    }

    // Navigation failed event handler.
    // Show an error dialog.
    private void ContentFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
    {
      // Marked handled so the frame does not raise the failure as an exception; the error window
      // reports it instead.
      e.Handled = true;
      ChildWindow errorWin = new ErrorWindow(e.Uri);
      errorWin.Show();
    }

    // Event handler for clicking install image
    private void InstallImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Silverlight accepts Install only from a user-initiated event such as this click.
      Application.Current.Install();
    }
  }
}
