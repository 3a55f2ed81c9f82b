/*
 * Represents one order row as an Entity Framework EntityObject. Scalar properties hold its
 * columns. Navigation properties reach two Client rows (Customer and Architect), a collection of
 * CallDelivery rows and one OrderData, all through the RelationshipManager. Every scalar setter
 * wraps the field write in ReportPropertyChanging and ReportPropertyChanged so the object
 * context's change tracker sees the edit, though the ID setter skips both when the value is
 * unchanged. CreateOrder fills the values it is given. The members at the end derive read-only
 * views: Sent as ticks, AlternateID as a number, and a client name that falls back to OrderData
 * text when no customer id is set.
 */
using System.Data.Objects.DataClasses;

namespace DeliveryMaster.DataModel
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="DeliveryMasterModel", Name="Order")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class Order : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Order object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="sent">Initial value of the Sent property.</param>
        /// <param name="isBindedToCustomer">Initial value of the IsBindedToCustomer property.</param>
        /// <param name="alternateID">Initial value of the AlternateID property.</param>
        public static Order CreateOrder(int id, global::System.DateTime sent, bool isBindedToCustomer, string alternateID)
        {
            // Only the four arguments are assigned, and the rest keep CLR defaults until set: null
            // for CustomerID and ArchitectID, 0 for ProjectID and BranchID, false for every flag.
            // Assignments go through the property setters rather than the fields, so the change
            // notifications fire here too.
            Order order = new Order();
            order.ID = id;
            order.Sent = sent;
            order.IsBindedToCustomer = isBindedToCustomer;
            // The AlternateID setter validates with nullability false, so passing a null
            // alternateID makes CreateOrder throw before any order is returned.
            order.AlternateID = alternateID;
            return order;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // The equality guard lets code assign the key it already holds without raising
                // change notifications, which matters because the change tracker treats a reported
                // change to a key property as a key modification. A different value is reported as
                // usual.
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private int _ID;
        /// <summary>
        /// Backing field for CustomerID. It is nullable, and AltClient tests it to decide where the
        /// client name comes from.
        /// </summary>
        private global::System.Nullable<global::System.Int32> _CustomerID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> CustomerID
        {
            get
            {
                return _CustomerID;
            }
            set
            {
                // There is no equality check here, unlike ID. Every assignment, including one of
                // the current value, raises both notifications.
                ReportPropertyChanging("CustomerID");
                _CustomerID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CustomerID");
            }
        }
        private global::System.Nullable<global::System.Int32> _ArchitectID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> ArchitectID
        {
            get
            {
                return _ArchitectID;
            }
            set
            {
                // ArchitectID is nullable like CustomerID. The Architect navigation property uses
                // the ClientOrder1 association, while Customer uses ClientOrder, so the two may
                // name different Client rows or the same one.
                ReportPropertyChanging("ArchitectID");
                _ArchitectID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ArchitectID");
            }
        }
        /// <summary>
        /// Sent is non-nullable. If it is never assigned, it holds DateTime.MinValue, and
        /// GetSentTicks then returns 0.
        /// </summary>
        private global::System.DateTime _Sent;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime Sent
        {
            get
            {
                return _Sent;
            }
            set
            {
                ReportPropertyChanging("Sent");
                _Sent = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Sent");
            }
        }
        /// <summary>
        /// ProjectID is a plain non-nullable int, and this class has no Project navigation
        /// property. It is read and written only as a number and starts at 0.
        /// </summary>
        private int _ProjectID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ProjectID
        {
            get
            {
                return _ProjectID;
            }
            set
            {
                ReportPropertyChanging("ProjectID");
                _ProjectID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ProjectID");
            }
        }
        private bool _IsBindedToCustomer;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsBindedToCustomer
        {
            get
            {
                return _IsBindedToCustomer;
            }
            set
            {
                ReportPropertyChanging("IsBindedToCustomer");
                _IsBindedToCustomer = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsBindedToCustomer");
            }
        }
        private string _AlternateID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AlternateID
        {
            get
            {
                return _AlternateID;
            }
            set
            {
                ReportPropertyChanging("AlternateID");
                // Passing false means null is rejected with an exception instead of being stored.
                // As a result, AlternateIDNum always parses real text once the value has been set
                // through this setter.
                _AlternateID = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("AlternateID");
            }
        }
        /// <summary>
        /// IsPrinted and the flags after it (IsResent, ShowAlways, NeedSigning, IsRemote) are
        /// non-nullable and not set by CreateOrder, so a new order starts with every one of them
        /// false.
        /// </summary>
        private bool _IsPrinted;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsPrinted
        {
            get
            {
                return _IsPrinted;
            }
            set
            {
                ReportPropertyChanging("IsPrinted");
                _IsPrinted = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsPrinted");
            }
        }
        private int _BranchID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int BranchID
        {
            get
            {
                return _BranchID;
            }
            set
            {
                ReportPropertyChanging("BranchID");
                _BranchID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BranchID");
            }
        }
        private bool _IsResent;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsResent
        {
            get
            {
                return _IsResent;
            }
            set
            {
                ReportPropertyChanging("IsResent");
                _IsResent = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsResent");
            }
        }
        private bool _ShowAlways;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool ShowAlways
        {
            get
            {
                return _ShowAlways;
            }
            set
            {
                ReportPropertyChanging("ShowAlways");
                _ShowAlways = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ShowAlways");
            }
        }
        private bool _NeedSigning;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool NeedSigning
        {
            get
            {
                return _NeedSigning;
            }
            set
            {
                ReportPropertyChanging("NeedSigning");
                _NeedSigning = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NeedSigning");
            }
        }
        private bool _IsRemote;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsRemote
        {
            get
            {
                return _IsRemote;
            }
            set
            {
                ReportPropertyChanging("IsRemote");
                _IsRemote = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsRemote");
            }
        }

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientOrder", "Client")]
        public Client Customer
        {
            get
            {
                // The reference is looked up through the RelationshipManager on every call. Value
                // is null when no Client is currently attached at the ClientOrder end, for example
                // when the reference has not been loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientOrder", "Client").Value;
            }
            // Assigning through Value changes the ClientOrder relationship in the context, and
            // assigning null removes it.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientOrder", "Client").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<Client> CustomerReference
        {
            get
            {
                // This exposes the EntityReference object itself, which carries Load, IsLoaded and
                // EntityKey. It is hidden from property grids by Browsable(false).
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientOrder", "Client");
            }
            set
            {
                // A null value is ignored, so this setter can never detach the relationship. A
                // non-null EntityReference is handed to InitializeRelatedReference, which binds it
                // to this order.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Client>("DeliveryMasterModel.ClientOrder", "Client", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientOrder1", "Client")]
        public Client Architect
        {
            get
            {
                // Architect follows ClientOrder1, a different association from Customer, so
                // changing one never touches the other.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientOrder1", "Client").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientOrder1", "Client").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<Client> ArchitectReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientOrder1", "Client");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Client>("DeliveryMasterModel.ClientOrder1", "Client", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "OrderCallDelivery", "CallDelivery")]
        public global::System.Data.Objects.DataClasses.EntityCollection<CallDelivery> CallDeliveries
        {
            get
            {
                // The same EntityCollection for the OrderCallDelivery association comes back on
                // each read. Adding or removing CallDelivery items through it changes the
                // relationships tracked by the context.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<CallDelivery>("DeliveryMasterModel.OrderCallDelivery", "CallDelivery");
            }
            set
            {
                // As with the reference setters, null is ignored, and only a non-null collection
                // is initialized against this order.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<CallDelivery>("DeliveryMasterModel.OrderCallDelivery", "CallDelivery", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "OrderOrderData", "OrderData")]
        public OrderData OrderData
        {
            get
            {
                // OrderData and OrderData.Order are the two ends of the one OrderOrderData
                // association. Setting either end inside a context updates the relationship that
                // the other end reads.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<OrderData>("DeliveryMasterModel.OrderOrderData", "OrderData").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<OrderData>("DeliveryMasterModel.OrderOrderData", "OrderData").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<OrderData> OrderDataReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<OrderData>("DeliveryMasterModel.OrderOrderData", "OrderData");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<OrderData>("DeliveryMasterModel.OrderOrderData", "OrderData", value);
                }
            }
        }

        #endregion

        #region AdditionalFields
        /// <summary>
        /// Ticks count 100-nanosecond intervals, 10,000,000 per second. For example, two orders
        /// sent exactly one second apart differ by 10,000,000, which gives a plain long that
        /// compares in the same order as Sent.
        /// </summary>
        public long GetSentTicks()
        {
            return Sent.Ticks;
        }
    
        public long AlternateIDNum {
            get {
                long res;
                // long.TryParse with its default integer style accepts optional surrounding
                // whitespace and a sign. "00123" gives 123 and " -5 " gives -5, while "12a", null,
                // or a number beyond long.MaxValue all fail and fall through.
                if (long.TryParse(AlternateID, out res)) {
                    return res;
                }
                // Zero is returned both for the text "0" and for every unparsable value, so
                // callers cannot tell the two apart from this property.
                return 0;
            }
        }

        public string AltClient {
            get {
                // The branch is chosen by the scalar CustomerID, not by whether Customer is
                // loaded. When the id has a value, the name is read from the Client reached
                // through the Customer navigation property.
                if (CustomerID != null) {
                    return Customer.ClientName;
                }
                else
                {
                    // With no customer id, the name comes from the Payment text of the related
                    // OrderData row, reached through the OrderOrderData association.
                    return OrderData.Payment;
                }
            }
        }
        #endregion
    }
}
