/*
 * Represents the free-text contact and billing details linked to an Order, as an Entity Framework
 * EntityObject. It carries an integer key, nine non-nullable string columns and an integer
 * RequestType. CreateOrderData takes the key and all nine strings, but not RequestType. Every
 * string setter validates with SetValidValue(value, false), so none accepts null, and every setter
 * brackets its store with change notifications for the object context. The single navigation
 * property, Order, walks the OrderOrderData association back to the Order at its other end,
 * mirroring Order.OrderData.
 */
using System.Data.Objects.DataClasses;

namespace DeliveryMaster.DataModel
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="DeliveryMasterModel", Name="OrderData")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class OrderData : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new OrderData object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="address">Initial value of the Address property.</param>
        /// <param name="owner">Initial value of the Owner property.</param>
        /// <param name="telephone">Initial value of the Telephone property.</param>
        /// <param name="client">Initial value of the Client property.</param>
        /// <param name="project">Initial value of the Project property.</param>
        /// <param name="email">Initial value of the Email property.</param>
        /// <param name="payment">Initial value of the Payment property.</param>
        /// <param name="paymentAddr">Initial value of the PaymentAddr property.</param>
        /// <param name="paymentPhone">Initial value of the PaymentPhone property.</param>
        public static OrderData CreateOrderData(int id, string address, string owner, string telephone, string client, string project, string email, string payment, string paymentAddr, string paymentPhone)
        {
            // RequestType is not a parameter, so an object built here keeps RequestType at 0 until
            // it is assigned separately.
            OrderData orderData = new OrderData();
            orderData.ID = id;
            // The strings are assigned in parameter order through validating setters. If any
            // argument is null, an exception is thrown at that assignment and no object is
            // returned, even though earlier fields were already set on the discarded instance.
            orderData.Address = address;
            orderData.Owner = owner;
            orderData.Telephone = telephone;
            orderData.Client = client;
            orderData.Project = project;
            orderData.Email = email;
            orderData.Payment = payment;
            orderData.PaymentAddr = paymentAddr;
            orderData.PaymentPhone = paymentPhone;
            return orderData;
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
                // Only a different key value raises notifications, so reassigning the same ID to a
                // tracked object is not reported as a key change.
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
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Address
        {
            get
            {
                return _Address;
            }
            set
            {
                ReportPropertyChanging("Address");
                // SetValidValue with false throws when value is null. The same call guards every
                // string column in this class, so an empty string, not null, is the way to leave
                // one blank.
                _Address = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Address");
            }
        }
        private string _Address;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Owner
        {
            get
            {
                return _Owner;
            }
            set
            {
                ReportPropertyChanging("Owner");
                _Owner = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Owner");
            }
        }
        private string _Owner;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Telephone
        {
            get
            {
                return _Telephone;
            }
            set
            {
                ReportPropertyChanging("Telephone");
                _Telephone = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Telephone");
            }
        }
        private string _Telephone;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Client
        {
            get
            {
                return _Client;
            }
            set
            {
                ReportPropertyChanging("Client");
                // Client here is plain text stored with the order details. It is not the Client
                // entity that Order.Customer navigates to, and Order.AltClient does not read it.
                _Client = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Client");
            }
        }
        private string _Client;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Project
        {
            get
            {
                return _Project;
            }
            set
            {
                ReportPropertyChanging("Project");
                _Project = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Project");
            }
        }
        private string _Project;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Email
        {
            get
            {
                return _Email;
            }
            set
            {
                ReportPropertyChanging("Email");
                _Email = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Email");
            }
        }
        private string _Email;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Payment
        {
            get
            {
                return _Payment;
            }
            set
            {
                ReportPropertyChanging("Payment");
                // Payment is the text Order.AltClient returns when the order has no CustomerID, so
                // changing how it is filled changes that displayed name.
                _Payment = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Payment");
            }
        }
        private string _Payment;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PaymentAddr
        {
            get
            {
                return _PaymentAddr;
            }
            set
            {
                ReportPropertyChanging("PaymentAddr");
                _PaymentAddr = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("PaymentAddr");
            }
        }
        private string _PaymentAddr;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string PaymentPhone
        {
            get
            {
                return _PaymentPhone;
            }
            set
            {
                ReportPropertyChanging("PaymentPhone");
                _PaymentPhone = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("PaymentPhone");
            }
        }
        private string _PaymentPhone;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int RequestType
        {
            get
            {
                return _RequestType;
            }
            set
            {
                ReportPropertyChanging("RequestType");
                // RequestType is an int with no range check, so any value, negative ones included,
                // is stored. Only the change notifications surround the write.
                _RequestType = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RequestType");
            }
        }
        private int _RequestType;

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "OrderOrderData", "Order")]
        public Order Order
        {
            get
            {
                // This end of OrderOrderData resolves to the related Order. The result is null
                // when no Order is currently attached to the reference.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Order>("DeliveryMasterModel.OrderOrderData", "Order").Value;
            }
            // Setting Value re-points the relationship, and Order.OrderData on the same pair
            // reflects it. Assigning null removes the link.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Order>("DeliveryMasterModel.OrderOrderData", "Order").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<Order> OrderReference
        {
            get
            {
                // This returns the raw EntityReference for loading or key inspection, and is
                // hidden from designers by Browsable(false).
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Order>("DeliveryMasterModel.OrderOrderData", "Order");
            }
            set
            {
                // Null assignments are dropped silently. A non-null reference is bound to this
                // object through InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Order>("DeliveryMasterModel.OrderOrderData", "Order", value);
                }
            }
        }

        #endregion

    }
}
