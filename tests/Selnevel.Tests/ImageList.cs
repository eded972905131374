using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Selnevel.Dpp.Dsf.Image;
using Xunit;

namespace Selnevel.Tests
{
    /// <summary>
    /// An image list manager on a thread of its own that runs a dispatcher, as in an application:
    /// the manager is made and used on that thread, and its events are handled there.
    /// </summary>
    public sealed class ImageList : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        readonly Thread thread;
        readonly DispatcherFrame frame = new DispatcherFrame();
        Dispatcher dispatcher;
        public DSFImageListManager Manager { get; private set; }

        public ImageList()
        {
            using (var ready = new ManualResetEventSlim())
            {
                thread = new Thread(() =>
                {
                    dispatcher = Dispatcher.CurrentDispatcher;
                    Manager = new DSFImageListManager();
                    ready.Set();
                    Dispatcher.PushFrame(frame);
                });
                thread.IsBackground = true;
                thread.Start();
                ready.Wait();
            }
            Run(() => Manager.Initialize());
        }

        /// <summary>Runs the function on the manager's thread and returns its result.</summary>
        public T Run<T>(Func<T> function)
        {
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }));
                Assert.True(done.Wait(Timeout), "the dispatcher did not run the call");
            }
            if (error != null)
            {
                throw new InvalidOperationException("the call failed on the dispatcher", error);
            }
            return result;
        }

        public void Run(Action action)
        {
            Run(() => { action(); return 0; });
        }

        /// <summary>
        /// Starts the call on the manager's thread and returns what the event subscribed by
        /// subscribe hands over first.
        /// </summary>
        public T Await<T>(Action<Action<T>> subscribe, Action call)
        {
            var raised = new TaskCompletionSource<T>();
            Run(() => subscribe(v => raised.TrySetResult(v)));
            Run(call);
            Assert.True(raised.Task.Wait(Timeout), "the event was not raised");
            return raised.Task.Result;
        }

        /// <summary>Lists a folder through the manager and returns its images, as listed.</summary>
        public List<DSFImage> List(string folder)
        {
            return Await<List<DSFImage>>(
                handler => Manager.NotifyCompleteThumbnailListBeforeSortFilter += images => handler(new List<DSFImage>(images)),
                () => Assert.Equal(0u, Manager.CreateThumbnailList(folder)));
        }

        public void Dispose()
        {
            Run(() => Manager.Terminate());
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => frame.Continue = false));
            thread.Join(Timeout);
        }
    }
}
