using Stubs;

namespace designIT7.Host
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project 003_designIT7/host [-- --data FOLDER] [--phone] [PROJECTFILE]
        /// </summary>
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.CurrentDirectory, "designIT7-data");
            bool phone = false;
            string file = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else if (args[i] == "--phone")
                {
                    phone = true;
                }
                else
                {
                    file = Path.GetFullPath(args[i]);
                }
            }
            PlatformStandIn.Run(async () =>
            {
                Window window = AppHost.Start(data, phone, file);
                // The UI loop runs on a moment, for what the start sends off (the desktop's certification check).
                await Task.Delay(TimeSpan.FromSeconds(2));
                Page page = AppHost.ShowingPage(window);
                Console.WriteLine("Showing: " + page?.GetType().FullName);
            });
            return 0;
        }
    }
}
