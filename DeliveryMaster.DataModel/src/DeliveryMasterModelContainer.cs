/*
 * Entity Framework object context for the delivery model. Assembly attributes register the
 * relationships between entity types, with multiplicities such as one CarType to many Cars. Those
 * whose last argument is true are declared as foreign-key associations, while CourierCar,
 * ClientRecipient and RecipientProject are many-to-many and are not. The context picks its
 * connection from one of three constructors, each of which turns on lazy loading and then runs the
 * OnContextCreated hook. Each entity set is exposed as an ObjectSet property that is created on
 * first read and cached for the life of the context, so every query and change on one context goes
 * through the same set instances.
 */
using System.Data.EntityClient;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.Data.Objects.DataClasses;

[assembly: EdmSchemaAttribute()]
#region EDM Relationship Metadata

[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "CarCarType", "CarType", RelationshipMultiplicity.One, typeof(DeliveryMaster.DataModel.CarType), "Car", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.Car), true)]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "ClientTypeClient", "ClientType", RelationshipMultiplicity.One, typeof(DeliveryMaster.DataModel.ClientType), "Client", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.Client), true)]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "CallsDeliveryClient", "Client", RelationshipMultiplicity.ZeroOrOne, typeof(DeliveryMaster.DataModel.Client), "CallsDelivery", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.CallDelivery), true)]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "OrderCallDelivery", "Order", RelationshipMultiplicity.ZeroOrOne, typeof(DeliveryMaster.DataModel.Order), "CallDelivery", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.CallDelivery), true)]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "WayBillCallDelivery", "WayBill", RelationshipMultiplicity.ZeroOrOne, typeof(DeliveryMaster.DataModel.WayBill), "CallDelivery", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.CallDelivery), true)]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "CourierWayBill", "Courier", RelationshipMultiplicity.ZeroOrOne, typeof(DeliveryMaster.DataModel.Courier), "WayBill", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.WayBill), true)]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "ClientProject", "Client", RelationshipMultiplicity.One, typeof(DeliveryMaster.DataModel.Client), "Project", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.Project), true)]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "ClientOrder", "Client", RelationshipMultiplicity.ZeroOrOne, typeof(DeliveryMaster.DataModel.Client), "Order", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.Order), true)]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "ClientOrder1", "Client", RelationshipMultiplicity.ZeroOrOne, typeof(DeliveryMaster.DataModel.Client), "Order", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.Order), true)]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "CourierCar", "Courier", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.Courier), "Car", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.Car))]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "ClientRecipient", "Client", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.Client), "Recipient", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.Recipient))]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "RecipientProject", "Recipient", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.Recipient), "Project", RelationshipMultiplicity.Many, typeof(DeliveryMaster.DataModel.Project))]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "ClientRecipient1", "Client", RelationshipMultiplicity.One, typeof(DeliveryMaster.DataModel.Client), "Recipient", RelationshipMultiplicity.ZeroOrOne, typeof(DeliveryMaster.DataModel.Recipient), true)]
[assembly: EdmRelationshipAttribute("DeliveryMasterModel", "OrderOrderData", "Order", RelationshipMultiplicity.One, typeof(DeliveryMaster.DataModel.Order), "OrderData", RelationshipMultiplicity.ZeroOrOne, typeof(DeliveryMaster.DataModel.OrderData), true)]

#endregion

namespace DeliveryMaster.DataModel {
    #region Contexts
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public partial class DeliveryMasterModelContainer : ObjectContext {
        #region Constructors
    
        /// <summary>
        /// Initializes a new DeliveryMasterModelContainer object using the connection string found in the 'DeliveryMasterModelContainer' section of the application configuration file.
        /// </summary>
        public DeliveryMasterModelContainer() : 
                base("name=DeliveryMasterModelContainer", "DeliveryMasterModelContainer") {
            // With lazy loading on, navigation properties fetch related rows on first access while
            // the context is alive; turned off, they stay empty unless loaded through Include or
            // an explicit Load.
            this.ContextOptions.LazyLoadingEnabled = true;
            // Runs last, so an implementation of the hook sees lazy loading already enabled and
            // can still override it.
            this.OnContextCreated();
        }
    
        /// <summary>
        /// Initialize a new DeliveryMasterModelContainer object.
        /// </summary>
        public DeliveryMasterModelContainer(string connectionString) : 
                base(connectionString, "DeliveryMasterModelContainer") {
            // Accepts a full entity connection string or the "name=..." form that refers to a
            // configured entry; the second argument is the default container used to resolve
            // entity set names.
            this.ContextOptions.LazyLoadingEnabled = true;
            // Same ordering as the parameterless constructor: settings first, hook last.
            this.OnContextCreated();
        }
    
        /// <summary>
        /// Initialize a new DeliveryMasterModelContainer object.
        /// </summary>
        public DeliveryMasterModelContainer(EntityConnection connection) : 
                base(connection, "DeliveryMasterModelContainer") {
            // Same settings on this path as well, so context behavior does not depend on how the
            // connection was supplied.
            this.ContextOptions.LazyLoadingEnabled = true;
            this.OnContextCreated();
        }

        #endregion
    
        #region Partial Methods
    
        /// <summary>
        /// Partial method with no body here; if no other part of the class implements it, the
        /// compiler removes the calls in the constructors.
        /// </summary>
        partial void OnContextCreated();
    
        #endregion
    
        #region ObjectSet Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Car> Cars
        {
            get
            {
                // Only the first read creates the set; later reads return the same instance for
                // this context.
                if ((_Cars == null))
                {
                    // "Cars" must match an entity set in the model, and it is resolved in the
                    // default container named in the base constructor; a mismatch shows up on this
                    // first access, not when the context is built.
                    _Cars = base.CreateObjectSet<Car>("Cars");
                }
                return _Cars;
            }
        }
        /// <summary>
        /// Stays null until the first read of Cars, and no code here resets it.
        /// </summary>
        private ObjectSet<Car> _Cars;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CarType> CarTypes
        {
            // CarType is the required end of CarCarType, so each Car refers to exactly one
            // CarType.
            get
            {
                if ((_CarTypes == null))
                {
                    _CarTypes = base.CreateObjectSet<CarType>("CarTypes");
                }
                return _CarTypes;
            }
        }
        private ObjectSet<CarType> _CarTypes;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ClientType> ClientTypes
        {
            get
            {
                // ClientTypeClient makes a ClientType required for each Client, with many Clients
                // sharing one type.
                if ((_ClientTypes == null))
                {
                    _ClientTypes = base.CreateObjectSet<ClientType>("ClientTypes");
                }
                return _ClientTypes;
            }
        }
        private ObjectSet<ClientType> _ClientTypes;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Courier> Couriers
        {
            // Couriers are linked to Cars through CourierCar, a many-to-many association with no
            // foreign key, and optionally to many WayBills through CourierWayBill.
            get
            {
                if ((_Couriers == null))
                {
                    _Couriers = base.CreateObjectSet<Courier>("Couriers");
                }
                return _Couriers;
            }
        }
        private ObjectSet<Courier> _Couriers;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<GlobalSetting> GlobalSettings
        {
            get
            {
                if ((_GlobalSettings == null))
                {
                    // None of the registered relationships names GlobalSetting, so entities from
                    // this set carry no navigation links in this model.
                    _GlobalSettings = base.CreateObjectSet<GlobalSetting>("GlobalSettings");
                }
                return _GlobalSettings;
            }
        }
        private ObjectSet<GlobalSetting> _GlobalSettings;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Client> Clients
        {
            // Client appears in seven of the registered relationships: its type, call deliveries,
            // projects, orders twice, and recipients twice.
            get
            {
                if ((_Clients == null))
                {
                    _Clients = base.CreateObjectSet<Client>("Clients");
                }
                return _Clients;
            }
        }
        private ObjectSet<Client> _Clients;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Order> Orders
        {
            get
            {
                if ((_Orders == null))
                {
                    // Orders relate to Client through both ClientOrder and ClientOrder1, each
                    // optional on the Client side, so one Order can hold two separate client
                    // links.
                    _Orders = base.CreateObjectSet<Order>("Orders");
                }
                return _Orders;
            }
        }
        private ObjectSet<Order> _Orders;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<OrderData> OrderDatas
        {
            get
            {
                if ((_OrderDatas == null))
                {
                    // OrderOrderData makes Order required and OrderData optional, so an Order has
                    // at most one OrderData and an OrderData cannot exist without its Order.
                    _OrderDatas = base.CreateObjectSet<OrderData>("OrderDatas");
                }
                return _OrderDatas;
            }
        }
        private ObjectSet<OrderData> _OrderDatas;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Project> Projects
        {
            get
            {
                if ((_Projects == null))
                {
                    // ClientProject gives each Project exactly one owning Client; RecipientProject
                    // links Projects to Recipients many-to-many.
                    _Projects = base.CreateObjectSet<Project>("Projects");
                }
                return _Projects;
            }
        }
        private ObjectSet<Project> _Projects;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Recipient> Recipients
        {
            get
            {
                if ((_Recipients == null))
                {
                    // Recipients are linked to Clients twice: many-to-many through
                    // ClientRecipient, and through ClientRecipient1 as at most one Recipient for a
                    // Client that is itself required.
                    _Recipients = base.CreateObjectSet<Recipient>("Recipients");
                }
                return _Recipients;
            }
        }
        private ObjectSet<Recipient> _Recipients;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<WayBill> WayBills
        {
            get
            {
                if ((_WayBills == null))
                {
                    // A WayBill may have one Courier and groups many CallDeliveries through
                    // WayBillCallDelivery.
                    _WayBills = base.CreateObjectSet<WayBill>("WayBills");
                }
                return _WayBills;
            }
        }
        private ObjectSet<WayBill> _WayBills;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallDelivery> CallDeliveries
        {
            get
            {
                if ((_CallDeliveries == null))
                {
                    // A CallDelivery may point to a Client, an Order and a WayBill, each optional,
                    // so any of those links may be unset.
                    _CallDeliveries = base.CreateObjectSet<CallDelivery>("CallDeliveries");
                }
                return _CallDeliveries;
            }
        }
        /// <summary>
        /// Cached the same way as the other set fields, so repeated reads on one context share this
        /// single instance.
        /// </summary>
        private ObjectSet<CallDelivery> _CallDeliveries;

        #endregion
    }
    
    #endregion
}
