/*
 * Checks the search, update and order rules by calling the SOAP and REST service classes directly
 * in process, with no host or HTTP in between. xUnit builds a new instance for each test, so the
 * constructor empties the Orders table before every test. Results are checked against the values
 * the services return, or read back through FlightsDAO. The tests rely on the seed flights, such
 * as 1010 and 1020, that the schema script inserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using FlightsDAL;
using FlightsServiceLib;
using Xunit;

namespace FlightsServiceTests
{
    // The rules that the jobs rest on, through the services' own classes
    public class RulesTests
    {
        /// <summary>
        /// A Monday; AddDays(1) gives the Tuesday named in the error message checked below.
        /// </summary>
        private static readonly DateTime MONDAY = new DateTime(2026, 12, 14);

        private readonly Flights_Service soap = new Flights_Service();
        private readonly FlightsRestService rest = new FlightsRestService();

        /// <summary>
        /// Order numbers are not reset here, so the tests compare against the numbers that Reserve
        /// returns rather than against fixed values.
        /// </summary>
        public RulesTests()
        {
            FlightsDAO.Instance.deleteAllOrders();
        }

        private int Reserve(string customerName, DateTime date, Classes flightClass = Classes.Economy)
        {
            return soap.CreateFlightOrder(new FlightOrderDetails() { CustomerName = customerName, DepartureDate = date,
                FlightNumber = 1010, NumberOfTickets = 2, Class = flightClass }).OrderNumber;
        }

        /// <summary>
        /// Reduced to order numbers so that Assert.Equal compares sequences in the ORDER BY
        /// OrderNumber order that getOrders uses.
        /// </summary>
        private IEnumerable<int> Search(DateTime date, string customerName, int orderNumber)
        {
            return soap.GetFlightOrders(new GetFlightOrdersDetails() { FlightDate = date, CustomerName = customerName, OrderNumber = orderNumber })
                .Select(order => order.OrderNumber);
        }

        [Fact]
        public void FlightSearchMatchesBothCitiesInOrderAndTheWeekday()
        {
            // Only 1020 flies Frankfurt to Los Angeles on Monday; the Tuesday search and the
            // reversed cities both fail, so the weekday and the direction both count.
            Assert.Equal(new[] { 1020 }, rest.GetFlights("Frankfurt", "Los Angeles", MONDAY).Select(flight => flight.FlightNumber));
            Assert.Equal("No flights from Frankfurt to Los Angeles on Tuesday",
                Assert.Throws<FaultException>(() => soap.GetFlights(Cities.Frankfurt, Cities.LosAngeles, MONDAY.AddDays(1))).Message);
            Assert.Throws<FaultException>(() => soap.GetFlights(Cities.LosAngeles, Cities.Frankfurt, MONDAY));
        }

        [Fact]
        public void OrderSearchMatchesEveryCriterionGiven()
        {
            int ann = Reserve("Ann", MONDAY);
            int annLater = Reserve("Ann", MONDAY.AddDays(1));
            int bob = Reserve("Bob", MONDAY);

            // An empty date, a null name and number 0 all become NULL, so every order matches.
            Assert.Equal(new[] { ann, annLater, bob }, Search(FlightsDalUtil.DATE_TIME_EMPTY, null, 0));
            Assert.Equal(new[] { ann, annLater }, Search(FlightsDalUtil.DATE_TIME_EMPTY, "Ann", 0));
            // The nine hours are dropped by dateToString, and an empty name counts as no name, so
            // both Monday orders match.
            Assert.Equal(new[] { ann, bob }, Search(MONDAY.AddHours(9), "", 0));
            Assert.Equal(new[] { ann }, Search(MONDAY, "Ann", 0));
            Assert.Equal(new[] { bob }, Search(FlightsDalUtil.DATE_TIME_EMPTY, null, bob));
            // Criteria that contradict each other give an empty list on SOAP, while the REST call
            // below turns no match into an error.
            Assert.Empty(Search(MONDAY, "Bob", ann));

            // REST: the marker stands for no name, and no match is an error
            Assert.Equal(3, rest.GetFlightOrders(FlightsDalUtil.DATE_TIME_EMPTY, FlightsDalUtil.NO_CUSTOMER, 0).Count);
            Assert.Equal("No orders match search criteria.",
                Assert.Throws<WebFaultException<string>>(() => rest.GetFlightOrders(MONDAY, "Cy", 0)).Detail);
        }

        [Fact]
        public void UpdateChangesOnlyTheFieldsGiven()
        {
            int ann = Reserve("Ann", MONDAY, Classes.Business);
            // The first update sets only the ticket count; the REST update then sets only the
            // class, because its 0 tickets leave the 4 in place.
            Assert.True(soap.UpdateFlightOrder(new UpdateFlightOrderDetails() { OrderNumber = ann, NumberOfTickets = 4 }));
            Assert.True(rest.UpdateFlightOrder(ann.ToString(), null, "First", 0));
            Order order = FlightsDAO.Instance.getOrder(ann);
            Assert.Equal(new object[] { "Ann", (int)Classes.First, 4 }, new object[] { order.CustomerName, order.Class, order.TicketsOrdered });

            // A missing order is a SOAP fault and a REST false
            Assert.Equal("Order 9999 does not exist",
                Assert.Throws<FaultException>(() => soap.UpdateFlightOrder(new UpdateFlightOrderDetails() { OrderNumber = 9999, NumberOfTickets = 1 })).Message);
            // The missing order that makes SOAP throw gives false through REST.
            Assert.False(rest.UpdateFlightOrder("9999", "Zoe", "Economy", 1));
            Assert.Equal("Invalid Flight Class", Assert.Throws<WebFaultException<string>>(() => rest.UpdateFlightOrder(ann.ToString(), null, "Cheap", 0)).Detail);
        }

        [Fact]
        public void OrderNeedsAnExistingFlightAndAValidDate()
        {
            // Each failure here comes back through REST as a WebFaultException carrying the
            // message as its detail.
            Assert.Equal("Flight 9999 does not exist", Assert.Throws<WebFaultException<string>>(() => rest.GetFlight("9999")).Detail);
            Assert.Equal("Flight 9999 does not exist",
                Assert.Throws<WebFaultException<string>>(() => rest.CreateFlightOrder("Economy", "Ann", "2026-12-14", 9999, 1)).Detail);
            // An empty date string reaches the check that reserveOrder makes for DATE_TIME_EMPTY.
            Assert.Equal("A departure date must be specified",
                Assert.Throws<WebFaultException<string>>(() => rest.CreateFlightOrder("Economy", "Ann", "", 1010, 1)).Detail);
            Assert.Equal("Invalid Departure Date",
                Assert.Throws<WebFaultException<string>>(() => rest.CreateFlightOrder("Economy", "Ann", "14/12/2026", 1010, 1)).Detail);
            // None of the failed orders left a row behind.
            Assert.Empty(FlightsDAO.Instance.getOrders(FlightsDalUtil.DATE_TIME_EMPTY, null, 0));
        }
    }
}
