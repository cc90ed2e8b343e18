// Stand-in for the catalogue platform's web API: console start of UploadServer.
using System;
using Microsoft.Win32;

namespace PlatformServer
{
    /// <summary>
    /// PlatformServer.exe [port] [--register]: serves until the process is stopped (Ctrl+C).
    /// --register writes the server's address into the registry value newSDK's Context reads.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            foreach (string arg in args)
                if (arg != "--register" && !int.TryParse(arg, out port))
                {
                    Console.Error.WriteLine("usage: PlatformServer.exe [port] [--register]");
                    return 1;
                }
            using (UploadServer server = new UploadServer(port))
            {
                server.Start();
                if (Array.IndexOf(args, "--register") >= 0)
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Velberex\\BACEngine\\v4\\other"))
                        key.SetValue("server", server.BaseUrl);
                Console.WriteLine("Platform stand-in at " + server.BaseUrl + ", catalogue " + server.CatalogueFolder);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}
