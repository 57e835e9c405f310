-- Schema and seed flights of the flights database.
-- DaysOfOperation holds the days a flight flies, 0 = Sunday to 6 = Saturday.
CREATE TABLE Flights (
    FlightNumber INTEGER PRIMARY KEY,
    DepartureCity TEXT NOT NULL,
    ArrivalCity TEXT NOT NULL,
    DepartureTime TEXT NOT NULL,
    ArrivalTime TEXT NOT NULL,
    Airline TEXT NOT NULL,
    TicketPrice REAL NOT NULL,
    DaysOfOperation TEXT NOT NULL
);

-- DepartureDate is yyyy-MM-dd; Class is 1 = Economy, 2 = Business, 3 = First
CREATE TABLE Orders (
    OrderNumber INTEGER PRIMARY KEY AUTOINCREMENT,
    CustomerName TEXT NOT NULL,
    DepartureDate TEXT NOT NULL,
    FlightNumber INTEGER NOT NULL REFERENCES Flights (FlightNumber),
    TicketsOrdered INTEGER NOT NULL,
    Class INTEGER NOT NULL
);

INSERT INTO Flights VALUES
    (1010, 'Denver', 'London', '08:00 AM', '10:45 PM', 'AA', 520.5, '0123456'),
    (1011, 'London', 'Denver', '09:30 AM', '01:15 PM', 'AA', 520.5, '0123456'),
    (1020, 'Frankfurt', 'Los Angeles', '11:20 AM', '02:10 PM', 'LH', 610, '135'),
    (1021, 'Los Angeles', 'Frankfurt', '04:00 PM', '12:05 PM', 'LH', 610, '246'),
    (1030, 'Paris', 'Sydney', '10:15 PM', '06:30 AM', 'AF', 980, '15'),
    (1031, 'Sydney', 'Paris', '09:00 PM', '06:40 AM', 'AF', 980, '26'),
    (1040, 'Portland', 'Seattle', '07:10 AM', '08:05 AM', 'AS', 95.25, '12345'),
    (1041, 'Seattle', 'Portland', '06:20 PM', '07:15 PM', 'AS', 95.25, '12345'),
    (1050, 'San Francisco', 'Zurich', '03:45 PM', '11:50 AM', 'LX', 735, '0246'),
    (1051, 'Zurich', 'San Francisco', '01:05 PM', '04:20 PM', 'LX', 735, '0246'),
    (1052, 'San Francisco', 'Zurich', '09:40 PM', '05:45 PM', 'UA', 690, '0123456');
