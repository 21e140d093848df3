/*
 * Starts the Windows Forms application. It refuses to start when another instance is running and
 * installs the unhandled-exception handler. It sets visual styles and the registry application
 * name, then creates FormMain through SplashWindow.CreateForm_ and runs it as the main form.
 */
using System;
using System.Windows.Forms;
using Abeo.Controls.Dialogs;
using LotusAPI;
using LotusAPI.HW;

namespace WELDEFEN.App.Multiview3DAlign
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (ThreadUtils.IsAppRunning()) { DialogUtils.ShowErrMsg("App is running!"); return; }

            AppUtils.RegisterUnhandledExceptionHandler();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Registry.SetApplicationName(@"WELDEFEN\App\Multiview3DAlign");
            var main = SplashWindow.CreateForm_<FormMain>(null, Application.ProductName, true, 2000);
            Application.Run(main);
        }
    }
}
