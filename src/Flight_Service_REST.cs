/*
 * Exposes the flight and order operations over HTTP: each public method checks or converts its
 * string and query arguments, calls the shared FlightsDAO.Instance, and maps the DAL objects into
 * the data contracts declared below through FlightsServiceUtil. Read operations and order creation
 * turn every failure into a WebFaultException that carries the exception message with status 500.
 * Update and delete report failure by returning false instead. Two more methods serve description
 * files whose paths come from app settings, resolved against the assembly folder, with a port
 * placeholder filled in from configuration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using System.Net;
using System.Configuration;
using FlightsDAL;

namespace FlightsServiceLib
{
    // REST service.
    public class FlightsRestService : IFlightsRestService
    {
        /// <summary>
        /// Both paths are read from app settings once, when the class is first used, so later
        /// configuration changes are not seen; a relative value is resolved by AdjustPath at
        /// request time.
        /// </summary>
        private static string WADL_PATH = ConfigurationManager.AppSettings["WadlFilePath"];
        private static string Swagger_PATH = ConfigurationManager.AppSettings["SwaggerFilePath"];

        // GET - localhost:port/FlightsService/rest/Flights?DepartureCity=city1&ArrivalCity=city2&Date=date
        public List<GetFlightsResponse> GetFlights(string flyFrom, string flyTo, DateTime date)
        {
            // Both handlers produce the same 500 fault with the exception's message, so DAL errors
            // and unexpected errors look alike to the client.
            try
            {
                //Get flights from DAL & convert to response object
                return FlightsServiceUtil.flightListToFlightResponseList(FlightsDAO.Instance.getFlightsByCityNames(flyFrom, flyTo, date));
            }
            catch(FlightsException ex)
            {
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.InternalServerError);
            }
            catch(Exception ex)
            {
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.InternalServerError);
            }
        }

        //GET - localhost:port/FlightsService/rest/Flights/{flightNumber}
        public GetFlightsResponse GetFlight(string flightNumber)
        {
            try
            {
                Convert.ToInt32(flightNumber);

                // Get flight from DAL & convert to response flight object
                return FlightsServiceUtil.flightToFlightResponse(FlightsDAO.Instance.getFlight(Convert.ToInt32(flightNumber)));
            }
            catch (FormatException)
            {
                // Reached for a non-numeric segment such as "12a"; a value beyond the int range
                // raises OverflowException instead, which falls to the general handler and returns
                // that exception's own message.
                throw new WebFaultException<string>(StringResources.invalid_flight_number, HttpStatusCode.InternalServerError);
            }
            catch (FlightsException ex)
            {
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.InternalServerError);
            }
            catch (Exception ex)
            {
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.InternalServerError);
            }
        }

        // GET - localhost:port/FlightsService/rest/FlightOrders?Date=date&CustomerName=name&OrderNumber=number
        public List<GetOrdersResponse> GetFlightOrders(DateTime date, string customerName, int orderNumber)
        {
            try
            {
                // Change the no-customer marker to an empty name
                if(customerName.Equals(FlightsDalUtil.NO_CUSTOMER))
                {
                    // The marker value means no name filter, which the DAL receives as an empty
                    // string.
                    customerName = "";
                }

                // Get orders from DAL
                List<Order> orders = FlightsDAO.Instance.getOrders(date, customerName, orderNumber);

                // Chceck that there if there is no orders, through relevant exception
                if (orders.Any() == false)
                {
                    // An empty result is reported as a fault rather than an empty list; this throw
                    // is caught by the FlightsException handler below and becomes a 500 with this
                    // message, whereas the SOAP GetFlightOrders returns an empty list in the same
                    // case.
                    throw new FlightsException(StringResources.no_flights_match);
                }


                return FlightsServiceUtil.orderListToOrderResponseList(orders);
            }

            catch (FormatException)
            {
                throw new WebFaultException<string>(StringResources.invalid_order_number, HttpStatusCode.InternalServerError);
            }
            catch (FlightsException ex)
            {
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.InternalServerError);
            }
            catch (Exception ex)
            {
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.InternalServerError);
            }
        }

        // GET - localhost:port/FlightsService/rest/FlightOrders/{orderNumber}
        public GetOrdersResponse GetFlightOrder(string orderNumber)
        {
            // Chenck that order number is not null
            if (string.IsNullOrEmpty(orderNumber))
            {
                // Checked outside the try so this fault is not caught by the general handler and
                // wrapped again with a different message.
                throw new WebFaultException<string>(StringResources.order_number_missing, HttpStatusCode.InternalServerError);
            }

            // Convert.ToInt32 raises FormatException for text such as "abc" and OverflowException
            // for values beyond the int range; only the first gets the invalid_order_number
            // message.
            try
            {
                // Change string order number to int
                int num = Convert.ToInt32(orderNumber);

                // Get order from DAL & convert to response object
                return FlightsServiceUtil.orderToOrderResponse(FlightsDAO.Instance.getOrder(num));
            }
            catch (FormatException)
            {
                throw new WebFaultException<string>(StringResources.invalid_order_number, HttpStatusCode.InternalServerError);
            }
            catch (FlightsException ex)
            {
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.InternalServerError);
            }
            catch (Exception ex)
            {
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.InternalServerError);
            }
        }

        // POST - localhost:port/FlightsService/rest/FlightOrders
        public NewOrderResponse CreateFlightOrder(string flightClass, string customerName, string departureDate, int flightNumber, int numberOfTickets)
        {
            // Starts at the DAL's empty-date value, which is what the order gets when no departure
            // date is sent; TryParseExact overwrites it only on success.
            DateTime date = FlightsDalUtil.DATE_TIME_EMPTY;
            // if date exists and is valid, it is parsed to DateTime format
            if (!string.IsNullOrEmpty(departureDate) && !(DateTime.TryParseExact(departureDate, "yyyy-MM-dd", null, DateTimeStyles.None, out date)))
            {
                // A date that is sent must be a four-digit year, two-digit month and two-digit day
                // joined by hyphens; anything else, such as a value with a time part, is rejected
                // here before the DAL is called.
                throw new WebFaultException<string>(StringResources.invalid_date, HttpStatusCode.InternalServerError);
            }

            // Enum.TryParse matches member names case-sensitively; both checks run before the try
            // so their faults keep their own messages.
            Classes flightClassType;

            // check that the class field contains valid enum value
            if (!Enum.TryParse(flightClass, out flightClassType))
            {
                throw new WebFaultException<string>(StringResources.invalid_class, HttpStatusCode.InternalServerError);
            }

            // The DAL result goes through orderdetailsToOrderResponse, which computes the total
            // price returned to the client.
            try
            {
                // Create the order and convert result object from DAL to proper REST respone
                return FlightsServiceUtil.orderdetailsToOrderResponse(FlightsDAO.Instance.reserveOrder(customerName, date, flightClassType, flightNumber, numberOfTickets));
            }
            catch (FlightsException ex)
            {
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.InternalServerError);
            }
            catch (Exception ex)
            {
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.InternalServerError);
            }
        }

        // PUT - localhost:port/FlightsService/rest/FlightOrders/{orderNumber}
        public bool UpdateFlightOrder(string orderNumber, string customerName, string flightClass, int numberOfTickets)
        {
            // Change string to Classes enum
            Classes flightClassEnum;
            // An invalid class is the only input that makes this method fault instead of returning
            // true or false.
            if (!Enum.TryParse(flightClass, out flightClassEnum))
            {
                throw new WebFaultException<string>(StringResources.invalid_class, HttpStatusCode.InternalServerError);
            }

            try
            {
                // Change string to int
                int num = Convert.ToInt32(orderNumber);

                // Update order in DB
                FlightsDAO.Instance.updateOrder(num, customerName, flightClassEnum, numberOfTickets);
                // True is returned whenever updateOrder completes without throwing.
                return true;
            }
            catch (FormatException)
            {
                // Every failure, from a non-numeric order number to a DAL error, is reported only
                // as false, so the client gets no message saying why.
                return false;
            }
            catch (FlightsException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // DELETE - localhost:port/FlightsService/rest/FlightOrders/{orderNumber}
        public bool DeleteOrder(string orderNumber)
        {
            // A non-numeric or out-of-range number and any DAL exception all yield false, the same
            // as a false result from deleteOrder itself.
            try
            {
                // Change string order number to int
                int num = Convert.ToInt32(orderNumber);

                // Delete order from DB
                return (FlightsDAO.Instance.deleteOrder(num));
            }
            catch (FormatException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // DELETE - localhost:port/FlightsService/rest/FlightOrders/All
        public bool DeleteAllOrders()
        {
            // Any exception becomes false, indistinguishable from a false result of
            // deleteAllOrders.
            try
            {
                // Delete all orders in DB
                return FlightsDAO.Instance.deleteAllOrders();
            }
            catch (Exception)
            {
                return false;
            }
        }


        public Stream GetWadlREST()
        {
            return ReturnFileContent(GetWadlPath());
        }

        public Stream GetSwaggerREST()
        {
            return ReturnFileContent(GetSwaggerPath());
        }

        private Stream ReturnFileContent(string path)
        {
            string content;
            // The whole file is read as text and every occurrence of the placeholder is replaced
            // with the Port setting; if that setting is absent, Replace with null removes the
            // placeholder.
            using (StreamReader sr = new StreamReader(path))
            {
                content = sr.ReadToEnd();

                // Modify service port by configuration
                String portNumber = ConfigurationManager.AppSettings["Port"];
                content = content.Replace("%portNum%", portNumber);
            }
            // The edited text is encoded as UTF-8 into a new memory stream positioned at its
            // start, so the file reader can already be disposed when the stream is returned.
            return new MemoryStream(Encoding.UTF8.GetBytes(content));
        }

        private string GetWadlPath()
        {
            // A rooted path from configuration is used as is; a relative one is taken under the
            // folder of this assembly.
            return FlightsServiceUtil.AdjustPath(WADL_PATH);
        }

        private string GetSwaggerPath()
        {
            return FlightsServiceUtil.AdjustPath(Swagger_PATH);
        }
    }

    // Data contract for GetFlights method result
    [DataContract(Namespace = "IXVEVO.SOAQ.SampleApp", Name = "Flight")]
    public class GetFlightsResponse
    {
        [DataMember]
        public int FlightNumber { get; set; }
        [DataMember]
        public string DepartureCity { get; set; }
        [DataMember]
        public string ArrivalCity { get; set; }
        /// <summary>
        /// Times stay as the DAL's strings, unlike order dates, which are converted to DateTime.
        /// </summary>
        [DataMember]
        public string DepartureTime { get; set; }
        [DataMember]
        public string ArrivalTime { get; set; }
        [DataMember]
        public float Price { get; set; }
        [DataMember]
        public string Airline { get; set; }
    }

    // Data contract for GetFlightOrder method result
    [DataContract(Namespace = "IXVEVO.SOAQ.SampleApp", Name = "FlightOrder")]
    public class GetOrdersResponse
    {
        [DataMember]
        public int OrderNumber { get; set; }
        [DataMember]
        public string CustomerName { get; set; }
        [DataMember]
        public DateTime DepartureDate { get; set; }
        [DataMember]
        public int FlightNumber { get; set; }
        [DataMember]
        public int NumberOfTickets { get; set; }
        /// <summary>
        /// Filled by a direct cast of the DAL's class value in orderToOrderResponse.
        /// </summary>
        [DataMember]
        public Classes Class { get; set; }
    }

    // Data contract for CreateFlightOrder method request
    [DataContract(Namespace = "IXVEVO.SOAQ.SampleApp")]
    public class FlightOrderDetails
    {
        /// <summary>
        /// IsRequired makes deserialization fail when a SOAP request omits this member, so every
        /// order field must be sent.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string CustomerName { get; set; }
        [DataMember(IsRequired = true)]
        public DateTime DepartureDate { get; set; }
        [DataMember(IsRequired = true)]
        public int FlightNumber { get; set; }
        [DataMember(IsRequired = true)]
        public int NumberOfTickets { get; set; }
        [DataMember(IsRequired = true)]
        public Classes Class { get; set; }
    }

    // Data contract for GetFlightOrders method request
    [DataContract(Namespace = "IXVEVO.SOAQ.SampleApp")]
    public class GetFlightOrdersDetails
    {
        /// <summary>
        /// Each filter is optional; an omitted member arrives with its default, DateTime.MinValue,
        /// null or 0, and is passed to getOrders unchanged.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime FlightDate { get; set; }
        [DataMember(IsRequired = false)]
        public string CustomerName { get; set; }
        [DataMember(IsRequired = false)]
        public int OrderNumber { get; set; }
    }

    // Data contract for UpdateFlightOrder method request
    [DataContract(Namespace = "IXVEVO.SOAQ.SampleApp")]
    public class UpdateFlightOrderDetails
    {
        [DataMember(IsRequired = true)]
        public int OrderNumber { get; set; }
        /// <summary>
        /// Only the order number must be present; omitted members arrive as null or 0 and go to
        /// updateOrder that way.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CustomerName { get; set; }
        [DataMember(IsRequired = false)]
        public Classes Class { get; set; }
        [DataMember(IsRequired = false)]
        public int NumberOfTickets { get; set; }
    }

    // Response object for CreateFlightOrder request
    [DataContract(Namespace = "IXVEVO.SOAQ.SampleApp", Name = "CreatedOrderParams")]
    public class NewOrderResponse
    {
        /// <summary>
        /// Plain fields rather than properties; DataMember serializes them the same way.
        /// </summary>
        [DataMember]
        public int OrderNumber;
        [DataMember]
        public float TotalPrice;
    }
}
