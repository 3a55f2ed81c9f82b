/*
 * Keeps one entity model container for the whole process, built lazily by the Instance property.
 * The container uses the connection assigned to Connection beforehand, or its own default
 * connection if none was set. Its connection is watched, and a broken state triggers a close and
 * a reopen.
 * SafeSaveChanges serializes saves through a flag, waiting about three seconds at most for a
 * running save before saving anyway, and clears Locked afterwards. ILogEntryListener and LogEntry
 * describe how change information is handed to an application listener.
 */
using System.Linq;
using System.Data.EntityClient;

namespace DeliveryMaster.DataModel
{
    /// <summary>
    /// Wrapper class. There should be only one instance of the model container
    /// for each Connection. For each application, there should be just one instance
    /// to handle all requests to the reposirory, everything else is an error.
    /// 
    /// If the application does not set a connection, a new default connection will
    /// be created.
    /// </summary>
    public sealed class ModelContainerHelper
    {

        private static int lockRequestCount = 0;
        /// <summary>
        /// Backing field for Locked; SafeSaveChanges resets it to false after every save attempt,
        /// whether or not the save succeeded.
        /// </summary>
        private static bool locked = false;
        /// <summary>
        /// Read only by InitConnection, which runs once when the singleton is first built; it must
        /// be assigned before the first Instance access to take effect.
        /// </summary>
        private static EntityConnection connection;

        /// <summary>
        /// Optional application LogEntryListener. This listener will receive any log information produced by 
        /// the repository.
        /// </summary>
        public static ILogEntryListener LogEntryListener { get; set; }

        /// <summary>
        /// Set to true, if no further changes to the repository should be allowed. 
        /// </summary>
        public static bool Locked { get { return locked; } set { locked = value; } }

        /// <summary>
        /// Should be set to the applications connection. Application is responsible for closing this connection.
        /// </summary>
        public static EntityConnection Connection 
        { 
            get { return connection; }
            set { 
                // Assigning after the singleton exists does not rebuild the container, which keeps
                // its original connection.
                connection = value;
            }
        }
        /// <summary>
        /// Can be used to access the container directly.
        /// </summary>
        public DeliveryMasterModelContainer ModelContainer { get { return modelContainer; } }

        /// <summary>
        /// Singleton accessors
        /// </summary>
        public static ModelContainerHelper Instance
        {

            get
            {
                // The container is created on first access, so Connection must already hold the
                // intended connection at that point; threads that come at once get the same one.
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new ModelContainerHelper();
                    }
                }
                return instance;
            }

        }

        /// <summary>
        /// Create a connection, if the connection is not set by an application.
        /// </summary>
        private void InitConnection()
        {
            if (connection != null)
            {
                // The application's connection is handed to the container, which then shares that
                // connection with the application.
                this.modelContainer = new DeliveryMasterModelContainer(connection);
            }
            else
            {
                // Without an assigned connection, the container's parameterless constructor
                // supplies its default connection.
                this.modelContainer = new DeliveryMasterModelContainer();
            }

            // Subscribes to the container's own connection, which is either the assigned one or
            // the default one.
            this.modelContainer.Connection.StateChange += Connection_StateChange;
        }

        private void Connection_StateChange(object sender, System.Data.StateChangeEventArgs e)
        {
            // Only the Broken state triggers a reopen; a plain Closed state is left alone.
            if (e.CurrentState == System.Data.ConnectionState.Broken)
			{
				this.modelContainer.Connection.Close();
				this.modelContainer.Connection.Open();
			}
        }

        /// <summary>
        /// Create a new instance. Only called once from the singleton accessor.
        /// Default constructor cannot be used from the application.
        /// </summary>
        private ModelContainerHelper() 
        {
             this.InitConnection();
        }
        /// <summary>
        /// The model container instance for this connection.
        /// </summary>
        private DeliveryMasterModelContainer modelContainer;
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static ModelContainerHelper instance;
        private static readonly object instanceLock = new object();
        /// <summary>
        /// Prevent multiple calls to SaveChanges().
        /// </summary>
        private bool savingChanges = false;

        /// <summary>
        /// Joins each value's text with a trailing separator, for example {1, "a"} gives "1;a;" and
        /// an empty array gives "". A null element makes v.ToString() throw.
        /// </summary>
        private static string StateToString(object[] vals)
        {
            string ret = "";

            vals.ToList().ForEach(v => {
                ret = ret + v.ToString() + ";";
            });

            return ret;
        }

        /// <summary>
        /// Wrapper method for Save changes. This method should aviod concurrent changes in multi-threaded applications.
        /// It's possible to add more operations to this method. After saving, the container is unlocked.
        /// </summary>
        public void SafeSaveChanges()
        {
            // Prevent saving at the same time on multiple threads
            // Waits at most about 3000ms for a running save, then saves anyway
            int count = 0;
            // Each pass sleeps 1000ms, so count reaches 3 after about three seconds. The loop then
            // exits and the save proceeds even if another save still has the flag set.
            while (savingChanges && count < 3)
            {
                count++;
                System.Threading.Thread.Sleep(1000);
            }

            savingChanges = true;
            try
            {
                // DetectChangesBeforeSave makes the context scan tracked entities for changes
                // before writing them.
                modelContainer.SaveChanges(System.Data.Objects.SaveOptions.DetectChangesBeforeSave);
                // After a successful save, this marks the tracked entities as unchanged, so the
                // same changes are not written again.
                modelContainer.AcceptAllChanges();
            }
            catch 
            {
                // Rethrowing keeps the original exception, and the finally block still runs first.
                throw;
            }
            finally
            {
                // Runs on success and on failure, so a failed save never leaves later callers
                // waiting on the flag.
                savingChanges = false;
                Locked = false;
            }
        }
    }

    /// <summary>
    /// Interface for listening to changes occuring to the model container
    /// </summary>
    public interface ILogEntryListener
    {
        /// <summary>
        /// Must be called from the model container if a data change has occured.
        /// </summary>
        /// <param name="logEntry">containing information about the change</param>
        void LogEntry(LogEntry logEntry);
    }

    /// <summary>
    /// Contents of a log entry created by an ILogEntryListener. Should contain the necessary
    /// information about the change.
    /// </summary>
    public class LogEntry
    {
        public string Entity { get; set; }
        public string ID { get; set; }
        /// <summary>
        /// The member variable that was changed if any.
        /// </summary>
        public string Variable { get; set; }
        /// <summary>
        /// And the new value of that variable
        /// </summary>
        public string ChangedTo { get; set; }
        /// <summary>
        /// This can be used for logging or just a reference.
        /// </summary>
        public object EntityObject { get; set; }
        /// <summary>
        /// may be null.
        /// </summary>
        public object EntityOld { get; set; }
    }
}
