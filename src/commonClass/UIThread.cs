/*
 * Runs an action on the UI thread: inline when already there, otherwise queued through the
 * dispatcher.
 */
namespace miraTra.commonClass
{
    using System;
    using System.Windows.Threading;
    using System.Windows;
    public static class UIThread
    {
        static UIThread()
        {
            // The dispatcher is captured once, on first use of the class.
            Dispatcher = Deployment.Current.Dispatcher;
        }

        static readonly Dispatcher Dispatcher;

        public static void Invoke(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action.Invoke();
                return;
            }

            // BeginInvoke only queues the action, so the caller continues before it runs.
            Dispatcher.BeginInvoke(action);
        }
    }
}
