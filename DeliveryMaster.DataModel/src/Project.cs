/*
 * Represents a project row as an Entity Framework EntityObject, holding a key, an integer
 * ClientID, a name and two flags. It navigates to one Client through the ClientProject association
 * and to many Recipients through RecipientProject. Because Recipient.Projects is the other end of
 * RecipientProject, both sides are collections and the link is many-to-many. CreateProject sets
 * only the key. Setters report each change to the change tracker, and the key setter does so only
 * when the value actually differs.
 */
using System.Data.Objects.DataClasses;

namespace DeliveryMaster.DataModel
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="DeliveryMasterModel", Name="Project")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class Project : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Project object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        public static Project CreateProject(int id)
        {
            // Only the key is set here. ClientID starts at 0, both flags start false, and
            // ProjectName starts as the field initializer's empty string.
            Project project = new Project();
            project.ID = id;
            return project;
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
                // Assigning the current key is a no-op, so it never reaches the tracker as a key
                // modification. A different value is reported normally.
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
        public int ClientID
        {
            get
            {
                return _ClientID;
            }
            set
            {
                ReportPropertyChanging("ClientID");
                // ClientID is non-nullable, so every project stores some integer here, and it is
                // set independently of the Client navigation property below.
                _ClientID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ClientID");
            }
        }
        private int _ClientID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ProjectName
        {
            get
            {
                return _ProjectName;
            }
            set
            {
                ReportPropertyChanging("ProjectName");
                // Null is rejected by SetValidValue with false, so ProjectName always holds a
                // string once it has been set through here.
                _ProjectName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("ProjectName");
            }
        }
        /// <summary>
        /// Unlike the other string fields in this document, this one starts non-null. A project
        /// made by CreateProject therefore already holds a valid ProjectName without an explicit
        /// assignment.
        /// </summary>
        private string _ProjectName = "";
    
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
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "RecipientProject", "Recipient")]
        public global::System.Data.Objects.DataClasses.EntityCollection<Recipient> Recipients
        {
            get
            {
                // The RecipientProject association has a collection at both ends. Adding a
                // Recipient here inside a context also makes this project appear in that
                // recipient's Projects collection.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Recipient>("DeliveryMasterModel.RecipientProject", "Recipient");
            }
            set
            {
                // A null collection is ignored, and a non-null one is bound to this project
                // through InitializeRelatedCollection.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Recipient>("DeliveryMasterModel.RecipientProject", "Recipient", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("DeliveryMasterModel", "ClientProject", "Client")]
        public Client Client
        {
            get
            {
                // This yields the Client at the ClientProject end, or null when none is attached.
                // Assigning Value, including null, changes that relationship.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientProject", "Client").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientProject", "Client").Value = value;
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
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Client>("DeliveryMasterModel.ClientProject", "Client");
            }
            set
            {
                // Null is ignored, so this setter cannot clear the relationship, while a non-null
                // reference is initialized against this project.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Client>("DeliveryMasterModel.ClientProject", "Client", value);
                }
            }
        }

        #endregion

    }
}
