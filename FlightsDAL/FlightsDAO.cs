/*
 * Reads and writes flights and orders in a SQLite database through one lazily opened connection,
 * held by a single shared instance. Each query is built by command. The first call to command
 * opens the connection, running the schema script if the database file was new, and then binds the
 * name/value parameters. readFlights or readOrders then turn the rows into objects. Lookups that
 * find no row throw FlightsException with a message for the client, while the deletes report their
 * outcome as a bool. closeConnection drops the connection, and the next query opens it again.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace FlightsDAL
{
    // Data access to the flights and orders in the SQLite database
    public class FlightsDAO
    {
        // Schema and seed flights, run when the database file does not exist yet
        private const string SCHEMA_FILE = "FlightsDB.sql";

        /// <summary>
        /// Built when the type is initialized; every caller shares this object, and with it the one
        /// connection below.
        /// </summary>
        private static readonly FlightsDAO instance = new FlightsDAO();

        /// <summary>
        /// Null until first use and again after closeConnection; getConnection reopens it on
        /// demand.
        /// </summary>
        private SqliteConnection connection;

        public static FlightsDAO Instance
        {
            get { return instance; }
        }

        // Open the connection when first needed; relative paths resolve against this assembly's folder.
        // The one shared connection takes no part in the opening thread's ambient transaction.
        private SqliteConnection getConnection()
        {
            if (connection == null)
            {
                string folder = Path.GetDirectoryName(typeof(FlightsDAO).Assembly.Location);
                string dbPath = Path.Combine(folder, ConfigurationManager.AppSettings["DatabasePath"]);
                // Checked before Open because opening a missing SQLite file creates it, after
                // which the file would exist and the schema script would never run.
                bool isNew = !File.Exists(dbPath);
                connection = new SqliteConnection("Data Source=" + dbPath + ";Enlist=N");
                connection.Open();
                if (isNew)
                {
                    // connection is already assigned at this point, so the nested command call
                    // gets it back from getConnection instead of opening a second connection.
                    command(File.ReadAllText(Path.Combine(folder, SCHEMA_FILE))).ExecuteNonQuery();
                }
            }
            return connection;
        }

        // Close DB connection
        public void closeConnection()
        {
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
        }

        // Command with parameters given as name, value pairs; null is sent as NULL
        private SqliteCommand command(string sql, params object[] parameters)
        {
            SqliteCommand cmd = new SqliteCommand(sql, getConnection());
            // Parameters alternate name and value. For example, "@a", 1, "@b", null gives two
            // parameters, the second sent as DBNull.Value. That NULL is what the IS NULL tests in
            // getOrders and the COALESCE calls in updateOrder rely on.
            for (int i = 0; i < parameters.Length; i += 2)
            {
                cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            }
            return cmd;
        }

        private static string dateToString(DateTime date)
        {
            // The invariant culture and fixed pattern keep the text identical to the stored
            // DepartureDate column; any time of day is dropped, so a date at 9:00 still matches
            // that day's orders.
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static List<Flight> readFlights(SqliteCommand cmd)
        {
            List<Flight> flights = new List<Flight>();
            using (IDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // DepartureCity and ArrivalCity fill Departure and Arrival. Convert accepts
                    // whatever numeric type the provider returns, where a direct unboxing cast
                    // would need the exact type.
                    flights.Add(new Flight()
                    {
                        FlightNumber = Convert.ToInt32(reader["FlightNumber"]),
                        Departure = (string)reader["DepartureCity"],
                        Arrival = (string)reader["ArrivalCity"],
                        DepartureTime = (string)reader["DepartureTime"],
                        ArrivalTime = (string)reader["ArrivalTime"],
                        Airline = (string)reader["Airline"],
                        TicketPrice = Convert.ToSingle(reader["TicketPrice"])
                    });
                }
            }
            return flights;
        }

        private static List<Order> readOrders(SqliteCommand cmd)
        {
            List<Order> orders = new List<Order>();
            using (IDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    orders.Add(new Order()
                    {
                        OrderNumber = Convert.ToInt32(reader["OrderNumber"]),
                        CustomerName = (string)reader["CustomerName"],
                        DepartureDate = (string)reader["DepartureDate"],
                        FlightNumber = Convert.ToInt32(reader["FlightNumber"]),
                        TicketsOrdered = Convert.ToInt32(reader["TicketsOrdered"]),
                        Class = Convert.ToInt32(reader["Class"])
                    });
                }
            }
            return orders;
        }

        // Flights between two cities that fly on the date's day of the week (0 = Sunday)
        public List<Flight> getFlightsByCityNames(string departureCity, string arrivalCity, DateTime date)
        {
            // The numeric DayOfWeek becomes the text searched for in DaysOfOperation. For a
            // Monday, @day is "1", so any row whose DaysOfOperation contains the character 1
            // matches. City order matters: the first argument must equal DepartureCity.
            List<Flight> flights = readFlights(command(
                "SELECT * FROM Flights WHERE DepartureCity = @from AND ArrivalCity = @to AND instr(DaysOfOperation, @day) > 0",
                "@from", departureCity, "@to", arrivalCity, "@day", ((int)date.DayOfWeek).ToString()));
            // An empty result is reported as an error rather than returned as an empty list.
            if (flights.Count == 0)
            {
                throw new FlightsException("No flights from " + departureCity + " to " + arrivalCity + " on " + date.DayOfWeek);
            }
            return flights;
        }

        public Flight getFlight(int flightNumber)
        {
            List<Flight> flights = readFlights(command("SELECT * FROM Flights WHERE FlightNumber = @number", "@number", flightNumber));
            if (flights.Count == 0)
            {
                throw new FlightsException("Flight " + flightNumber + " does not exist");
            }
            return flights[0];
        }

        // Orders that match every criterion given; DATE_TIME_EMPTY, an empty name and 0 are not given
        public List<Order> getOrders(DateTime date, string customerName, int orderNumber)
        {
            // Each criterion that is not given is sent as NULL, which makes its (@x IS NULL OR
            // ...) clause true. For example, DATE_TIME_EMPTY, "Ann", 0 gives @date NULL, @name
            // 'Ann', @number NULL, which selects all of Ann's orders on any date. Unlike the
            // single lookups, no match returns an empty list.
            return readOrders(command(
                "SELECT * FROM Orders WHERE (@date IS NULL OR DepartureDate = @date) AND (@name IS NULL OR CustomerName = @name)" +
                " AND (@number IS NULL OR OrderNumber = @number) ORDER BY OrderNumber",
                "@date", date == FlightsDalUtil.DATE_TIME_EMPTY ? null : dateToString(date),
                "@name", string.IsNullOrEmpty(customerName) ? null : customerName,
                "@number", orderNumber == 0 ? null : (object)orderNumber));
        }

        public Order getOrder(int orderNumber)
        {
            List<Order> orders = readOrders(command("SELECT * FROM Orders WHERE OrderNumber = @number", "@number", orderNumber));
            if (orders.Count == 0)
            {
                throw new FlightsException("Order " + orderNumber + " does not exist");
            }
            return orders[0];
        }

        // Store a new order and return it with its number and the flight's ticket price
        public NewOrderDetails reserveOrder(string customerName, DateTime date, Classes flightClass, int flightNumber, int numberOfTickets)
        {
            // The flight is looked up before the date is checked, so an unknown flight is reported
            // even when the date is also missing, and neither failure writes a row.
            Flight flight = getFlight(flightNumber);
            if (date == FlightsDalUtil.DATE_TIME_EMPTY)
            {
                throw new FlightsException("A departure date must be specified");
            }

            Order order = new Order()
            {
                CustomerName = customerName,
                DepartureDate = dateToString(date),
                FlightNumber = flightNumber,
                TicketsOrdered = numberOfTickets,
                Class = (int)flightClass
            };
            command("INSERT INTO Orders (CustomerName, DepartureDate, FlightNumber, TicketsOrdered, Class)" +
                " VALUES (@name, @date, @flight, @tickets, @class)",
                "@name", order.CustomerName, "@date", order.DepartureDate, "@flight", order.FlightNumber,
                "@tickets", order.TicketsOrdered, "@class", order.Class).ExecuteNonQuery();
            // last_insert_rowid belongs to the connection, so it must follow the INSERT on the
            // same shared connection; its value is taken as the new order's number.
            order.OrderNumber = Convert.ToInt32(command("SELECT last_insert_rowid()").ExecuteScalar());

            // orderPrice is the flight's price for one ticket, not scaled by class or ticket
            // count.
            return new NewOrderDetails() { order = order, orderPrice = flight.TicketPrice };
        }

        // Change only the fields given; an empty name, class 0 and 0 tickets are not given
        public void updateOrder(int orderNumber, string customerName, Classes flightClass, int numberOfTickets)
        {
            // COALESCE keeps the current column wherever a parameter is NULL. For example, an
            // empty name, class First and 0 tickets change only Class.
            int updated = command(
                "UPDATE Orders SET CustomerName = COALESCE(@name, CustomerName), Class = COALESCE(@class, Class)," +
                " TicketsOrdered = COALESCE(@tickets, TicketsOrdered) WHERE OrderNumber = @number",
                "@name", string.IsNullOrEmpty(customerName) ? null : customerName,
                "@class", flightClass == 0 ? null : (object)(int)flightClass,
                "@tickets", numberOfTickets == 0 ? null : (object)numberOfTickets,
                "@number", orderNumber).ExecuteNonQuery();
            // No updated row means no order has that number; this throws, whereas deleteOrder
            // returns false in the same case.
            if (updated == 0)
            {
                throw new FlightsException("Order " + orderNumber + " does not exist");
            }
        }

        public bool deleteOrder(int orderNumber)
        {
            // True only when a row was removed; a missing or already deleted order gives false.
            return command("DELETE FROM Orders WHERE OrderNumber = @number", "@number", orderNumber).ExecuteNonQuery() > 0;
        }

        public bool deleteAllOrders()
        {
            // Returns true whether or not any rows existed.
            command("DELETE FROM Orders").ExecuteNonQuery();
            return true;
        }
    }
}
