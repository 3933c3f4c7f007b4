/*
 * Sets up the WPF application so that unhandled exceptions, whether raised on the UI dispatcher or
 * on any thread of the app domain, are reported in a message box on the UI thread. At startup it
 * calls TMcraft.Internal.Call with the project name after the base startup has run.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace TM_WeldNode_v10062
{
    public partial class App : Application
    {
        public App()
        {
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            // The app-domain event can fire on a worker thread, so its handler marshals the
            // message box onto the UI dispatcher.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;  
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                MessageBox.Show("App Dispatcher UnhandledException:" + Environment.NewLine + e.Exception.Message);
            });
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so it is cast before its message is read.
            Exception ex = (Exception)e.ExceptionObject;
            Current.Dispatcher.Invoke(()=> {
                MessageBox.Show("CurrentDomanin UnhandledException:" + Environment.NewLine + ex.Message);
            });
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string PathError = "";
            // The result is unboxed, so the call must return a boxed bool.
            bool CreateEditorSucc = (bool)TMcraft.Internal.Call("TM_WeldNode_v10062", ref PathError);
        }
    }
}
