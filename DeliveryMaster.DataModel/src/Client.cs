/*
 * Entity Framework entity for one client in the DeliveryMasterModel, built on EntityObject so an
 * ObjectContext can track and persist it. Each mapped scalar property stores into a private field
 * between ReportPropertyChanging and ReportPropertyChanged, which is how the change tracker learns
 * of edits. Navigation properties hold no fields; they ask the RelationshipManager for the
 * association and role named in their attributes. ExtendedProjects merges the Recipients and
 * Projects collections into one cached observable list, Address joins City and Street for display,
 * and CreateClient fills the scalar fields in one call.
 */
namespace DeliveryMaster.DataModel
{
    using System;
    using System.ComponentModel;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using System.Collections.ObjectModel;
    using System.Linq;

    
    [EdmEntityTypeAttribute(NamespaceName="DeliveryMasterModel", Name="Client")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Client : EntityObject
    {
        /// <summary>
        /// Backing list for ExtendedProjects, created on first read and kept for the life of the
        /// instance. Entries are only ever appended, so an entity taken out of Recipients or
        /// Projects stays in this list.
        /// </summary>
        private ObservableCollection<EntityObject> result;
        /// <summary>
        /// A new Client starts with type ID 1. CreateClient does not set it, so clients built there
        /// keep this value until ClientTypeID is assigned.
        /// </summary>
        private int _ClientTypeID = 1;
        private int _ID;
        private string _ClientName;
        private string _ContactPerson;
        private string _Mobile;
        private string _Telephone;
        private string _City;
        private string _Street;
        private string _IndexCode;
        private string _Fax;
        private string _Email;
        private bool _Locked;
        /// <summary>
        /// New clients start visible, and CreateClient leaves this default in place.
        /// </summary>
        private bool _IsVisible = true;
        private string _Comments;
        private Nullable<System.DateTime> _ModifDate;
        private int _ClientNum;
        private bool _NeedSigning;
     
        /// <summary>
        /// Every read returns the same collection instance, so a view bound to it gets change
        /// notifications for items that later reads append, rather than being handed a new list.
        /// Example: a first read with recipients r1 and r2 and project p1 yields [r1, r2, p1];
        /// after p2 joins Projects, the next read appends it, giving [r1, r2, p1, p2].
        /// </summary>
        public ObservableCollection<EntityObject> ExtendedProjects
        {
            get
            {
                if (result == null)
                {
                    result = new ObservableCollection<EntityObject>();
                }

                // Any exception while reading or enumerating the related collections is swallowed,
                // and the list is returned with whatever was added before the failure.
                try
                {
                    if (Recipients.Count > 0)
                    {
                        // ToList takes a snapshot so that List.ForEach can be used. The Contains
                        // check stops repeated reads from appending an entity that is already in
                        // the list.
                        Recipients.ToList().ForEach(r =>
                        {
                            if (!result.Contains(r))
                            {
                                result.Add(r);
                            }
                        });
                    }
                    // Projects are appended after recipients, so among the items added by one
                    // read, recipients come first.
                    if (Projects.Count > 0)
                    {

                        Projects.ToList().ForEach(p =>
                        {
                            if (!result.Contains(p))
                            {
                                result.Add(p);
                            }
                        });
                    }
                }
                catch (Exception)
                {

                }

                return result;
            }


        }

        /// <summary>
        /// Not mapped to a store column, since it has no EDM attribute, so it is computed from City
        /// and Street on every read. City "X" and Street "Y" give "X Y"; a null part concatenates
        /// as empty, leaving a lone space. The setter discards the value, so two-way bindings can
        /// write to it without effect.
        /// </summary>
        public string Address
        {
            get
            {
                return this.City + " " + this.Street;
            }
            set
            {
            }
        }
        
        
        /// <summary>
        /// Builds a new Client through the property setters, so each value passes the same null
        /// checks as a normal assignment. Values that are not passed keep their field defaults:
        /// ClientTypeID 1, IsVisible true, NeedSigning false, ClientNum 0, and ModifDate and
        /// Comments null.
        /// </summary>
        public static Client CreateClient(int id, string clientName, string contactPerson, string mobile, string telephone, string city, string street, string indexCode, string fax, string email, bool locked)
        {
            Client client = new Client();
            client.ID = id;
            client.ClientName = clientName;
            client.ContactPerson = contactPerson;
            client.Mobile = mobile;
            client.Telephone = telephone;
            client.City = city;
            client.Street = street;
            client.IndexCode = indexCode;
            client.Fax = fax;
            client.Email = email;
			client.Locked = locked;
			return client;
        }
        
        /// <summary>
        /// Entity key of the client. Unlike the other scalar setters, this one reports a change
        /// only when the value actually differs, so assigning the current key again raises no
        /// notifications.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int ID
        {
            get
            {
                return _ID;
            }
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
        
        /// <summary>
        /// Non-nullable strings such as this one pass false to SetValidValue, which throws when
        /// given null. The Changing report comes before the store and the Changed report after it,
        /// so the tracker can record the original value first. This setter reports a change even
        /// when the new value equals the old one.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string ClientName
        {
            get
            {
                return _ClientName;
            }
            set
            {
                ReportPropertyChanging("ClientName");
                _ClientName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("ClientName");
            }
        }
        
        /// <summary>
        /// Stored separately from the ClientType navigation property. This setter writes only the
        /// number and does not touch ClientTypeReference.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int ClientTypeID
        {
            get
            {
                return _ClientTypeID;
            }
            set
            {
                ReportPropertyChanging("ClientTypeID");
                _ClientTypeID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ClientTypeID");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string ContactPerson
        {
            get
            {
                return _ContactPerson;
            }
            set
            {
                ReportPropertyChanging("ContactPerson");
                _ContactPerson = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("ContactPerson");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Mobile
        {
            get
            {
                return _Mobile;
            }
            set
            {
                ReportPropertyChanging("Mobile");
                _Mobile = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Mobile");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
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
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string City
        {
            get
            {
                return _City;
            }
            set
            {
                ReportPropertyChanging("City");
                _City = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("City");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Street
        {
            get
            {
                return _Street;
            }
            set
            {
                ReportPropertyChanging("Street");
                _Street = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Street");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string IndexCode
        {
            get
            {
                return _IndexCode;
            }
            set
            {
                ReportPropertyChanging("IndexCode");
                _IndexCode = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("IndexCode");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Fax
        {
            get
            {
                return _Fax;
            }
            set
            {
                ReportPropertyChanging("Fax");
                _Fax = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Fax");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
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
        
        /// <summary>
        /// Value-type properties such as this flag use the SetValidValue overload that takes no
        /// nullability argument, which returns the value unchanged.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Locked
        {
            get
            {
                return _Locked;
            }
            set
            {
                ReportPropertyChanging("Locked");
                _Locked = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Locked");
            }
        }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public bool IsVisible
        {
            get
            {
                return _IsVisible;
            }
            set
            {
                ReportPropertyChanging("IsVisible");
                _IsVisible = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsVisible"); 
            }
        }


        /// <summary>
        /// The only string here mapped as nullable. Its setter passes true to SetValidValue, so
        /// null is stored rather than rejected.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Comments
        {
            get
            {
                return _Comments;
            }
            set
            {
                ReportPropertyChanging("Comments");
                _Comments = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Comments");
            }
        }
        
        /// <summary>
        /// Null is accepted, and clients made by CreateClient start with null here.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<System.DateTime> ModifDate
        {
            get
            {
                return _ModifDate;
            }
            set
            {
                ReportPropertyChanging("ModifDate");
                _ModifDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ModifDate");
            }
        }
        
        /// <summary>
        /// Separate from the ID key and starts at 0. Nothing in this class assigns it or checks it.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int ClientNum
        {
            get
            {
                return _ClientNum;
            }
            set
            {
                ReportPropertyChanging("ClientNum");
                _ClientNum = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ClientNum");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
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

        /// <summary>
        /// Navigation collections like this one own no field. The getter asks the
        /// RelationshipManager for the collection of the given association and role on each read.
        /// The setter attaches a supplied collection only when it is non-null, so assigning null
        /// leaves the current one in place. XmlIgnore and SoapIgnore keep it out of XML and SOAP
        /// output, while DataMember keeps it in data contract serialization.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "CallsDeliveryClient", "CallsDelivery")]
        public EntityCollection<CallDelivery> CallsDeliveries
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<CallDelivery>("DeliveryMasterModel.CallsDeliveryClient", "CallsDelivery");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<CallDelivery>("DeliveryMasterModel.CallsDeliveryClient", "CallsDelivery", value);
                }
            }
        }
        
        /// <summary>
        /// Single-valued navigation. Reading returns the Value of the ClientTypeClient reference,
        /// which is null when no related ClientType is loaded or attached; writing sets that Value.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientTypeClient", "ClientType")]
        public ClientType ClientType
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ClientType>("DeliveryMasterModel.ClientTypeClient", "ClientType").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ClientType>("DeliveryMasterModel.ClientTypeClient", "ClientType").Value = value;
            }
        }
        
        /// <summary>
        /// Exposes the EntityReference itself, for loading the related ClientType or working with
        /// its key. Browsable(false) hides it from property grids.
        /// </summary>
        [DataMemberAttribute()]
        [Browsable(false)]
        public EntityReference<ClientType> ClientTypeReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ClientType>("DeliveryMasterModel.ClientTypeClient", "ClientType");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ClientType>("DeliveryMasterModel.ClientTypeClient", "ClientType", value);
                }
            }
        }
        
        /// <summary>
        /// Collection end of the ClientRecipient association. ExtendedProjects reads from this
        /// collection, not from the single Recipient property below.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientRecipient", "Recipient")]
        public EntityCollection<Recipient> Recipients
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Recipient>("DeliveryMasterModel.ClientRecipient", "Recipient");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Recipient>("DeliveryMasterModel.ClientRecipient", "Recipient", value);
                }
            }
        }
        
        [XmlIgnore]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientProject", "Project")]
        public EntityCollection<Project> Projects
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Project>("DeliveryMasterModel.ClientProject", "Project");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Project>("DeliveryMasterModel.ClientProject", "Project", value);
                }
            }
        }
        
        /// <summary>
        /// Uses a different association, ClientRecipient1, from the Recipients collection. Setting
        /// this reference therefore does not add the recipient to Recipients or to
        /// ExtendedProjects.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientRecipient1", "Recipient")]
        public Recipient Recipient
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Recipient>("DeliveryMasterModel.ClientRecipient1", "Recipient").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Recipient>("DeliveryMasterModel.ClientRecipient1", "Recipient").Value = value;
            }
        }
        
        [DataMemberAttribute()]
        [Browsable(false)]
        public EntityReference<Recipient> RecipientReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Recipient>("DeliveryMasterModel.ClientRecipient1", "Recipient");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Recipient>("DeliveryMasterModel.ClientRecipient1", "Recipient", value);
                }
            }
        }
        
        /// <summary>
        /// Order is reached through two associations: ClientOrder for CustomerOrders and
        /// ClientOrder1 for ArchitectOrders. Each is a separate collection of the same entity type.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientOrder", "Order")]
        public EntityCollection<Order> CustomerOrders
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Order>("DeliveryMasterModel.ClientOrder", "Order");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Order>("DeliveryMasterModel.ClientOrder", "Order", value);
                }
            }
        }
        
        /// <summary>
        /// An order added here is linked through ClientOrder1 only and does not appear in
        /// CustomerOrders.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientOrder1", "Order")]
        public EntityCollection<Order> ArchitectOrders
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Order>("DeliveryMasterModel.ClientOrder1", "Order");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Order>("DeliveryMasterModel.ClientOrder1", "Order", value);
                }
            }
        }
    }
}
