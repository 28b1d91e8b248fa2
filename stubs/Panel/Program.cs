// Stand-in for the IPTV panel's host: `dotnet run --project stubs/Panel [-- PORT]` serves the catalog until killed.
using System;
using System.Globalization;
using System.Threading;

namespace Panel
{
    internal static class Program
    {
        static void Main(string[] args)
        {
            using (PanelServer server = PanelServer.Start(args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 8080))
            {
                Console.WriteLine("Panel on " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
