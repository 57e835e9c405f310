using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Threading;
using FlightsServiceLib;

namespace FlightsServiceHost
{
    // Hosts the SOAP and the REST flights services until Enter is pressed
    public static class Program
    {
        public static void Main()
        {
            ServiceHost[] hosts = OpenHosts();
            foreach (ServiceHost host in hosts)
            {
                Console.WriteLine("Listening on " + host.BaseAddresses[0]);
            }
            Console.WriteLine("Press Enter to stop");

            // Without a console input the service runs until the process is stopped
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }

            CloseHosts(hosts);
        }

        // Open the SOAP service at http://localhost:{Port}/FlightsService and the REST one under /rest
        public static ServiceHost[] OpenHosts()
        {
            string address = "http://localhost:" + ConfigurationManager.AppSettings["Port"] + "/FlightsService";

            ServiceHost soapHost = new ServiceHost(typeof(Flights_Service), new Uri(address));
            soapHost.AddServiceEndpoint(typeof(IFlightsSoapService), new BasicHttpBinding(), "");
            soapHost.Description.Behaviors.Add(new ServiceMetadataBehavior() { HttpGetEnabled = true });
            soapHost.Description.Behaviors.Add(new SoapFaultBehavior());

            WebServiceHost restHost = new WebServiceHost(typeof(FlightsRestService), new Uri(address + "/rest"));
            restHost.AddServiceEndpoint(typeof(IFlightsRestService), new WebHttpBinding(), "").Behaviors.Add(new MonoWebHttpBehavior());

            soapHost.Open();
            restHost.Open();
            return new ServiceHost[] { soapHost, restHost };
        }

        // Close the hosts, then the database connection
        public static void CloseHosts(ServiceHost[] hosts)
        {
            foreach (ServiceHost host in hosts)
            {
                host.Close();
            }
            FlightsServiceUtil.closeConnection();
        }
    }
}
