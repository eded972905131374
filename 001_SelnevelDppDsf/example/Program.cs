using System;
using Selnevel.Dpp.Dsf;
using Selnevel.Dpp.Dsf.Utility;

namespace Selnevel.Dpp.Dsf.Example
{
    /// <summary>
    /// Starts the engine, prints its data folder and whether each file given is one it can open,
    /// and stops the engine.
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
                Console.WriteLine("{0}: {1}", path, DSFUtility.IsValidFile(path) ? "valid" : "not valid");
            }

            return DPPMWare.IsError(DSF.Terminate()) ? 1 : 0;
        }
    }
}
