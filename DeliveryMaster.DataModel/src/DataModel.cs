/*
 * Defines the DeliveryMasterModel entity classes (Car, CarType, ClientType, Courier,
 * GlobalSetting) as Entity Framework EntityObject subclasses that an object context loads, tracks
 * and saves. Each scalar property keeps its value in a private field and wraps every write between
 * ReportPropertyChanging and ReportPropertyChanged, so the change tracker sees old and new values
 * and listeners get PropertyChanged. Navigation properties hold no fields; they go through the
 * entity's RelationshipManager, named by association and role. Static Create methods build
 * instances with their required properties set, and DataContract with IsReference lets cyclic
 * graphs be serialized.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace DeliveryMaster.DataModel
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="DeliveryMasterModel", Name="Car")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Car : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Car object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="carName">Initial value of the CarName property.</param>
        /// <param name="carRegNum">Initial value of the CarRegNum property.</param>
        /// <param name="color">Initial value of the Color property.</param>
        /// <param name="manufYear">Initial value of the ManufYear property.</param>
        /// <param name="validTest">Initial value of the ValidTest property.</param>
        /// <param name="validInsurance">Initial value of the ValidInsurance property.</param>
        /// <param name="insuranceNum">Initial value of the InsuranceNum property.</param>
        /// <param name="availability">Initial value of the Availability property.</param>
        /// <param name="archive">Initial value of the Archive property.</param>
        public static Car CreateCar(global::System.Int32 id, global::System.String carName, global::System.String carRegNum, global::System.String color, global::System.String manufYear, global::System.DateTime validTest, global::System.DateTime validInsurance, global::System.String insuranceNum, global::System.Boolean availability, global::System.Boolean archive)
        {
            // Builds a detached Car through its public setters rather than its fields, so each
            // value passes the same null checks as a later assignment. For example, a null carName
            // makes the CarName setter throw a ConstraintException before the method returns.
            // CarTypeID is not a parameter and stays 0 until set, and the CarType and Couriers
            // ends start empty.
            Car car = new Car();
            // The key is set first. The entity is not attached yet, so the ID setter's change
            // reporting cannot conflict with a tracked key.
            car.ID = id;
            car.CarName = carName;
            car.CarRegNum = carRegNum;
            car.Color = color;
            car.ManufYear = manufYear;
            // ValidTest and ValidInsurance are non-nullable DateTime values, so a caller must
            // always supply a real date here; there is no "unset" state apart from DateTime's
            // default.
            car.ValidTest = validTest;
            car.ValidInsurance = validInsurance;
            car.InsuranceNum = insuranceNum;
            car.Availability = availability;
            car.Archive = archive;
            // The returned object belongs to no context. It is saved only after the caller adds it
            // to one, for example through an ObjectContext's AddObject.
            return car;
        }

        #endregion

        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ID
        {
            // Returns the stored key; reading it never triggers change tracking.
            get
            {
                return _ID;
            }
            set
            {
                // Skips both notifications when the value is unchanged. Re-assigning the same key
                // to an attached entity is therefore harmless, while a different value on a
                // tracked, already saved entity is reported as a key change, which the context
                // rejects.
                if (_ID != value)
                {
                    // Must come before the field is written: the tracker takes the original value
                    // at this call, and a ReportPropertyChanged without a matching
                    // ReportPropertyChanging for the same name throws.
                    this.ReportPropertyChanging("ID");
                    // For an int, SetValidValue returns the value unchanged; the call keeps the
                    // same validation path for every scalar type.
                    _ID = StructuralObject.SetValidValue(value);
                    // Tells the tracker and any PropertyChanged subscribers that ID now holds the
                    // new value; the name string must match the one passed to
                    // ReportPropertyChanging.
                    this.ReportPropertyChanged("ID");
                }
            }
        }
        private global::System.Int32 _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 CarTypeID
        {
            // Plain foreign-key column for the CarCarType association, kept next to the CarType
            // navigation property. Setting it does not load or replace the referenced CarType
            // object.
            get
            {
                return _CarTypeID;
            }
            set
            {
                // Unlike the key, non-key setters have no equality check, so assigning an equal
                // value still raises both notifications and an attached entity can be counted as
                // modified.
                this.ReportPropertyChanging("CarTypeID");
                _CarTypeID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CarTypeID");
            }
        }
        private global::System.Int32 _CarTypeID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CarName
        {
            get
            {
                return _CarName;
            }
            set
            {
                this.ReportPropertyChanging("CarName");
                // The false argument marks the string as non-nullable: a null throws a
                // ConstraintException, while an empty string is accepted.
                _CarName = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("CarName");
            }
        }
        private global::System.String _CarName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String CarRegNum
        {
            get
            {
                return _CarRegNum;
            }
            set
            {
                this.ReportPropertyChanging("CarRegNum");
                _CarRegNum = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("CarRegNum");
            }
        }
        private global::System.String _CarRegNum;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Color
        {
            get
            {
                return _Color;
            }
            set
            {
                this.ReportPropertyChanging("Color");
                _Color = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Color");
            }
        }
        private global::System.String _Color;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String ManufYear
        {
            get
            {
                return _ManufYear;
            }
            set
            {
                this.ReportPropertyChanging("ManufYear");
                // ManufYear is stored as a string, not a number, so values are neither
                // range-checked nor parsed here, and sorting compares text.
                _ManufYear = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("ManufYear");
            }
        }
        private global::System.String _ManufYear;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime ValidTest
        {
            get
            {
                return _ValidTest;
            }
            set
            {
                this.ReportPropertyChanging("ValidTest");
                // DateTime cannot be null, so SetValidValue only passes the value through; any
                // date, including DateTime.MinValue, is accepted.
                _ValidTest = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ValidTest");
            }
        }
        private global::System.DateTime _ValidTest;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime ValidInsurance
        {
            get
            {
                return _ValidInsurance;
            }
            set
            {
                this.ReportPropertyChanging("ValidInsurance");
                _ValidInsurance = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ValidInsurance");
            }
        }
        private global::System.DateTime _ValidInsurance;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String InsuranceNum
        {
            get
            {
                return _InsuranceNum;
            }
            set
            {
                this.ReportPropertyChanging("InsuranceNum");
                _InsuranceNum = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("InsuranceNum");
            }
        }
        private global::System.String _InsuranceNum;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean Availability
        {
            get
            {
                return _Availability;
            }
            set
            {
                this.ReportPropertyChanging("Availability");
                // Availability on Car is a required bool, unlike Courier's nullable one, so a Car
                // always has a definite true or false value.
                _Availability = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Availability");
            }
        }
        private global::System.Boolean _Availability;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean Archive
        {
            get
            {
                return _Archive;
            }
            set
            {
                this.ReportPropertyChanging("Archive");
                // Archive is only a stored flag; nothing in this class filters archived cars out
                // of queries.
                _Archive = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Archive");
            }
        }
        private global::System.Boolean _Archive;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "CarCarType", "CarType")]
        public CarType CarType
        {
            get
            {
                // Returns the CarType at the other end of the CarCarType association. The result
                // is null when the relation has not been loaded, for example by calling Load on
                // CarTypeReference or by an Include in the query, or when there is none.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CarType>("DeliveryMasterModel.CarCarType", "CarType").Value;
            }
            // Assigning another CarType updates the relationship and, once the context syncs the
            // foreign key, CarTypeID. Assigning null removes the relationship, although CarTypeID
            // itself is non-nullable.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CarType>("DeliveryMasterModel.CarCarType", "CarType").Value = value;
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<CarType> CarTypeReference
        {
            get
            {
                // Exposes the EntityReference itself, so callers can check IsLoaded, call Load or
                // read EntityKey without touching the CarType object.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<CarType>("DeliveryMasterModel.CarCarType", "CarType");
            }
            set
            {
                // A null is ignored, leaving the current reference in place. A non-null value is
                // handed to InitializeRelatedReference, which is meant for rebuilding a reference,
                // such as after deserialization, and not for attached entities.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<CarType>("DeliveryMasterModel.CarCarType", "CarType", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "CourierCar", "Courier")]
        public EntityCollection<Courier> Couriers
        {
            get
            {
                // The same CourierCar association seen from the Car side. The collection is empty
                // until loaded, and changes to it are mirrored in each Courier's Cars collection
                // by the relationship manager.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Courier>("DeliveryMasterModel.CourierCar", "Courier");
            }
            set
            {
                // Like CarTypeReference, the setter exists for serializers: null is dropped, and
                // any other collection is installed through InitializeRelatedCollection instead of
                // being merged item by item.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Courier>("DeliveryMasterModel.CourierCar", "Courier", value);
                }
            }
        }

        #endregion
        #region Extended Properties
        /// <summary>
        /// Extra, non-model collection kept with the entity. It has no EdmScalar or DataMember
        /// attribute, so it is not persisted, not change-tracked and not part of the data contract.
        /// </summary>
        public ObservableCollection<EntityObject> ExtendedProjects
        {
            get{
    		  // Lazily created on the first read, so callers never get null and can bind to or add
    		  // to it right away; there is no setter, so the same instance is kept for the
    		  // entity's lifetime.
    		  if(result==null)
    		  	result = new ObservableCollection<EntityObject>();
    		  return result;
    	}
    	}
        /// <summary>
        /// Backing field for ExtendedProjects; it stays null until the getter is first called.
        /// </summary>
        private ObservableCollection<EntityObject> result;
        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DeliveryMasterModel", Name="CarType")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class CarType : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new CarType object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        public static CarType CreateCarType(global::System.Int32 id, global::System.String name)
        {
            // Creates a detached CarType with its two required values; the Cars collection starts
            // empty. A null name throws in the Name setter.
            CarType carType = new CarType();
            carType.ID = id;
            carType.Name = name;
            return carType;
        }

        #endregion

        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // Same key guard as Car.ID: notifications are raised only when the key actually
                // changes.
                if (_ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
        private global::System.Int32 _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                // Name is required: null throws a ConstraintException, and nothing here enforces
                // that names are unique.
                _Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "CarCarType", "Car")]
        public EntityCollection<Car> Cars
        {
            get
            {
                // Inverse end of Car.CarType. Adding a Car here sets that car's CarType and
                // removing it clears the link, because both sides share one relationship in the
                // manager.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Car>("DeliveryMasterModel.CarCarType", "Car");
            }
            set
            {
                // A null assignment is ignored; a non-null one replaces the collection via
                // InitializeRelatedCollection.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Car>("DeliveryMasterModel.CarCarType", "Car", value);
                }
            }
        }

        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DeliveryMasterModel", Name="ClientType")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class ClientType : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new ClientType object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        public static ClientType CreateClientType(global::System.Int32 id, global::System.String name)
        {
            // Creates a detached ClientType; a null name fails in the Name setter, and the Clients
            // collection starts empty.
            ClientType clientType = new ClientType();
            clientType.ID = id;
            clientType.Name = name;
            return clientType;
        }

        #endregion

        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // Reports the key change only when the value differs, as in the other entity
                // classes.
                if (_ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
        private global::System.Int32 _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                // Non-nullable string: null is rejected and an empty string accepted.
                _Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientTypeClient", "Client")]
        public EntityCollection<Client> Clients
        {
            get
            {
                // Clients of this type through the ClientTypeClient association; empty until
                // loaded or filled in memory.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Client>("DeliveryMasterModel.ClientTypeClient", "Client");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Client>("DeliveryMasterModel.ClientTypeClient", "Client", value);
                }
            }
        }

        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DeliveryMasterModel", Name="Courier")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Courier : EntityObject, INotifyPropertyChanged
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Courier object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        public static Courier CreateCourier(global::System.Int32 id)
        {
            // Only the key is required for a Courier; every other scalar is nullable or defaults,
            // so CarID starts at 0 and the strings and flags at null.
            Courier courier = new Courier();
            courier.ID = id;
            return courier;
        }

        #endregion

        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // Key guard: an unchanged ID raises no notifications.
                if (_ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
        private global::System.Int32 _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 CarID
        {
            get
            {
                return _CarID;
            }
            set
            {
                this.ReportPropertyChanging("CarID");
                // CarID is a required int column. It is independent of the Cars collection below,
                // which uses the CourierCar association; setting one does not update the other.
                _CarID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CarID");
            }
        }
        private global::System.Int32 _CarID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Passport
        {
            get
            {
                return _Passport;
            }
            set
            {
                this.ReportPropertyChanging("Passport");
                // The true argument allows null, so an unknown passport is stored as null and not
                // rejected.
                _Passport = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Passport");
            }
        }
        private global::System.String _Passport;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String CourierName
        {
            get
            {
                return _CourierName;
            }
            set
            {
                this.ReportPropertyChanging("CourierName");
                _CourierName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("CourierName");
            }
        }
        private global::System.String _CourierName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String CourierNickName
        {
            get
            {
                return _CourierNickName;
            }
            set
            {
                this.ReportPropertyChanging("CourierNickName");
                _CourierNickName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("CourierNickName");
            }
        }
        private global::System.String _CourierNickName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Boolean> CompanyWorker
        {
            get
            {
                return _CompanyWorker;
            }
            set
            {
                this.ReportPropertyChanging("CompanyWorker");
                // Nullable bool: besides true and false, null is a third value that code reading
                // it has to handle.
                _CompanyWorker = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CompanyWorker");
            }
        }
        private Nullable<global::System.Boolean> _CompanyWorker;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Address
        {
            get
            {
                return _Address;
            }
            set
            {
                this.ReportPropertyChanging("Address");
                _Address = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Address");
            }
        }
        private global::System.String _Address;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String DriverLicense
        {
            get
            {
                return _DriverLicense;
            }
            set
            {
                this.ReportPropertyChanging("DriverLicense");
                _DriverLicense = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("DriverLicense");
            }
        }
        private global::System.String _DriverLicense;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Boolean> Availability
        {
            get
            {
                return _Availability;
            }
            set
            {
                this.ReportPropertyChanging("Availability");
                // Courier's Availability is nullable, so a check such as == true treats null the
                // same as false.
                _Availability = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Availability");
            }
        }
        private Nullable<global::System.Boolean> _Availability;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Boolean> Archive
        {
            get
            {
                return _Archive;
            }
            set
            {
                this.ReportPropertyChanging("Archive");
                // Archive is nullable here, so null is neither archived nor explicitly active.
                _Archive = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Archive");
            }
        }
        private Nullable<global::System.Boolean> _Archive;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> StartWork
        {
            get
            {
                return _StartWork;
            }
            set
            {
                this.ReportPropertyChanging("StartWork");
                // StartWork and EndWork are stored independently; nothing here checks that EndWork
                // falls after StartWork or that either is set.
                _StartWork = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("StartWork");
            }
        }
        private Nullable<global::System.DateTime> _StartWork;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> EndWork
        {
            get
            {
                return _EndWork;
            }
            set
            {
                this.ReportPropertyChanging("EndWork");
                _EndWork = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("EndWork");
            }
        }
        private Nullable<global::System.DateTime> _EndWork;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Login
        {
            get
            {
                return _Login;
            }
            set
            {
                this.ReportPropertyChanging("Login");
                // Login is nullable and is not checked for uniqueness in this class.
                _Login = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Login");
            }
        }
        private global::System.String _Login;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Passwd
        {
            get
            {
                return _Passwd;
            }
            set
            {
                this.ReportPropertyChanging("Passwd");
                // Stored and reported exactly as assigned, like every other nullable string
                // property; the setter does not change the value.
                _Passwd = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Passwd");
            }
        }
        private global::System.String _Passwd;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "CourierCar", "Car")]
        public EntityCollection<Car> Cars
        {
            get
            {
                // Cars linked to this courier through CourierCar; loading or editing it also
                // updates the Couriers collection on each Car.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Car>("DeliveryMasterModel.CourierCar", "Car");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Car>("DeliveryMasterModel.CourierCar", "Car", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "CourierWayBill", "WayBill")]
        public EntityCollection<WayBill> WayBills
        {
            get
            {
                // Way bills of this courier via the CourierWayBill association. The collection is
                // empty until loaded through the context or filled by hand.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WayBill>("DeliveryMasterModel.CourierWayBill", "WayBill");
            }
            set
            {
                // Null is ignored; a non-null collection is installed as the new related end.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WayBill>("DeliveryMasterModel.CourierWayBill", "WayBill", value);
                }
            }
        }

        #endregion
        #region Extended Properties
        /// <summary>
        /// Same lazily created, non-persisted collection as on Car; it has no DataMember attribute,
        /// so it is left out of data-contract serialization.
        /// </summary>
        public ObservableCollection<EntityObject> ExtendedProjects
        {
            get{
    		  // Created on the first read so the getter never returns null; later reads return the
    		  // same instance.
    		  if(result==null)
    		  	result = new ObservableCollection<EntityObject>();
    		  return result;
    	}
    	}
        private ObservableCollection<EntityObject> result;
        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="DeliveryMasterModel", Name="GlobalSetting")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class GlobalSetting : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new GlobalSetting object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="value">Initial value of the Value property.</param>
        /// <param name="modified">Initial value of the Modified property.</param>
        public static GlobalSetting CreateGlobalSetting(global::System.Int32 id, global::System.String name, global::System.String value, global::System.DateTime modified)
        {
            // Builds a detached setting from its key, required name, required value and timestamp;
            // a null name or value throws in its setter.
            GlobalSetting globalSetting = new GlobalSetting();
            globalSetting.ID = id;
            globalSetting.Name = name;
            globalSetting.Value = value;
            // Modified is just the value passed in; no code here updates it when Value changes.
            globalSetting.Modified = modified;
            return globalSetting;
        }

        #endregion

        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // Key guard, so re-assigning the same ID raises no notifications.
                if (_ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
        private global::System.Int32 _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                // Required string: null throws a ConstraintException. Names are not checked for
                // uniqueness, so two rows may share a name.
                _Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Value
        {
            get
            {
                return _Value;
            }
            set
            {
                this.ReportPropertyChanging("Value");
                // Value is always text; callers parse it into whatever type they need. Null is
                // rejected here, but an empty string is accepted.
                _Value = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Value");
            }
        }
        private global::System.String _Value;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime Modified
        {
            get
            {
                return _Modified;
            }
            set
            {
                this.ReportPropertyChanging("Modified");
                // Non-nullable DateTime, passed through unchanged; assigning Value does not touch
                // it.
                _Modified = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Modified");
            }
        }
        private global::System.DateTime _Modified;

        #endregion

    }

    #endregion

}
