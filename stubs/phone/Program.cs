// Stand-in phone (no device or adb here): "snadb serve [port]" runs the phone agent's socket
// server (default port 6100); any other command line is answered as adb would for the phone.
// Both work on the phone folder named by QUALARIX_PHONE (Phone.cs).
using System;

namespace Snadb
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "serve")
            {
                new Agent().Serve(args.Length > 1 ? int.Parse(args[1]) : 6100);
                return 0;
            }
            return new Adb().Run(args);
        }
    }
}
