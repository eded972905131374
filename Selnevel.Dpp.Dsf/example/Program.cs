using System;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.Image;
using Selnevel.Dpp.Dsf.Utility;

namespace Selnevel.Dpp.Dsf.Example
{
    /// <summary>
    /// Starts the engine and prints its data folder. For a folder given, it lists the folder's
    /// images (name, file type, rating) through the image list manager; for a file given, whether
    /// it is one the engine can open. Then it stops the engine.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            uint err = DSF.Initialize();
            if (DPPMWare.IsError(err))
            {
                Console.Error.WriteLine("The engine did not start: 0x{0:X}", err);
                return 1;
            }

            Console.WriteLine("Data folder: {0}", DSFUtility.GetDPP4DataFolderPath());
            foreach (string path in args)
            {
                if (Directory.Exists(path))
                {
                    ListFolder(path);
                }
                else
                {
                    Console.WriteLine("{0}: {1}", path, DSFUtility.IsValidFile(path) ? "valid" : "not valid");
                }
            }

            return DPPMWare.IsError(DSF.Terminate()) ? 1 : 0;
        }

        /// <summary>
        /// The image list manager lives on a thread that runs a dispatcher, as in an application.
        /// </summary>
        private static void ListFolder(string folder)
        {
            var thread = new Thread(() =>
            {
                Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                var listed = new DispatcherFrame();
                var manager = new DSFImageListManager();
                manager.NotifyCompleteThumbnailListBeforeSortFilter += images =>
                {
                    Console.WriteLine("{0}: {1} image(s)", folder, images.Count);
                    foreach (DSFImage image in images)
                    {
                        Console.WriteLine("  {0}  {1}  rating {2}", image.Name, image.FileType, image.Rating);
                    }
                    listed.Continue = false;
                };
                // The manager finishes setting itself up on its dispatcher; the list is asked
                // for after that, as a window would once it is shown.
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    manager.Initialize();
                    if (DPPMWare.IsError(manager.CreateThumbnailList(folder)))
                    {
                        Console.WriteLine("{0}: not listed", folder);
                        listed.Continue = false;
                    }
                }));
                Dispatcher.PushFrame(listed);
                manager.Terminate();
            });
            thread.Start();
            thread.Join();
        }
    }
}
