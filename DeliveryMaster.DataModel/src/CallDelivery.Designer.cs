using System;
using System.Xml.Serialization;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace DeliveryMaster.DataModel
{
    [Serializable]
    [EdmEntityType(NamespaceName = "DeliveryMasterModel", Name = "CallDelivery")]
    [DataContract(IsReference = true)]
    public partial class CallDelivery : EntityObject
    {
        private int _ID;
        private int? _ClientID;
        private DateTime? _CallTime;
        private DateTime? _StartTime;
        private DateTime? _ReceiveTime;
        private DateTime? _BackTime;
        private DateTime? _ValidTill;
        private string _Receiver;
        private string _Requirements;
        private string _Problems;
        private bool? _State;
        private string _Address = "";
        private string _Quantity;
        private int? _OrderID;
        private string _Comments = "";
        private int _SortOrder;
        private int? _WayBillID;
        private bool _IsReceiverModified;
        private int? _UniqueID;
        private int? _ToBranch;
        private int? _SrcUniqueID;
        private string _AnyName = "";
        private int _RemoteID;
        private int _RemoteStatus;

        public static CallDelivery CreateCallDelivery(int id, string quantity, bool isReceiverModified)
        {
            return new CallDelivery
                       {
                           ID = id,
                           Quantity = quantity,
                           IsReceiverModified = isReceiverModified
                       };
        }

        #region Primitive Properties

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false), DataMember()]
        public int ID
        {
            get { return _ID; }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public int? ClientID
        {
            get { return _ClientID; }
            set
            {
                ReportPropertyChanging("ClientID");
                _ClientID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ClientID");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public DateTime? CallTime
        {
            get { return _CallTime; }
            set
            {
                ReportPropertyChanging("CallTime");
                _CallTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CallTime");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public DateTime? StartTime
        {
            get { return _StartTime; }
            set
            {
                ReportPropertyChanging("StartTime");
                _StartTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("StartTime");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public DateTime? ReceiveTime
        {
            get { return _ReceiveTime; }
            set
            {
                ReportPropertyChanging("ReceiveTime");
                _ReceiveTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ReceiveTime");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public DateTime? BackTime
        {
            get { return _BackTime; }
            set
            {
                ReportPropertyChanging("BackTime");
                _BackTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BackTime");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public DateTime? ValidTill
        {
            get { return _ValidTill; }
            set
            {
                ReportPropertyChanging("ValidTill");
                _ValidTill = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ValidTill");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public string Receiver
        {
            get { return _Receiver; }
            set
            {
                ReportPropertyChanging("Receiver");
                _Receiver = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Receiver");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public string Requirements
        {
            get { return _Requirements; }
            set
            {
                ReportPropertyChanging("Requirements");
                _Requirements = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Requirements");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public string Problems
        {
            get { return _Problems; }
            set
            {
                ReportPropertyChanging("Problems");
                _Problems = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Problems");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public bool? State
        {
            get { return _State; }
            set
            {
                ReportPropertyChanging("State");
                _State = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("State");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false), DataMember()]
        public string Address
        {
            get { return _Address; }
            set
            {
                ReportPropertyChanging("Address");
                _Address = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Address");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false), DataMember()]
        public string Quantity
        {
            get { return _Quantity; }
            set
            {
                ReportPropertyChanging("Quantity");
                _Quantity = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Quantity");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public int? OrderID
        {
            get { return _OrderID; }
            set
            {
                ReportPropertyChanging("OrderID");
                _OrderID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("OrderID");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false), DataMember()]
        public string Comments
        {
            get { return _Comments; }
            set
            {
                ReportPropertyChanging("Comments");
                _Comments = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Comments");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false), DataMember()]
        public int SortOrder
        {
            get { return _SortOrder; }
            set
            {
                ReportPropertyChanging("SortOrder");
                _SortOrder = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SortOrder");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public int? WayBillID
        {
            get { return _WayBillID; }
            set
            {
                ReportPropertyChanging("WayBillID");
                _WayBillID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("WayBillID");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false), DataMember()]
        public bool IsReceiverModified
        {
            get { return _IsReceiverModified; }
            set
            {
                ReportPropertyChanging("IsReceiverModified");
                _IsReceiverModified = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsReceiverModified");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public int? UniqueID
        {
            get { return _UniqueID; }
            set
            {
                ReportPropertyChanging("UniqueID");
                _UniqueID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("UniqueID");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public int? ToBranch
        {
            get { return _ToBranch; }
            set
            {
                ReportPropertyChanging("ToBranch");
                _ToBranch = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ToBranch");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public int? SrcUniqueID
        {
            get { return _SrcUniqueID; }
            set
            {
                ReportPropertyChanging("SrcUniqueID");
                _SrcUniqueID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SrcUniqueID");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true), DataMember()]
        public string AnyName
        {
            get { return _AnyName; }
            set
            {
                ReportPropertyChanging("AnyName");
                _AnyName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AnyName");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false), DataMember()]
        public int RemoteID
        {
            get { return _RemoteID; }
            set
            {
                ReportPropertyChanging("RemoteID");
                _RemoteID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RemoteID");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false), DataMember()]
        public int RemoteStatus
        {
            get { return _RemoteStatus; }
            set
            {
                ReportPropertyChanging("RemoteStatus");
                _RemoteStatus = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RemoteStatus");
            }
        }

        #endregion

        #region Navigation Properties

        [XmlIgnore(), SoapIgnore(), DataMember()]
        [EdmRelationshipNavigationProperty("DeliveryMasterModel", "CallsDeliveryClient", "Client")]
        public Client Client
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.CallsDeliveryClient", "Client").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.CallsDeliveryClient", "Client").Value = value;
            }
        }
        [DataMember, System.ComponentModel.Browsable(false)]
        public EntityReference<Client> ClientReference
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.CallsDeliveryClient", "Client"); }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Client>("DeliveryMasterModel.CallsDeliveryClient", "Client", value);
                }
            }
        }

        [XmlIgnore(), SoapIgnore(), DataMember()]
        [EdmRelationshipNavigationProperty("DeliveryMasterModel", "OrderCallDelivery", "Order")]
        public Order Order
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Order>("DeliveryMasterModel.OrderCallDelivery", "Order").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Order>("DeliveryMasterModel.OrderCallDelivery", "Order").Value = value;
            }
        }
        [DataMember, System.ComponentModel.Browsable(false)]
        public EntityReference<Order> OrderReference
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Order>("DeliveryMasterModel.OrderCallDelivery", "Order"); }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Order>("DeliveryMasterModel.OrderCallDelivery", "Order", value);
                }
            }
        }

        [XmlIgnore(), SoapIgnore(), DataMember()]
        [EdmRelationshipNavigationProperty("DeliveryMasterModel", "WayBillCallDelivery", "WayBill")]
        public WayBill WayBill
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WayBill>("DeliveryMasterModel.WayBillCallDelivery", "WayBill").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WayBill>("DeliveryMasterModel.WayBillCallDelivery", "WayBill").Value = value;
            }
        }
        [DataMember, System.ComponentModel.Browsable(false)]
        public EntityReference<WayBill> WayBillReference
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WayBill>("DeliveryMasterModel.WayBillCallDelivery", "WayBill"); }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WayBill>("DeliveryMasterModel.WayBillCallDelivery", "WayBill", value);
                }
            }
        }

        #endregion
    }
}
