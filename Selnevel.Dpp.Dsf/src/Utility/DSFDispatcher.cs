using System;
using System.Threading;
using System.Windows.Threading;

namespace Selnevel.Dpp.Dsf.Utility
{
    /// <summary>
    /// Dispatcher.Invoke and DispatcherOperation.Wait written with the dispatcher members that
    /// every WindowsBase implements (BeginInvoke, CheckAccess, Status and the Completed and Aborted
    /// events), with the meaning they have on .NET. Mono's WindowsBase leaves those two
    /// unimplemented: its Invoke never returns, and its Wait throws NotImplementedException.
    /// </summary>
    internal static class DSFDispatcher
    {
        /// <summary>
        /// Runs the action on the dispatcher's thread and returns when it has run: at once when
        /// called on that thread, otherwise queued at the priority given.
        /// </summary>
        public static void Invoke(Dispatcher dispatcher, DispatcherPriority priority, Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Wait(dispatcher.BeginInvoke(priority, action));
            }
        }

        /// <summary>
        /// Waits until the operation has run or was aborted, and returns its status.
        /// </summary>
        public static DispatcherOperationStatus Wait(DispatcherOperation operation)
        {
            return Wait(operation, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Waits at most the time given until the operation has run or was aborted, and returns
        /// its status.
        /// </summary>
        public static DispatcherOperationStatus Wait(DispatcherOperation operation, TimeSpan timeout)
        {
            if (operation.Dispatcher.CheckAccess())
            {
                return WaitOnDispatcher(operation, timeout);
            }

            using (var done = new ManualResetEventSlim())
            {
                EventHandler set = (sender, e) => done.Set();
                operation.Completed += set;
                operation.Aborted += set;
                try
                {
                    if (operation.Status != DispatcherOperationStatus.Completed && operation.Status != DispatcherOperationStatus.Aborted)
                    {
                        done.Wait(timeout);
                    }
                }
                finally
                {
                    operation.Completed -= set;
                    operation.Aborted -= set;
                }
            }
            return operation.Status;
        }

        /// <summary>
        /// On the dispatcher's own thread the operation runs only if the dispatcher goes on: as on
        /// .NET, it runs a nested frame until the operation has run, was aborted or the time is up.
        /// </summary>
        private static DispatcherOperationStatus WaitOnDispatcher(DispatcherOperation operation, TimeSpan timeout)
        {
            var frame = new DispatcherFrame();
            Action exit = () => frame.Continue = false;
            EventHandler end = (sender, e) => exit();
            operation.Completed += end;
            operation.Aborted += end;
            Timer timer = timeout == Timeout.InfiniteTimeSpan ? null : new Timer(
                state => operation.Dispatcher.BeginInvoke(DispatcherPriority.Send, exit), null, timeout, Timeout.InfiniteTimeSpan);
            try
            {
                if (operation.Status != DispatcherOperationStatus.Completed && operation.Status != DispatcherOperationStatus.Aborted)
                {
                    Dispatcher.PushFrame(frame);
                }
            }
            finally
            {
                timer?.Dispose();
                operation.Completed -= end;
                operation.Aborted -= end;
            }
            return operation.Status;
        }
    }
}
