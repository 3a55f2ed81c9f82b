-- Creates the DeliveryMaster database on SQL Server (the store of DeliveryMasterModel.ssdl).
-- Run it with sqlcmd, giving the number of the branch this database serves (the SelectedBranch
-- setting of its stations):
--     sqlcmd -S .\SQLEXPRESS -E -v BranchID=1 -i DeliveryMaster.sql
CREATE DATABASE [DeliveryMaster];
GO
USE [DeliveryMaster];
GO
CREATE TABLE [dbo].[Cars] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [CarTypeID] int NOT NULL,
    [CarName] nvarchar(max) NOT NULL,
    [CarRegNum] nvarchar(max) NOT NULL,
    [Color] nvarchar(max) NOT NULL,
    [ManufYear] nvarchar(max) NOT NULL,
    [ValidTest] datetime NOT NULL,
    [ValidInsurance] datetime NOT NULL,
    [InsuranceNum] nvarchar(max) NOT NULL,
    [Availability] bit NOT NULL,
    [Archive] bit NOT NULL,
    CONSTRAINT [PK_Cars] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[CarTypes] (
    [ID] int NOT NULL,
    [Name] nvarchar(max) NOT NULL,
    CONSTRAINT [PK_CarTypes] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[ClientTypes] (
    [ID] int NOT NULL,
    [Name] nvarchar(max) NOT NULL,
    CONSTRAINT [PK_ClientTypes] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[Couriers] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [CarID] int NOT NULL,
    [Passport] nvarchar(max) NULL,
    [CourierName] nvarchar(max) NULL,
    [CourierNickName] nvarchar(max) NULL,
    [CompanyWorker] bit NULL,
    [Address] nvarchar(max) NULL,
    [DriverLicense] nvarchar(max) NULL,
    [Availability] bit NULL,
    [Archive] bit NULL,
    [StartWork] datetime NULL,
    [EndWork] datetime NULL,
    [Login] nvarchar(max) NULL,
    [Passwd] nvarchar(max) NULL,
    CONSTRAINT [PK_Couriers] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[GlobalSettings] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [Name] nvarchar(max) NOT NULL,
    [Value] nvarchar(max) NOT NULL,
    [Modified] datetime NOT NULL,
    CONSTRAINT [PK_GlobalSettings] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[Clients] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [ClientName] nvarchar(max) NOT NULL,
    [ClientTypeID] int NOT NULL DEFAULT 1,
    [ContactPerson] nvarchar(max) NOT NULL,
    [Mobile] nvarchar(max) NOT NULL,
    [Telephone] nvarchar(max) NOT NULL,
    [City] nvarchar(max) NOT NULL,
    [Street] nvarchar(max) NOT NULL,
    [IndexCode] nvarchar(max) NOT NULL,
    [Fax] nvarchar(max) NOT NULL,
    [Email] nvarchar(max) NOT NULL,
    [Locked] bit NOT NULL,
    [IsVisible] bit NOT NULL,
    [Comments] nvarchar(max) NULL,
    [ModifDate] datetime NULL,
    [ClientNum] int NOT NULL,
    [NeedSigning] bit NOT NULL,
    CONSTRAINT [PK_Clients] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[Orders] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [CustomerID] int NULL,
    [ArchitectID] int NULL,
    [Sent] datetime NOT NULL,
    [ProjectID] int NOT NULL,
    [IsBindedToCustomer] bit NOT NULL,
    [AlternateID] nvarchar(max) NOT NULL,
    [IsPrinted] bit NOT NULL,
    [BranchID] int NOT NULL,
    [IsResent] bit NOT NULL,
    [ShowAlways] bit NOT NULL,
    [NeedSigning] bit NOT NULL DEFAULT 0,
    [IsRemote] bit NOT NULL DEFAULT 0,
    CONSTRAINT [PK_Orders] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[OrderDatas] (
    [ID] int NOT NULL,
    [Address] nvarchar(max) NOT NULL,
    [Owner] nvarchar(max) NOT NULL,
    [Telephone] nvarchar(max) NOT NULL,
    [Client] nvarchar(max) NOT NULL,
    [Project] nvarchar(max) NOT NULL,
    [Email] nvarchar(max) NOT NULL,
    [Payment] nvarchar(max) NOT NULL,
    [PaymentAddr] nvarchar(max) NOT NULL,
    [PaymentPhone] nvarchar(max) NOT NULL,
    [RequestType] int NOT NULL,
    CONSTRAINT [PK_OrderDatas] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[Projects] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [ClientID] int NOT NULL,
    [ProjectName] nvarchar(max) NOT NULL,
    [Confirmation] bit NOT NULL,
    [Valid] bit NOT NULL,
    CONSTRAINT [PK_Projects] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[Recipients] (
    [ID] int NOT NULL,
    [Confirmation] bit NOT NULL,
    [Valid] bit NOT NULL,
    CONSTRAINT [PK_Recipients] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[WayBills] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [CourierID] int NULL,
    [CreateDate] datetime NULL,
    [Complete] bit NOT NULL,
    [UniqueID] int NULL,
    [CourierName] nvarchar(max) NOT NULL,
    [BranchID] int NOT NULL,
    CONSTRAINT [PK_WayBills] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[CallDeliveries] (
    [ID] int IDENTITY(1,1) NOT NULL,
    [ClientID] int NULL,
    [CallTime] datetime NULL,
    [StartTime] datetime NULL,
    [ReceiveTime] datetime NULL,
    [BackTime] datetime NULL,
    [ValidTill] datetime NULL,
    [Receiver] nvarchar(max) NULL,
    [Requirements] nvarchar(max) NULL,
    [Problems] nvarchar(max) NULL,
    [State] bit NULL,
    [Address] nvarchar(max) NOT NULL,
    [Quantity] nvarchar(max) NOT NULL,
    [OrderID] int NULL,
    [Comments] nvarchar(max) NOT NULL,
    [SortOrder] int NOT NULL,
    [WayBillID] int NULL,
    [IsReceiverModified] bit NOT NULL,
    [UniqueID] int NULL,
    [ToBranch] int NULL,
    [SrcUniqueID] int NULL,
    [AnyName] nvarchar(max) NULL,
    [RemoteID] int NOT NULL,
    [RemoteStatus] int NOT NULL,
    CONSTRAINT [PK_CallDeliveries] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[CourierCar] (
    [Couriers_ID] int NOT NULL,
    [Cars_ID] int NOT NULL,
    CONSTRAINT [PK_CourierCar] PRIMARY KEY ([Couriers_ID], [Cars_ID])
);
GO
CREATE TABLE [dbo].[ClientRecipient] (
    [Clients_ID] int NOT NULL,
    [Recipients_ID] int NOT NULL,
    CONSTRAINT [PK_ClientRecipient] PRIMARY KEY ([Clients_ID], [Recipients_ID])
);
GO
CREATE TABLE [dbo].[RecipientProject] (
    [Recipients_ID] int NOT NULL,
    [Projects_ID] int NOT NULL,
    CONSTRAINT [PK_RecipientProject] PRIMARY KEY ([Recipients_ID], [Projects_ID])
);
GO
ALTER TABLE [dbo].[Cars] ADD CONSTRAINT [FK_CarCarType] FOREIGN KEY ([CarTypeID]) REFERENCES [dbo].[CarTypes] ([ID]);
ALTER TABLE [dbo].[Clients] ADD CONSTRAINT [FK_ClientTypeClient] FOREIGN KEY ([ClientTypeID]) REFERENCES [dbo].[ClientTypes] ([ID]);
ALTER TABLE [dbo].[CallDeliveries] ADD CONSTRAINT [FK_CallsDeliveryClient] FOREIGN KEY ([ClientID]) REFERENCES [dbo].[Clients] ([ID]);
ALTER TABLE [dbo].[CallDeliveries] ADD CONSTRAINT [FK_OrderCallDelivery] FOREIGN KEY ([OrderID]) REFERENCES [dbo].[Orders] ([ID]);
ALTER TABLE [dbo].[CallDeliveries] ADD CONSTRAINT [FK_WayBillCallDelivery] FOREIGN KEY ([WayBillID]) REFERENCES [dbo].[WayBills] ([ID]);
ALTER TABLE [dbo].[WayBills] ADD CONSTRAINT [FK_CourierWayBill] FOREIGN KEY ([CourierID]) REFERENCES [dbo].[Couriers] ([ID]);
ALTER TABLE [dbo].[Projects] ADD CONSTRAINT [FK_ClientProject] FOREIGN KEY ([ClientID]) REFERENCES [dbo].[Clients] ([ID]);
ALTER TABLE [dbo].[Orders] ADD CONSTRAINT [FK_ClientOrder] FOREIGN KEY ([CustomerID]) REFERENCES [dbo].[Clients] ([ID]);
ALTER TABLE [dbo].[Orders] ADD CONSTRAINT [FK_ClientOrder1] FOREIGN KEY ([ArchitectID]) REFERENCES [dbo].[Clients] ([ID]);
ALTER TABLE [dbo].[CourierCar] ADD CONSTRAINT [FK_CourierCar_Courier] FOREIGN KEY ([Couriers_ID]) REFERENCES [dbo].[Couriers] ([ID]);
ALTER TABLE [dbo].[CourierCar] ADD CONSTRAINT [FK_CourierCar_Car] FOREIGN KEY ([Cars_ID]) REFERENCES [dbo].[Cars] ([ID]);
ALTER TABLE [dbo].[ClientRecipient] ADD CONSTRAINT [FK_ClientRecipient_Client] FOREIGN KEY ([Clients_ID]) REFERENCES [dbo].[Clients] ([ID]);
ALTER TABLE [dbo].[ClientRecipient] ADD CONSTRAINT [FK_ClientRecipient_Recipient] FOREIGN KEY ([Recipients_ID]) REFERENCES [dbo].[Recipients] ([ID]);
ALTER TABLE [dbo].[RecipientProject] ADD CONSTRAINT [FK_RecipientProject_Recipient] FOREIGN KEY ([Recipients_ID]) REFERENCES [dbo].[Recipients] ([ID]);
ALTER TABLE [dbo].[RecipientProject] ADD CONSTRAINT [FK_RecipientProject_Project] FOREIGN KEY ([Projects_ID]) REFERENCES [dbo].[Projects] ([ID]);
ALTER TABLE [dbo].[Recipients] ADD CONSTRAINT [FK_ClientRecipient1] FOREIGN KEY ([ID]) REFERENCES [dbo].[Clients] ([ID]);
ALTER TABLE [dbo].[OrderDatas] ADD CONSTRAINT [FK_OrderOrderData] FOREIGN KEY ([ID]) REFERENCES [dbo].[Orders] ([ID]);
GO
-- Emptied by the program on a single-branch installation; written by the external sync program.
CREATE TABLE [dbo].[LogUpdate] (
    [ID] int IDENTITY(1,1) NOT NULL,
    CONSTRAINT [PK_LogUpdate] PRIMARY KEY ([ID])
);
GO
-- Deliveries and waybills are saved with UniqueID 0 and read back: the store numbers them as the
-- branch followed by the six-digit ID (branch * 1000000 + ID).
CREATE TRIGGER [dbo].[TR_CallDeliveries_UniqueID] ON [dbo].[CallDeliveries] AFTER INSERT AS
BEGIN
    SET NOCOUNT ON;
    UPDATE cd SET [UniqueID] = $(BranchID) * 1000000 + cd.[ID]
    FROM [dbo].[CallDeliveries] cd INNER JOIN inserted i ON i.[ID] = cd.[ID]
    WHERE i.[UniqueID] IS NULL OR i.[UniqueID] = 0;
END
GO
CREATE TRIGGER [dbo].[TR_WayBills_UniqueID] ON [dbo].[WayBills] AFTER INSERT AS
BEGIN
    SET NOCOUNT ON;
    UPDATE w SET [UniqueID] = w.[BranchID] * 1000000 + w.[ID]
    FROM [dbo].[WayBills] w INNER JOIN inserted i ON i.[ID] = w.[ID]
    WHERE i.[UniqueID] IS NULL OR i.[UniqueID] = 0;
END
GO
-- Client.ClientTypeID defaults to 1.
INSERT INTO [dbo].[ClientTypes] ([ID], [Name]) VALUES (1, N'Client');
GO
