/*
 * Maps DAL entities into the service's data contracts, one item at a time or over whole lists, and
 * is called by both the REST and the SOAP services. It also computes the total price of a new
 * order and forwards connection closing to the shared FlightsDAO.Instance. Its path helpers
 * resolve configured file paths against the folder that holds this assembly.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FlightsDAL;
using System.IO;
using System.Reflection;
using System.ServiceModel;

namespace FlightsServiceLib
{
    // Utility functions
   public static class FlightsServiceUtil
    {
        // Namespace for Response objects
        public const string UFT_NAMESPACE = "IXVEVO.SOAQ.SampleApp";

        // Convert DAL flight object to REST interface object
        public static GetFlightsResponse flightToFlightResponse(Flight flight)
        {
            // Field names differ between the layers: Arrival and Departure become the city fields
            // and TicketPrice becomes Price.
            GetFlightsResponse res = new GetFlightsResponse()
            {
                Airline = flight.Airline,
                ArrivalCity = flight.Arrival,
                ArrivalTime = flight.ArrivalTime,
                DepartureCity = flight.Departure,
                DepartureTime = flight.DepartureTime,
                FlightNumber = flight.FlightNumber,
                Price = flight.TicketPrice
            };

            return res;
        }

        // Return list of flights that match the request
        public static List<GetFlightsResponse> flightListToFlightResponseList(List<Flight> flights)
        {
            // Input order is preserved, and an empty input gives an empty list.
            List <GetFlightsResponse> flightResList = new List<GetFlightsResponse>();

            foreach (var flight in flights)
            {
                flightResList.Add(flightToFlightResponse(flight));
            }

            return flightResList;
        }

        // Convert DAL Order object to interface Order object
        public static GetOrdersResponse orderToOrderResponse(Order order)
        {
            // DepartureDate goes through Convert.ToDateTime, and the DAL class value is cast
            // straight to Classes, so both enums must share the same numeric values.
            GetOrdersResponse res = new GetOrdersResponse()
            {
                Class = (Classes)order.Class,
                CustomerName = order.CustomerName,
                DepartureDate = Convert.ToDateTime(order.DepartureDate),
                FlightNumber = order.FlightNumber,
                NumberOfTickets = order.TicketsOrdered,
                OrderNumber = order.OrderNumber
            };

            return res;
        }

        // Return List of interface Order objects from DAL Order object list
        public static List<GetOrdersResponse> orderListToOrderResponseList(List<Order> orders)
        {
            List<GetOrdersResponse> orderResList = new List<GetOrdersResponse>();

            foreach (var order in orders)
            {
                orderResList.Add(orderToOrderResponse(order));
            }

            return orderResList;
        }

        // Convert DAL NewOrderDetails object to NewOrderResponse object
        public static NewOrderResponse orderdetailsToOrderResponse(NewOrderDetails newOrderDetails)
        {
            Order order = newOrderDetails.order;
            // The factor depends on the order's class; the total is orderPrice times factor times
            // tickets, for example 120 x 2 x 3 = 720.
            int flightpriceFactor =  FlightsDalUtil.getFlightPriceFactor(order.Class);

            NewOrderResponse res = new NewOrderResponse()
            {
                OrderNumber = newOrderDetails.order.OrderNumber,
                TotalPrice = newOrderDetails.orderPrice * flightpriceFactor * order.TicketsOrdered,
            };

            return res;
        }

        // Close DB connection
        public static void closeConnection()
        {
            FlightsDAO.Instance.closeConnection();
        }

        public static string GetCurrentPath()
        {
            // Uses the folder of the assembly file rather than the process working directory, so
            // relative paths do not depend on how the host was started.
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return path;
        }

        public static string AdjustPath(string relativePath)
        {
            // For example, a relative "docs\service.wadl" becomes that name under the assembly
            // folder, while a rooted path is returned unchanged.
            if(Path.IsPathRooted(relativePath))
            {
                return relativePath;
            }

            return Path.Combine(GetCurrentPath(), relativePath);
        }
    }
}
