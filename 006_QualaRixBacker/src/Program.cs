namespace QualaRix.Backer
{
    using System.ServiceProcess;

    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main()
        {
            var servicesToRun = new ServiceBase[] { new Service() };
            // Blocks while the Service Control Manager runs the listed services.
            ServiceBase.Run(servicesToRun);
        }
    }
}
