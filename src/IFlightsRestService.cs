/*
 * Declares the HTTP routes of the REST service. The URI templates bind path segments and query
 * values to the method parameters by name, matched without regard to case, and wrapped request
 * bodies supply the remaining parameters for POST and PUT.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.IO;

namespace FlightsServiceLib
{
    // REST service interface
    [ServiceContract(Namespace = "IXVEVO.SOAQ.SampleApp")]
    public interface IFlightsRestService
    {
        /// <summary>
        /// Query values are converted to the parameter types, so Date must be a string the DateTime
        /// converter accepts.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "Flights?DepartureCity={flyFrom}&ArrivalCity={flyTo}&Date={date}")]
        List<GetFlightsResponse> GetFlights(string FlyFrom, string FlyTo, DateTime Date);

        [OperationContract]
        [WebGet(UriTemplate = "Flights/{flightNumber}")]
        GetFlightsResponse GetFlight(string FlightNumber);

        [OperationContract]
        [WebGet(UriTemplate = "FlightOrders?Date={date}&CustomerName={customerName}&OrderNumber={orderNumber}")]
        List<GetOrdersResponse> GetFlightOrders(DateTime Date, string CustomerName, int OrderNumber);

        [OperationContract]
        [WebGet(UriTemplate = "FlightOrders/{orderNumber}")]
        GetOrdersResponse GetFlightOrder(string OrderNumber);

        /// <summary>
        /// With WrappedRequest each body member is named after a parameter, and in XML the wrapper
        /// takes the operation name set here; date and class arrive as strings and are parsed by
        /// the implementation.
        /// </summary>
        [OperationContract(Name = "FlightOrderDetails")]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "FlightOrders/")]
        NewOrderResponse CreateFlightOrder(string Class, string CustomerName, string DepartureDate, int FlightNumber, int NumberOfTickets);

        /// <summary>
        /// orderNumber comes from the path, and the other three values come from the wrapped body.
        /// </summary>
        [OperationContract(Name = "UpdateFlightOrderDetailsREST")]
        [WebInvoke(Method = "PUT", BodyStyle = WebMessageBodyStyle.WrappedRequest, UriTemplate = "FlightOrders/{orderNumber}")]    
        bool UpdateFlightOrder(string OrderNumber, string CustomerName, string Class, int NumberOfTickets);

        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "FlightOrders/{orderNumber}")]
        bool DeleteOrder(string OrderNumber);

        /// <summary>
        /// A literal segment is matched before a variable one, so DELETE on FlightOrders/All
        /// reaches this method rather than DeleteOrder.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "FlightOrders/All")]
        bool DeleteAllOrders();
        
        /// <summary>
        /// Served with GET through WebInvoke; the file content comes back as a raw stream.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/FlightService.wadl")]
        Stream GetWadlREST();

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "/FlightService_swagger.json")]
        Stream GetSwaggerREST();
    } 
}
