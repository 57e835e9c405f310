using System;
using System.ComponentModel;

namespace FlightsDAL
{
    // Flight classes; 0 means "no class given"
    public enum Classes
    {
        Economy = 1,
        Business = 2,
        First = 3
    }

    // Cities served; the description is the city name stored in the database
    public enum Cities
    {
        [Description("Denver")]
        Denver,
        [Description("Frankfurt")]
        Frankfurt,
        [Description("London")]
        London,
        [Description("Los Angeles")]
        LosAngeles,
        [Description("Paris")]
        Paris,
        [Description("Portland")]
        Portland,
        [Description("San Francisco")]
        SanFrancisco,
        [Description("Seattle")]
        Seattle,
        [Description("Sydney")]
        Sydney,
        [Description("Zurich")]
        Zurich
    }

    // Error of the data layer, its message meant for the client
    public class FlightsException : Exception
    {
        public FlightsException(string message) : base(message)
        {
        }
    }

    // Utility functions and markers shared with the services
    public static class FlightsDalUtil
    {
        // Customer name that a REST caller sends for "no customer name"
        public const string NO_CUSTOMER = "NONE";

        // Date that stands for "no date given"
        public static readonly DateTime DATE_TIME_EMPTY = DateTime.MinValue;

        // Description text of an enum value
        public static string getEnumDescription(Enum value)
        {
            DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(
                value.GetType().GetField(value.ToString()), typeof(DescriptionAttribute));
            return description.Description;
        }

        // Ticket price factor of a flight class
        public static int getFlightPriceFactor(int flightClass)
        {
            switch ((Classes)flightClass)
            {
                case Classes.Economy:
                    return 1;
                case Classes.Business:
                    return 3;
                case Classes.First:
                    return 5;
                default:
                    throw new FlightsException("Invalid flight class " + flightClass);
            }
        }
    }
}
