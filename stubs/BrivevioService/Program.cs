// Stand-in for the Brivevio web service: serves it on 127.0.0.1 until Enter is pressed.
// Usage: BrivevioService.exe <port> <folder for the received files>
using System;

namespace BrivevioService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: BrivevioService.exe <port> <folder>");
                return;
            }
            BrivevioServer server = new BrivevioServer(int.Parse(args[0]), args[1]);
            server.Start();
            Console.WriteLine("Brivevio stand-in at " + server.Url + ", files in " + args[1] + ". Press Enter to stop.");
            Console.ReadLine();
            server.Stop();
        }
    }
}
