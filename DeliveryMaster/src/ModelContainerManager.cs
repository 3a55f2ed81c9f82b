/*
 * Builds Entity Framework model containers and plain SQL connection strings from the shared
 * ModelContainerHelper.Connection, adding the stored password when integrated security is off.
 * When that connection is null, GetContainer uses the container's default constructor and
 * GetConnectionString returns a local SQLEXPRESS string. SetGlobalSetting writes a single
 * name/value row through a container the caller passes in.
 */
using System;
using System.Linq;
using DeliveryMaster.DataModel;
using DeliveryMaster.Properties;

namespace DeliveryMaster
{
    public class ModelContainerManager
    {
        /// <summary>
        /// Trims trailing quotes, appends ";Password=" plus the setting, and restores one closing
        /// quote only when needQuot is true. The "Password" test is case-sensitive, so a string
        /// that already holds "password" in lower case still gets a second one.
        /// </summary>
        private static string AddPassword(string connectcionString, bool needQuot)
        {
            if (Settings.Default.IntegratedSecurity == false && connectcionString.IndexOf("Password") < 0)
                connectcionString = connectcionString.TrimEnd('"') + ";Password=" + Settings.Default.Password + ((needQuot)? "\"" : "");
            return connectcionString;
        }
        public static DeliveryMasterModelContainer GetContainer()
        {
            if (ModelContainerHelper.Connection != null)
                return new DeliveryMasterModelContainer(AddPassword(ModelContainerHelper.Connection.ConnectionString, true));
            else
                return new DeliveryMasterModelContainer();
        }
        /// <summary>Writes a GlobalSettings row by name, creating it if missing.</summary>
        public static void SetGlobalSetting(DeliveryMasterModelContainer modelContainer, string name, string value)
        {
            GlobalSetting setting = modelContainer.GlobalSettings.Where(s => s.Name == name).FirstOrDefault();
            if (setting == null)
            {
                setting = new GlobalSetting();
                setting.Name = name;
                modelContainer.GlobalSettings.AddObject(setting);
            }
            // Modified is stamped for both new and existing rows.
            setting.Modified = DateTime.Now;
            setting.Value = value;
            // SaveChanges commits every pending change on the passed container, not only this
            // setting.
            modelContainer.SaveChanges();
        }
        public static string GetConnectionString()
        {
            try
            {
                // Keeps the text between the first and last double quote, which is the quoted
                // provider string inside an entity connection string, and then strips the quotes.
                // For example, provider connection string="Data Source=s;User ID=u" becomes Data
                // Source=s;User ID=u;Password=... with no quote added back.
                return (ModelContainerHelper.Connection == null) ? "Data Source=.\\SQLEXPRESS;Initial Catalog=DeliveryMaster;Integrated Security=True" : 
                    AddPassword(ModelContainerHelper.Connection.ConnectionString.Substring(
                        ModelContainerHelper.Connection.ConnectionString.IndexOf("\"", 0),
                        ModelContainerHelper.Connection.ConnectionString.LastIndexOf("\"") - ModelContainerHelper.Connection.ConnectionString.IndexOf("\"", 0)).Replace("\"", "")
                        , false
                    );
            }
            catch
            {
                // Any failure lands here. For instance, a string with no quotes gives
                // Substring(-1, 0), which throws.
                return "Data Source=.\\SQLEXPRESS;Initial Catalog=DeliveryMaster;Integrated Security=True";
            }
        }
    }
}
