using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Diagnostics;

namespace GoogleSearch
{
	public partial class App : Application
	{
    /// <summary>
    /// Application constructor
    /// </summary>
    public App()
    {
      this.Startup += this.Application_Startup;
      this.UnhandledException += this.Application_UnhandledException;

      InitializeComponent();
    }

    // Executes when the application is launched
    private void Application_Startup(object sender, StartupEventArgs e)
    {
      this.RootVisual = new MainPage();
    }

    // Code to execute if a non-catchable or unhandled exception occurs
    private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
    {
      // If the app is running outside of the debugger, show the exception in our own error window.
      if (!Debugger.IsAttached)
      {
        // Marking the error handled keeps the runtime from ending the app; with a debugger
        // attached it stays unhandled so the debugger still breaks on it.
        e.Handled = true;
        ChildWindow errorWin = new ErrorWindow(e.ExceptionObject);
        errorWin.Show();
      }
    }
	}
}
