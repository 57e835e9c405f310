namespace FlightsDAL
{
    // A row of the Flights table
    public class Flight
    {
        public int FlightNumber { get; set; }
        public string Departure { get; set; }
        public string Arrival { get; set; }
        public string DepartureTime { get; set; }
        public string ArrivalTime { get; set; }
        public string Airline { get; set; }
        public float TicketPrice { get; set; }
    }

    // A row of the Orders table; DepartureDate is yyyy-MM-dd
    public class Order
    {
        public int OrderNumber { get; set; }
        public string CustomerName { get; set; }
        public string DepartureDate { get; set; }
        public int FlightNumber { get; set; }
        public int TicketsOrdered { get; set; }
        public int Class { get; set; }
    }

    // A new order with the ticket price of its flight
    public class NewOrderDetails
    {
        public Order order;
        public float orderPrice;
    }
}
