/*
 * Represents a recipient row as an Entity Framework EntityObject, with a key and two boolean
 * flags. It is linked to Projects through RecipientProject, the reverse of Project.Recipients, and
 * to Clients in two independent ways: a collection through ClientRecipient and a single reference
 * through ClientRecipient1. CreateRecipient sets only the key, so both flags start false. Scalar
 * setters raise change notifications around the store, and the key setter skips them when the
 * value is unchanged.
 */
using System.Data.Objects.DataClasses;

namespace DeliveryMaster.DataModel
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="DeliveryMasterModel", Name="Recipient")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class Recipient : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Recipient object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        public static Recipient CreateRecipient(int id)
        {
            // Confirmation and Valid are not parameters, so a new recipient has both false until
            // they are assigned.
            Recipient recipient = new Recipient();
            recipient.ID = id;
            return recipient;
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
                // Reassigning the same key is ignored, so it raises no notifications and the
                // tracker never records a key modification for it.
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
        public bool Confirmation
        {
            get
            {
                return _Confirmation;
            }
            set
            {
                // This Confirmation is the recipient's own column and separate from
                // Project.Confirmation, so setting one has no effect on the other.
                ReportPropertyChanging("Confirmation");
                _Confirmation = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Confirmation");
            }
        }
        private bool _Confirmation;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool Valid
        {
            get
            {
                return _Valid;
            }
            set
            {
                ReportPropertyChanging("Valid");
                _Valid = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Valid");
            }
        }
        private bool _Valid;

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "RecipientProject", "Project")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Project> Projects
        {
            get
            {
                // This is the many-to-many end of RecipientProject. Adding a Project here within a
                // context also adds this recipient to that project's Recipients collection.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Project>("DeliveryMasterModel.RecipientProject", "Project");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Project>("DeliveryMasterModel.RecipientProject", "Project", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientRecipient", "Client")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Client> Clients
        {
            get
            {
                // Clients follows ClientRecipient, while Client below follows ClientRecipient1.
                // Adding a Client to this collection does not set Client, and setting Client does
                // not add to this collection.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Client>("DeliveryMasterModel.ClientRecipient", "Client");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Client>("DeliveryMasterModel.ClientRecipient", "Client", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientRecipient1", "Client")]
        public Client Client
        {
            get
            {
                // The single Client is resolved on each read through ClientRecipient1, and the
                // result is null when none is attached.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientRecipient1", "Client").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientRecipient1", "Client").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<Client> ClientReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientRecipient1", "Client");
            }
            set
            {
                // A null assignment is skipped, so only a non-null EntityReference is bound to
                // this recipient through InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Client>("DeliveryMasterModel.ClientRecipient1", "Client", value);
                }
            }
        }

        #endregion

    }
}
