// Stand-in for the application server, not the real one: it hosts IKNmFirplWCF over net.tcp and
// keeps text records in memory, so that KNmFirpl has a server to talk to.
using System;
using System.ServiceModel;
using System.Threading;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = Abrir(puerto);
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(KNmFirplWCF));
            host.AddServiceEndpoint(typeof(IKNmFirplWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + puerto + "/IKNmFirplWCF");
            host.Open();
            return host;
        }
    }
}
