using System;
using System.Net;
using System.ServiceModel;
using FlightsServiceLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlightsServiceTests
{
    public class ServiceTests
    {
        [Fact]
        public void Smoke()
        {
            ServiceHost[] hosts = FlightsServiceHost.Program.OpenHosts();
            try
            {
                IFlightsSoapService soap = new ChannelFactory<IFlightsSoapService>(new BasicHttpBinding(),
                    "http://localhost:8765/FlightsService").CreateChannel();
                Assert.True(soap.DeleteAllFlightOrders());
                FaultException fault = Assert.Throws<FaultException>(() => soap.UpdateFlightOrder(new UpdateFlightOrderDetails() { OrderNumber = 77, Class = FlightsDAL.Classes.Economy }));
                Assert.Equal("Order 77 does not exist", fault.Message);
            }
            finally
            {
                FlightsServiceHost.Program.CloseHosts(hosts);
            }
        }
    }
}
