// Stand-in for LotusAPI's application helpers: log, message boxes, single instance, crash handler, registry.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace LotusAPI
{
    public static class Logger
    {
        public static void Debug(string msg) => Write("DEBUG", msg);
        public static void Info(string msg) => Write("INFO", msg);
        public static void Error(string msg) => Write("ERROR", msg);

        static void Write(string level, string msg)
        {
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {msg}");
        }
    }

    public static class DialogUtils
    {
        /// <summary>Shows a message box; a test may put its own answer here.</summary>
        public static Func<string, string, MessageBoxButtons, DialogResult> Show = MessageBox.Show;

        public static void ShowErrMsg(string msg) => Show(msg, "Error", MessageBoxButtons.OK);
        public static void ShowInfoMsg(string msg) => Show(msg, "Information", MessageBoxButtons.OK);

        public static bool AskForPermission(string msg = "Do you want to continue?")
        {
            return Show(msg, "Question", MessageBoxButtons.YesNo) == DialogResult.Yes;
        }
    }

    public static class ThreadUtils
    {
        internal static FileStream lockFile;

        /// <summary>True while another instance of this program holds its lock file.</summary>
        public static bool IsAppRunning()
        {
            try
            {
                lockFile = new FileStream(Path.Combine(Path.GetTempPath(), Application.ProductName + ".lock"),
                    FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                lockFile.Lock(0, 1);
                return false;
            }
            catch (IOException) { return true; }
        }
    }

    public static class AppUtils
    {
        public static void RegisterUnhandledExceptionHandler()
        {
            Application.ThreadException += (s, e) => { Logger.Error(e.Exception.ToString()); DialogUtils.ShowErrMsg(e.Exception.Message); };
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Logger.Error(e.ExceptionObject.ToString());
        }
    }

    /// <summary>Values of this program under HKEY_CURRENT_USER\Software.</summary>
    public static class Registry
    {
        static string appName = Application.ProductName;

        public static void SetApplicationName(string name) { appName = name; }

        public static int GetIntValue(string name, int defaultValue)
        {
            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\" + appName))
                return Convert.ToInt32(key?.GetValue(name) ?? defaultValue);
        }
    }

    public static class Library
    {
        public static void Terminate()
        {
            Console.Out.Flush();
            ThreadUtils.lockFile?.Dispose();
        }
    }
}
