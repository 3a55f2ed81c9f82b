using System;
using System.Collections.ObjectModel;
using System.Data.EntityClient;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using DeliveryMaster.DataModel;
using DeliveryMaster.Properties;

namespace DeliveryMaster
{
    /// <summary>
    /// The program: checks the settings, connects the shared model container to the main database
    /// and shows the main window. Keeps the log the main window lists.
    /// </summary>
    public partial class App : Application
    {
        private const string ModelMetadata = "metadata=res://*/DeliveryMasterModel.csdl|res://*/DeliveryMasterModel.ssdl|res://*/DeliveryMasterModel.msl;provider=System.Data.SqlClient;provider connection string=";

        private EntityConnection connection;

        public App()
        {
            LogEntries = new ObservableCollection<CustomLogEntry>();
        }

        public ObservableCollection<CustomLogEntry> LogEntries { get; private set; }

        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>The SQL Server connection string of the main database, from the settings.</summary>
        public static string MainConnectionString()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
            {
                DataSource = Settings.Default.ServerName,
                InitialCatalog = Settings.Default.DatabaseName,
                IntegratedSecurity = Settings.Default.IntegratedSecurity,
                // Lazy loads and refreshes run while a query is still being read.
                MultipleActiveResultSets = true,
                // Order download and the calls' sync check open their own contexts from this string.
                PersistSecurityInfo = true
            };
            if (!Settings.Default.IntegratedSecurity)
            {
                builder.UserID = Settings.Default.UserName;
                builder.Password = Settings.Default.Password;
            }
            return builder.ConnectionString;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            Settings.Default.CheckPersistentParameters();
            // Must be set before the shared model container is first used.
            connection = new EntityConnection(ModelMetadata + "\"" + MainConnectionString() + "\"");
            ModelContainerHelper.Connection = connection;
            new MainWindow().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            TryUpdateLoadingState(false);
            if (connection != null)
            {
                connection.Dispose();
            }
            base.OnExit(e);
        }

        /// <summary>
        /// Tells the other stations (GlobalSettings row OrderDownloaderWorks) whether this one
        /// downloads orders; only a downloading station writes it.
        /// </summary>
        public void TryUpdateLoadingState(bool working)
        {
            if (!Settings.Default.EnableOrderDownloading)
            {
                return;
            }
            try
            {
                using (DeliveryMasterModelContainer ctx = ModelContainerManager.GetContainer())
                {
                    ModelContainerManager.SetGlobalSetting(ctx, "OrderDownloaderWorks", working.ToString());
                }
            }
            catch
            {
            }
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LogEntries.Add(new CustomLogEntry { EntryType = LogEntryType.Error, Exception = e.Exception });
            MessageBox.Show(e.Exception.Message, "DeliveryMaster", MessageBoxButton.OK, MessageBoxImage.Error);
            e.Handled = true;
        }
    }
}
