-- Stand-in for the order site's MySQL database ("OM"), for MariaDB or MySQL: the tables DeliveryMaster
-- reads and writes (orders, branches, tracking, waybills) and the client table that the client
-- synchronisation reads. Text columns are latin1: the site stores windows-1255 text in them.
--     mysql -e "CREATE DATABASE om" && mysql om < stubs/om-database.sql

-- Orders of the site. SendTo is a PHP-serialised array of the deliveries, one entry per delivery
-- n (from 0) with base64 values cname{n+1} (receiver), qty{n+1} (quantity), t{n+1} (address).
CREATE TABLE TblBlanks (
    Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Sent DATETIME NULL,
    Client VARCHAR(255) NOT NULL DEFAULT '',
    Owner VARCHAR(255) NOT NULL DEFAULT '',
    Project VARCHAR(255) NOT NULL DEFAULT '',
    SendTo TEXT NOT NULL,
    Payment VARCHAR(255) NOT NULL DEFAULT '',
    PaymentAddr VARCHAR(255) NOT NULL DEFAULT '',
    PaymentPhone VARCHAR(64) NOT NULL DEFAULT '',
    Email VARCHAR(255) NOT NULL DEFAULT '',
    Telephone VARCHAR(64) NOT NULL DEFAULT '',
    Address VARCHAR(255) NOT NULL DEFAULT '',
    AlternateId VARCHAR(64) NOT NULL DEFAULT '',
    BranchId INT NOT NULL DEFAULT 0,
    RequestType INT NOT NULL DEFAULT 0
) DEFAULT CHARSET=latin1;

-- Branches of the site; AlternateID, when set, is the branch number DeliveryMaster uses.
CREATE TABLE TblBranches (
    Id INT NOT NULL PRIMARY KEY,
    AlternateID INT NULL
) DEFAULT CHARSET=latin1;

-- One row a delivery (DeliveryID: branch number followed by the six-digit delivery ID).
CREATE TABLE TblTracking (
    DeliveryID INT NOT NULL PRIMARY KEY,
    OrderID INT NULL,
    Quantity INT NULL,
    Received DATETIME NULL,
    Included DATETIME NULL,
    Delivered DATETIME NULL,
    DeliveryAddress VARCHAR(255) NULL,
    CourierName VARCHAR(255) NULL,
    WayBillID INT NULL,
    Receiver VARCHAR(255) NULL
) DEFAULT CHARSET=latin1;

CREATE TABLE TblWayBills (
    WayBillID INT NOT NULL PRIMARY KEY,
    CourierID INT NULL,
    CourierName VARCHAR(255) NULL,
    CourierLogin VARCHAR(64) NULL,
    CourierPassword VARCHAR(64) NULL
) DEFAULT CHARSET=latin1;

-- Clients of the client management system, matched to DeliveryMaster's clients by ClientNum;
-- rows changed after the newest synchronised change (Modified) are taken.
CREATE TABLE TblClients (
    ClientNum INT NOT NULL PRIMARY KEY,
    ClientName VARCHAR(255) NOT NULL DEFAULT '',
    ContactPerson VARCHAR(255) NOT NULL DEFAULT '',
    Mobile VARCHAR(64) NOT NULL DEFAULT '',
    Telephone VARCHAR(64) NOT NULL DEFAULT '',
    Fax VARCHAR(64) NOT NULL DEFAULT '',
    Email VARCHAR(255) NOT NULL DEFAULT '',
    City VARCHAR(255) NOT NULL DEFAULT '',
    Street VARCHAR(255) NOT NULL DEFAULT '',
    IndexCode VARCHAR(32) NOT NULL DEFAULT '',
    Comments TEXT NULL,
    Locked TINYINT(1) NOT NULL DEFAULT 0,
    Visible TINYINT(1) NOT NULL DEFAULT 1,
    Modified DATETIME NOT NULL
) DEFAULT CHARSET=latin1;
