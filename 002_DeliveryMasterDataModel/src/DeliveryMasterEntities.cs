using System.Data.EntityClient;
using System.Data.Objects;

namespace DeliveryMaster.DataModel {
    #region Contexts
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public partial class DeliveryMasterEntities : ObjectContext {
        #region Constructors
    
        /// <summary>
        /// Initializes a new DeliveryMasterEntities object using the connection string found in the 'DeliveryMasterEntities' section of the application configuration file.
        /// </summary>
        public DeliveryMasterEntities() : 
                base("name=DeliveryMasterEntities", "DeliveryMasterEntities") {
            this.OnContextCreated();
        }
    
        /// <summary>
        /// Initialize a new DeliveryMasterEntities object.
        /// </summary>
        public DeliveryMasterEntities(string connectionString) : 
                base(connectionString, "DeliveryMasterEntities") {
            this.OnContextCreated();
        }
    
        /// <summary>
        /// Initialize a new DeliveryMasterEntities object.
        /// </summary>
        public DeliveryMasterEntities(EntityConnection connection) : 
                base(connection, "DeliveryMasterEntities") {
            this.OnContextCreated();
        }

        #endregion
    }
    
    #endregion
}
