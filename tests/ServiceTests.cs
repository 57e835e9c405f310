/*
 * Runs each job end to end over HTTP against the SOAP and REST hosts that Program.OpenHosts opens.
 * SOAP calls go through a ChannelFactory channel, and REST calls go through HttpWebRequest as raw
 * XML or JSON. Every test opens fresh hosts and clears the orders, and Dispose closes the hosts
 * and the database connection. Parallel runs are turned off because every test binds the same
 * configured port and shares the one database.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using FlightsDAL;
using FlightsServiceLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlightsServiceTests
{
    // Each job over HTTP, against the hosts that the program's own method opens
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// Built from the same Port setting that OpenHosts reads, so the tests reach the hosts the
        /// program opens.
        /// </summary>
        private static readonly string SOAP = "http://localhost:" + ConfigurationManager.AppSettings["Port"] + "/FlightsService";
        private static readonly string REST = SOAP + "/rest/";
        private static readonly DateTime MONDAY = new DateTime(2026, 12, 14);

        // Mono's ServiceHost leaves a TransactionScope on the thread that opens it, where a new database
        // connection would trip over it: the hosts get a thread of their own
        private readonly ServiceHost[] hosts = Task.Factory.StartNew(FlightsServiceHost.Program.OpenHosts, TaskCreationOptions.LongRunning).Result;
        private readonly IFlightsSoapService soap = new ChannelFactory<IFlightsSoapService>(new BasicHttpBinding(), SOAP).CreateChannel();

        /// <summary>
        /// Field initializers run first, so the hosts are already open when the orders are cleared.
        /// </summary>
        public ServiceTests()
        {
            FlightsDAO.Instance.deleteAllOrders();
        }

        /// <summary>
        /// Closing also runs on a thread of its own, matching how the hosts were opened; CloseHosts
        /// also drops the database connection, and the next query reopens it.
        /// </summary>
        public void Dispose()
        {
            Task.Factory.StartNew(() => FlightsServiceHost.Program.CloseHosts(hosts), TaskCreationOptions.LongRunning).Wait();
        }

        // The status code and the body of a REST request
        private static string Send(string method, string path, string body = null, string contentType = "application/xml")
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(REST + path);
            request.Method = method;
            if (body != null)
            {
                // The content type is set only when there is a body; application/xml is the
                // default, and JSON callers pass their own.
                request.ContentType = contentType;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                // For example, a missing order gives "500 <string ...>": the three-digit status
                // and a space come before the body.
                return (int)response.StatusCode + " " + reader.ReadToEnd();
            }
        }

        private static string[] Values(string response, string name)
        {
            // Substring(4) skips the status and space that Send puts in front of the body.
            // Elements are matched by local name, so namespaces do not matter.
            return XDocument.Parse(response.Substring(4)).Descendants().Where(e => e.Name.LocalName == name).Select(e => e.Value).ToArray();
        }

        private int CreateOrder(string customerName, Classes flightClass = Classes.Economy)
        {
            return soap.CreateFlightOrder(new FlightOrderDetails() { CustomerName = customerName, DepartureDate = MONDAY,
                FlightNumber = 1010, NumberOfTickets = 2, Class = flightClass }).OrderNumber;
        }

        [Fact]
        public void StartOpensBothServicesAndStopClosesThemAndTheDatabase()
        {
            int orderNumber = CreateOrder("Ann");
            Assert.StartsWith("200", Send("GET", "Flights/1010"));

            Dispose();
            Assert.All(hosts, host => Assert.Equal(CommunicationState.Closed, host.State));
            Assert.Null(typeof(FlightsDAO).GetField("connection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(FlightsDAO.Instance));
            // The order outlives the connection
            Assert.Equal("Ann", FlightsDAO.Instance.getOrder(orderNumber).CustomerName);
        }

        [Fact]
        public void SoapSearchFlights()
        {
            // One day before Monday is a Sunday, which searches DaysOfOperation for "0".
            var flights = soap.GetFlights(Cities.SanFrancisco, Cities.Zurich, MONDAY.AddDays(-1));
            Assert.Equal(new[] { 1050, 1052 }, flights.Select(f => f.FlightNumber));
            Assert.Equal("San Francisco", flights[0].DepartureCity);
        }

        [Fact]
        public void RestSearchFlights()
        {
            string response = Send("GET", "Flights?DepartureCity=Denver&ArrivalCity=London&Date=2026-12-14");
            Assert.Equal(new[] { "1010" }, Values(response, "FlightNumber"));
        }

        [Fact]
        public void RestGetFlight()
        {
            string response = Send("GET", "Flights/1040");
            Assert.Equal(new[] { "Portland" }, Values(response, "DepartureCity"));
            Assert.Equal(new[] { "95.25" }, Values(response, "Price"));
        }

        [Fact]
        public void SoapCreateOrder()
        {
            NewOrderResponse created = soap.CreateFlightOrder(new FlightOrderDetails() { CustomerName = "Ann",
                DepartureDate = MONDAY, FlightNumber = 1010, NumberOfTickets = 2, Class = Classes.Business });
            // The expected total is the ticket price times the Business factor 3 times 2 tickets.
            Assert.Equal(520.5f * 3 * 2, created.TotalPrice);
            Assert.Equal(1010, FlightsDAO.Instance.getOrder(created.OrderNumber).FlightNumber);
        }

        [Fact]
        public void RestCreateOrder()
        {
            // The members follow the data contract's namespace and are listed in alphabetical
            // order, the default order that DataContractSerializer reads; the class is sent by
            // name.
            string response = Send("POST", "FlightOrders/", "<FlightOrderDetails xmlns=\"IXVEVO.SOAQ.SampleApp\"><Class>First</Class>" +
                "<CustomerName>Ann</CustomerName><DepartureDate>2026-12-15</DepartureDate><FlightNumber>1040</FlightNumber>" +
                "<NumberOfTickets>3</NumberOfTickets></FlightOrderDetails>");
            // 95.25 × 5 for First class × 3 tickets; the float's own ToString is used to match the
            // formatting the service produces.
            Assert.Equal(new[] { (95.25f * 5 * 3).ToString() }, Values(response, "TotalPrice"));
            Order order = FlightsDAO.Instance.getOrder(int.Parse(Values(response, "OrderNumber")[0]));
            Assert.Equal("2026-12-15", order.DepartureDate);
            Assert.Equal((int)Classes.First, order.Class);
        }

        [Fact]
        public void SoapSearchOrders()
        {
            CreateOrder("Ann");
            int bob = CreateOrder("Bob");
            var orders = soap.GetFlightOrders(new GetFlightOrdersDetails() { CustomerName = "Bob" });
            Assert.Equal(new[] { bob }, orders.Select(o => o.OrderNumber));
        }

        [Fact]
        public void RestSearchOrders()
        {
            int ann = CreateOrder("Ann");
            int bob = CreateOrder("Bob");
            // The NO_CUSTOMER marker stands for no name, so both orders on that day match.
            string response = Send("GET", "FlightOrders?Date=2026-12-14&CustomerName=" + FlightsDalUtil.NO_CUSTOMER);
            Assert.Equal(new[] { ann.ToString(), bob.ToString() }, Values(response, "OrderNumber"));
        }

        [Fact]
        public void RestGetOrder()
        {
            int ann = CreateOrder("Ann", Classes.Business);
            string response = Send("GET", "FlightOrders/" + ann);
            Assert.Equal(new[] { "Ann" }, Values(response, "CustomerName"));
            // The class comes back as its enum name, not as the stored number.
            Assert.Equal(new[] { "Business" }, Values(response, "Class"));
        }

        [Fact]
        public void SoapUpdateOrder()
        {
            int ann = CreateOrder("Ann");
            Assert.True(soap.UpdateFlightOrder(new UpdateFlightOrderDetails() { OrderNumber = ann, CustomerName = "Zoe", Class = Classes.First }));
            Order order = FlightsDAO.Instance.getOrder(ann);
            Assert.Equal("Zoe", order.CustomerName);
            Assert.Equal((int)Classes.First, order.Class);
        }

        [Fact]
        public void RestUpdateOrderFromJson()
        {
            int ann = CreateOrder("Ann");
            // The wrapped JSON body sets only Class and NumberOfTickets; CustomerName is absent,
            // so the stored name stays the same.
            Assert.Equal("200 <boolean xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/\">true</boolean>",
                Send("PUT", "FlightOrders/" + ann, "{\"Class\": \"Business\", \"NumberOfTickets\": 5}", "application/json"));
            Order order = FlightsDAO.Instance.getOrder(ann);
            Assert.Equal("Ann", order.CustomerName);
            Assert.Equal(5, order.TicketsOrdered);
            Assert.Equal((int)Classes.Business, order.Class);
        }

        [Fact]
        public void SoapDeleteOrder()
        {
            int ann = CreateOrder("Ann");
            Assert.True(soap.DeleteFlightOrder(ann));
            // Deleting the same order a second time finds no row and returns false.
            Assert.False(soap.DeleteFlightOrder(ann));
        }

        [Fact]
        public void RestDeleteOrder()
        {
            int ann = CreateOrder("Ann");
            int bob = CreateOrder("Bob");
            Assert.Equal(new[] { "true" }, Values(Send("DELETE", "FlightOrders/" + ann), "boolean"));
            Assert.Equal(new[] { bob }, FlightsDAO.Instance.getOrders(FlightsDalUtil.DATE_TIME_EMPTY, null, 0).Select(o => o.OrderNumber));
        }

        [Fact]
        public void SoapDeleteAllOrders()
        {
            CreateOrder("Ann");
            Assert.True(soap.DeleteAllFlightOrders());
            Assert.Empty(FlightsDAO.Instance.getOrders(FlightsDalUtil.DATE_TIME_EMPTY, null, 0));
        }

        [Fact]
        public void RestDeleteAllOrders()
        {
            CreateOrder("Ann");
            CreateOrder("Bob");
            // "All" is a literal path segment, which the operation selector tries before templates
            // with variables.
            Assert.Equal(new[] { "true" }, Values(Send("DELETE", "FlightOrders/All"), "boolean"));
            Assert.Empty(FlightsDAO.Instance.getOrders(FlightsDalUtil.DATE_TIME_EMPTY, null, 0));
        }

        [Fact]
        public void RestServesWadlWithThePort()
        {
            string response = Send("GET", "FlightService.wadl");
            // The WADL resources base must carry the configured port, without the trailing slash.
            Assert.Equal(new[] { REST.TrimEnd('/') }, XDocument.Parse(response.Substring(4)).Descendants()
                .Where(e => e.Name.LocalName == "resources").Select(e => (string)e.Attribute("base")));
        }

        [Fact]
        public void RestServesSwaggerWithThePort()
        {
            string response = Send("GET", "FlightService_swagger.json");
            Assert.StartsWith("200", response);
            Assert.Contains("\"host\": \"localhost:" + ConfigurationManager.AppSettings["Port"] + "\"", response);
        }

        [Fact]
        public void RestErrorIsStatus500WithTheMessage()
        {
            // A flight number that is not an integer gives status 500 with the message serialized
            // as a string.
            Assert.Equal("500 <string xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/\">Flight number must be an integer</string>",
                Send("GET", "Flights/abc"));
            Assert.Equal(new[] { "Order 9999 does not exist" }, Values(Send("GET", "FlightOrders/9999"), "string"));
        }

        [Fact]
        public void SoapErrorIsFaultWithTheMessage()
        {
            // No Paris to Zurich flight flies on a Monday, so the SOAP client receives a
            // FaultException with the data layer's message.
            FaultException fault = Assert.Throws<FaultException>(() => soap.GetFlights(Cities.Paris, Cities.Zurich, MONDAY));
            Assert.Equal("No flights from Paris to Zurich on Monday", fault.Message);
        }
    }
}
