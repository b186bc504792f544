// Stand-in of the backend services (file upload, client info, heartbeat, update catalog); not the real service.
namespace Backend
{
    /// <summary>
    /// Entry point: parses the command line and runs the stand-in backend.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Parses <c>--urls</c>, <c>--store</c> and <c>--data</c>, then runs the server until stopped.
        /// </summary>
        private static int Main(string[] args)
        {
            string url = "http://127.0.0.1:5080";
            string storeDir = Path.GetFullPath("backend-store");
            string localData = Path.GetFullPath(Path.Combine("stubs", "Backend", "data"));
            string dataDir = Directory.Exists(localData) ? localData : Path.Combine(AppContext.BaseDirectory, "data");

            for (int i = 0; i < args.Length; i++)
            {
                string name = args[i];
                if (i + 1 >= args.Length)
                {
                    Console.Error.WriteLine($"Missing value for {name}");
                    return 2;
                }
                string value = args[++i];
                switch (name)
                {
                    case "--urls": url = value; break;
                    case "--store": storeDir = Path.GetFullPath(value); break;
                    case "--data": dataDir = Path.GetFullPath(value); break;
                    default:
                        Console.Error.WriteLine($"Unknown option {name} (use --urls, --store, --data)");
                        return 2;
                }
            }

            Console.WriteLine($"Backend stand-in listening on {url}");
            Console.WriteLine($"Storing received data under {storeDir}");
            Console.WriteLine($"Reading data files from {dataDir}");
            BackendHost.Create(url, storeDir, dataDir).Run();
            return 0;
        }
    }
}
