/*
 * Wraps the standard local file settings provider so that the per-user user.config file is
 * mirrored to a fixed folder on the C drive. Before each read, the copy in the fixed folder is
 * copied into the config location. After each write, the config location's file is copied back
 * out. The config location is either a version subfolder of the ClickOnce data directory or the
 * folder of the per-user config path reported by the configuration manager.
 */
using System.Configuration;
using System.Collections.Specialized;
using System.Deployment.Application;
using System.IO;
using System.Text;

namespace DeliveryMaster.Properties
{
    class MyLocalFileSettingsProvider : LocalFileSettingsProvider
    {
        public MyLocalFileSettingsProvider() { }

        public override void Initialize(string name, NameValueCollection values)
        {
            base.Initialize(name, values);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context,
                                                        SettingsPropertyCollection properties)
        {
            // The ClickOnce folder is filled only when it has no user.config yet. The else branch
            // runs both when the application is not network deployed and when that file already
            // exists; in both cases the fixed copy overwrites the file next to the configuration
            // manager's per-user path.
            if (ApplicationDeployment.IsNetworkDeployed &&
                !File.Exists(ApplicationDeployment.CurrentDeployment.DataDirectory + @"\1.0.0.0\user.config"))
            {
                CopySettingsFile(@"C:\BRANELOR\DM", ApplicationDeployment.CurrentDeployment.DataDirectory + @"\1.0.0.0");
            }
            else
            {
                string sourcePath = Path.GetDirectoryName(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath);
                CopySettingsFile(@"C:\BRANELOR\DM", sourcePath);
            }

            // The base provider reads after the copy, so it sees the mirrored file.
            return base.GetPropertyValues(context, properties);
        }

        public override void SetPropertyValues(SettingsContext context,
                                                       SettingsPropertyValueCollection values)
        {
            // The base write comes first so that the file copied out already holds the new values.
            base.SetPropertyValues(context, values);

            if (ApplicationDeployment.IsNetworkDeployed)
            {
                CopySettingsFile(ApplicationDeployment.CurrentDeployment.DataDirectory + @"\1.0.0.0", @"C:\BRANELOR\DM");
            }
            else
            {
                CopySettingsFile(Path.GetDirectoryName(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath), @"C:\BRANELOR\DM");
            }
        }

        public static void CopySettingsFile(string source, string dest)
        {
            try
            {
                string configFileName = "\\user.config";
                TextReader reader = new StreamReader(source + configFileName, Encoding.UTF8);
                string newFile = "";

                if (reader != null)
                {
                    newFile = reader.ReadToEnd();
                    reader.Close();
                }

                Directory.CreateDirectory(dest);
                TextWriter writer = new StreamWriter(dest + configFileName);

                if (writer != null)
                {
                    writer.Write(newFile);
                    writer.Close();
                }
            }
            catch
            {

            }
        }
    }
}
