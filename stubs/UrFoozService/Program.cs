// Stand-in for the urFooz ad / banner and update web service (see UrFoozServer.cs):
//   mono UrFoozService.exe <port> <folder>
using System;
using System.IO;
using System.Threading;

namespace UrFoozService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port) || !Directory.Exists(args[1]))
            {
                Console.Error.WriteLine("usage: UrFoozService.exe <port> <folder>");
                return 2;
            }
            UrFoozServer server = new UrFoozServer(port, args[1]);
            server.Start();
            Console.WriteLine("UrFoozService: {0} serving {1}", server.BaseUrl, server.Folder);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
