/*
 * Starts the program behind a splash screen, or signals a named event and exits when too many
 * copies already run. Any unhandled UI exception is appended to a log file and shown, then marked
 * handled.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace IxbeZo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Win32 values: GWL_STYLE is the GetWindowLong index for style bits, SW_SHOWNOACTIVATE
        /// shows a window without activating it, and WS_MINIMIZE is the minimized style bit.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int SW_SHOWNOACTIVATE = 4;
        private const long WS_MINIMIZE = 0x20000000L;
        [DllImport("kernel32.dll")]
        private static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool binitialState, string lpName);

        [DllImport("user32.dll")]
        private static extern long GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern long SendMessage(IntPtr hWnd, int wMsg, int wParam, int lParam);

        [DllImport("kernel32.dll")]
        private static extern bool SetEvent(IntPtr lpHandle);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString(string message);
       
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Counts processes with this executable's name, the current one included. The
                // first and second copies see 1 and 2 and start normally; a third sees 3 and takes
                // the other branch.
                bool bRunning = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 2;

                //升级时只有一个打开                
                if (!bRunning)
                {
                    SplashScreen hSplash = new SplashScreen("splashscreen.png");
                    // Show(true) lets the splash close itself once the application has loaded;
                    // Close then fades it out over three seconds.
                    hSplash.Show(true);
                    hSplash.Close(new TimeSpan(0, 0, 3));

                    // Blocks the UI thread for one second before the base startup runs, keeping
                    // the splash on screen.
                    Thread.Sleep(1000);
                    base.OnStartup(e);
                }
                else
                {
                    // Opens or creates the auto-reset event named IxbeZo and signals it, which
                    // releases a process waiting on that name, before exiting with code 0.
                    SetEvent(CreateEvent(IntPtr.Zero,false,false,"IxbeZo"));                    
                    Environment.Exit(0);
                    Application.Current.Shutdown();
                }
            }
            catch (Exception eErr)
            {
                MessageBoxResult eResult = MessageBox.Show("OnStartUp: " + eErr.Message);
                while ((MessageBoxResult.OK != eResult) && (MessageBoxResult.Yes != eResult))
                {
                    eResult = MessageBox.Show("OnStartUp: " + eErr.Message);
                }
            }
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // The path depends on the current directory; the log folder is made when missing.
            // Entries are appended.
            string datafilepath = System.Environment.CurrentDirectory + "\\log\\ErrInfo.log";
            Directory.CreateDirectory(System.Environment.CurrentDirectory + "\\log");
            StreamWriter sw = new StreamWriter(datafilepath, true);
            sw.WriteLine("Time:" + DateTime.Now.ToString());
            sw.WriteLine(e.Exception.ToString());
            sw.Close();

            OutputDebugString("Exception:" + e.Exception.Message);

            MessageBox.Show(e.Exception.ToString(), "Exception");

            // Marking the exception handled stops WPF from ending the program once it is logged
            // and shown.
            e.Handled = true; 
        }
    }
}
