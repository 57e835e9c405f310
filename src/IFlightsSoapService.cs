/*
 * Declares the SOAP operations that Flights_Service implements: cities and order class travel as
 * typed enum values and order data as data contract objects, and only order creation declares a
 * string fault detail.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace FlightsServiceLib
{
    [ServiceContract(Namespace = "IXVEVO.SOAQ.SampleApp")]
    public interface IFlightsSoapService
    {
        [FaultContract(typeof(string))]
        [OperationContract]
        NewOrderResponse CreateFlightOrder(FlightOrderDetails FlightOrder);

        [OperationContract]
        List<GetFlightsResponse> GetFlights(FlightsDAL.Cities DepartureCity, FlightsDAL.Cities ArrivalCity, DateTime FlightDate);

        [OperationContract]
        List<GetOrdersResponse> GetFlightOrders(GetFlightOrdersDetails FlightsDetails);

        [OperationContract]
        bool UpdateFlightOrder(UpdateFlightOrderDetails UpdateFlightOrderDetails);

        [OperationContract]
        bool DeleteFlightOrder(int OrderNumber);

        [OperationContract]
        bool DeleteAllFlightOrders();
    }
}
