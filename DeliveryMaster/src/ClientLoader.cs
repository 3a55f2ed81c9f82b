/*
 * Runs the client synchronisation on a background thread. While Loading is set, LoadClients
 * returns at once, and Load clears the flag in its finally block whatever happens. Load reads the
 * changed TblClients rows in Modified order and writes each into Clients in one model container,
 * matched by ClientNum. It saves once at the end, then reports the number of rows or the failure
 * to the application log through the UI dispatcher.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using DeliveryMaster.DataModel;
using DeliveryMaster.Properties;
using MySql.Data.MySqlClient;

namespace DeliveryMaster
{
    /// <summary>
    /// Synchronises the clients from the client management system: the rows of the order site's
    /// TblClients table changed since the newest local change are written into Clients, matched by
    /// client number. Runs in the background and reports to the log.
    /// </summary>
    static class ClientLoader
    {
        public static bool Loading { get; private set; }

        public static void LoadClients()
        {
            if (Loading)
            {
                return;
            }
            Loading = true;
            new Thread(Load) { IsBackground = true }.Start();
        }

        private static void Load()
        {
            try
            {
                // Without a tested OM connection nothing is read; Loading is still cleared by the
                // finally block.
                if (!Settings.Default.IsOMConnectionTestSucceed)
                {
                    Log(LogEntryType.Warning, "Client synchronization needs a tested OM connection", null);
                    return;
                }
                int count = 0;
                using (DeliveryMasterModelContainer ctx = ModelContainerManager.GetContainer())
                using (MySqlConnection connection = new MySqlConnection(Settings.Default.OMConnectionStringProper))
                {
                    // The newest local ModifDate is the starting point; when no client has one,
                    // Max gives null and every row with a Modified time after DateTime.MinValue is
                    // read.
                    DateTime since = ctx.Clients.Select(c => c.ModifDate).Max() ?? DateTime.MinValue;
                    MySqlCommand command = new MySqlCommand(
                        "SELECT ClientNum, ClientName, ContactPerson, Mobile, Telephone, Fax, Email, City, Street, IndexCode, Comments, Locked, Visible, Modified " +
                        "FROM TblClients WHERE Modified > @since ORDER BY Modified", connection);
                    command.Parameters.AddWithValue("@since", since);
                    DataTable rows = new DataTable();
                    new MySqlDataAdapter(command).Fill(rows);
                    foreach (DataRow r in rows.Rows)
                    {
                        int clientNum = Convert.ToInt32(r["ClientNum"]);
                        // An unknown client number adds a new client of type 1; a known one is
                        // overwritten field by field, and its ClientTypeID is left as it is.
                        Client client = ctx.Clients.Where(c => c.ClientNum == clientNum).FirstOrDefault();
                        if (client == null)
                        {
                            client = new Client() { ClientNum = clientNum, ClientTypeID = 1 };
                            ctx.Clients.AddObject(client);
                        }
                        client.ClientName = Text(r, "ClientName");
                        client.ContactPerson = Text(r, "ContactPerson");
                        client.Mobile = Text(r, "Mobile");
                        client.Telephone = Text(r, "Telephone");
                        client.Fax = Text(r, "Fax");
                        client.Email = Text(r, "Email");
                        client.City = Text(r, "City");
                        client.Street = Text(r, "Street");
                        client.IndexCode = Text(r, "IndexCode");
                        client.Comments = Text(r, "Comments");
                        client.Locked = Convert.ToBoolean(r["Locked"]);
                        client.IsVisible = Convert.ToBoolean(r["Visible"]);
                        // Storing the site's Modified time makes the next run begin after this
                        // row.
                        client.ModifDate = Convert.ToDateTime(r["Modified"]);
                        count++;
                    }
                    // One SaveChanges covers all rows; if it throws, the error is logged and the
                    // success message is skipped.
                    ctx.SaveChanges();
                }
                Log(LogEntryType.Information, "Client synchronization: " + count + " clients updated", null);
            }
            catch (Exception ex)
            {
                Log(LogEntryType.Error, "Client synchronization failed", ex);
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>The order site keeps windows-1255 text in latin1 columns.</summary>
        private static string Text(DataRow r, string column)
        {
            // A DBNull column becomes an empty string, so these text properties never receive null
            // from the site.
            return r[column] == DBNull.Value ? "" : EncodingPatcher.ConvertEncoding(r[column]);
        }

        private static void Log(LogEntryType type, string message, Exception ex)
        {
            // The log collection belongs to the UI thread, so entries are queued through the
            // dispatcher instead of being added from the worker; BeginInvoke does not wait.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                ((App)App.Current).LogEntries.Add(new CustomLogEntry() { EntryType = type, MessageBrief = message, Exception = ex })));
        }
    }
}
