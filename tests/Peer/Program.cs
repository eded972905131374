using System;
using System.Threading;
using Selnevel.Dpp.Dsf.Batch;

namespace Selnevel.Tests.Peer
{
    /// <summary>
    /// The other process of the tests of messages between processes, with the library's
    /// DSFRemoteConnection as an application uses it. Each payload is a batch event (a script path).
    ///   send PORT URL SCRIPT  sends one payload to the server at PORT/URL; exit code 0 when sent
    ///   serve PORT URL        serves at PORT/URL, prints "ready", then the script path of the first
    ///                         payload received, and serves on until its standard input closes, so
    ///                         that the sender's call returns first; exit code 0, or 1 when none
    ///                         came in 20 seconds
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string port = args[1], url = args[2];
            using (var connection = new DSFRemoteConnection<DSFBatchEventArg, DSFBatchEventArg>(port, url, port, url))
            {
                if (args[0] == "send")
                {
                    return connection.SendMessage(new DSFBatchEventArg(DSFBatchEventArg.BatchEventArgType.BatchEnded, args[3])) ? 0 : 1;
                }
                string received = null;
                using (var arrived = new ManualResetEventSlim())
                {
                    connection.MessageRecieved += message => { received = message.ScriptPath; arrived.Set(); };
                    if (!connection.StartServer())
                    {
                        return 1;
                    }
                    Console.WriteLine("ready");
                    if (!arrived.Wait(TimeSpan.FromSeconds(20)))
                    {
                        return 1;
                    }
                }
                Console.WriteLine(received);
                Console.In.ReadToEnd();
                return 0;
            }
        }
    }
}
