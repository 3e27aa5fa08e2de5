// Stand-in for the application server, which can't be had here: a WCF ServiceHost that serves
// ServiceReference.IKBiPuremWCF over net.tcp and computes its answers from an in-memory SQLite database.
namespace AppServer
{
    using System;
    using System.ServiceModel;
    using System.Threading;
    using KBiPuremBD.ServiceReference;

    public static class Program
    {
        /// <summary>
        /// Opens the service at net.tcp://localhost:port/IKBiPuremWCF, the address ServiceWrapper builds.
        /// </summary>
        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKBiPuremWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKBiPuremWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var host = Start(int.Parse(args[0]));
            Console.WriteLine("AppServer listening at " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
