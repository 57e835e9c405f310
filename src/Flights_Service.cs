/*
 * Implements the SOAP contract over the same FlightsDAO.Instance and FlightsServiceUtil mappings
 * used by the REST service, taking typed arguments and request objects instead of strings. A null
 * request object is rejected before any DAL call. Every exception from the DAL is rethrown as a
 * FaultException that carries only its message. Unlike the REST version, an empty order search
 * returns an empty list, and update and delete report errors as faults instead of false.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;
using FlightsDAL;
namespace FlightsServiceLib
{
    public class Flights_Service : IFlightsSoapService
    {
        public NewOrderResponse CreateFlightOrder(FlightOrderDetails flightOrderDetails)
        {
            FlightsDAO flightsDAO = FlightsDAO.Instance;

            // A missing request element deserializes to null; this check gives a specific message
            // instead of the generic one of a null reference error.
            if (flightOrderDetails == null)
            {
                throw new FaultException(StringResources.specify_all_order_params);
            }

            try
            {
                // Date and class arrive already typed from the contract, so no parsing is done
                // here, unlike in the REST CreateFlightOrder.
                return FlightsServiceUtil.orderdetailsToOrderResponse(flightsDAO.reserveOrder(flightOrderDetails.CustomerName,
                    flightOrderDetails.DepartureDate, flightOrderDetails.Class,
                    flightOrderDetails.FlightNumber, flightOrderDetails.NumberOfTickets));
            }
            catch (FlightsException ex)
            {
                throw new FaultException(ex.Message);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        public List<GetFlightsResponse> GetFlights(Cities departureCity, Cities arrivalCity, DateTime flightDate)
        {
            try
            {
                // The DAL looks flights up by city name, so each enum value is turned into its
                // description text first.
                string departureCityStr = FlightsDalUtil.getEnumDescription(departureCity);
                string arrivalCityStr = FlightsDalUtil.getEnumDescription(arrivalCity);
                return FlightsServiceUtil.flightListToFlightResponseList(FlightsDAO.Instance.getFlightsByCityNames(departureCityStr, arrivalCityStr, flightDate));
            }
            catch(FlightsException ex)
            {
                throw new FaultException(ex.Message);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        // GetFlightOrdersDetails object has to be specified for the getFlightOrders method
        public List<GetOrdersResponse> GetFlightOrders(GetFlightOrdersDetails orderDetails)
        {
            if (orderDetails == null)
            {
                throw new FaultException(StringResources.specify_one_order_param);
            }

            try
            {
                // Filters are passed as received: the customer name is not checked against the
                // no-customer marker as in the REST version, and an empty result is returned as an
                // empty list.
                return(FlightsServiceUtil.orderListToOrderResponseList(FlightsDAO.Instance.getOrders(orderDetails.FlightDate, orderDetails.CustomerName, orderDetails.OrderNumber)));
            }
            catch (FlightsException ex)
            {
                throw new FaultException(ex.Message);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        public bool UpdateFlightOrder(UpdateFlightOrderDetails orderDetails)
        {
            if (orderDetails == null)
            {
                throw new FaultException(StringResources.specify_one_order_param);
            }

            try
            {
                FlightsDAO.Instance.updateOrder(orderDetails.OrderNumber, orderDetails.CustomerName, orderDetails.Class, orderDetails.NumberOfTickets);
                // True is returned once updateOrder completes; any failure surfaces as a fault.
                return true;
            }
            catch (FlightsException ex)
            {
                throw new FaultException(ex.Message);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        public bool DeleteFlightOrder(int orderNumber)
        {
            try
            {
                return FlightsDAO.Instance.deleteOrder(orderNumber);
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        public bool DeleteAllFlightOrders()
        {
            try
            {
                return FlightsDAO.Instance.deleteAllOrders();
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message);
            }
        }
    }
}
