/*
 * Tests the application's helper code on fixed inputs, mostly data in the form the order site or
 * the settings store keeps it. Several tests write to the shared Settings.Default or to
 * ModelContainerHelper.Connection, so each assertion relies only on values its own test has just
 * set. The settings-provider test redirects XDG_DATA_HOME to a fresh temporary folder and restores
 * it in finally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data.EntityClient;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using DeliveryMaster.Controls;
using DeliveryMaster.DataModel;
using DeliveryMaster.Properties;
using DeliveryMaster.Tools;
using Xunit;

namespace DeliveryMaster.Tests
{
    public class AppTests
    {
        /// <summary>
        /// Builds a PHP serialized string of the form s:&lt;length&gt;:"value";. For example,
        /// Php("qty1") gives s:4:"qty1";. The length is the .NET character count, which matches
        /// PHP's byte count only for ASCII, and every value this test passes is ASCII.
        /// </summary>
        private static string Php(string value)
        {
            return "s:" + value.Length + ":\"" + value + "\";";
        }

        private static string Base64(Encoding encoding, string text)
        {
            return Convert.ToBase64String(encoding.GetBytes(text));
        }

        [Fact]
        public void PhpSerializerReadsTheDeliveriesOfAnOrder()
        {
            // SendTo as the order site stores it: the values in base64, the second receiver in windows-1255.
            string sendTo = "a:2:{i:0;a:3:{" + Php("cname1") + Php(Base64(Encoding.UTF8, "\u05D0\u05D1\u05D9")) + Php("qty1") + Php(Base64(Encoding.UTF8, "2"))
                + Php("t1") + Php(Base64(Encoding.UTF8, "Herzl 1")) + "}i:1;a:3:{" + Php("cname2") + Php(Base64(Encoding.GetEncoding(1255), "\u05D3\u05E0\u05D4"))
                + Php("qty2") + Php(Base64(Encoding.UTF8, "1")) + Php("t2") + Php(Base64(Encoding.UTF8, "Jaffa 5")) + "}}";

            // The asserts expect both base64 values decoded to the same Hebrew text, whether they
            // were encoded as UTF-8 or as windows-1255, while the keys stay as written.
            Hashtable deliveries = new PhpSerializer().Unserialize(sendTo, true);

            // The outer array's integer keys 0 and 1 must come back as keys that deliveries[0] and
            // deliveries[1] can find.
            Assert.Equal(2, deliveries.Count);
            Hashtable first = (Hashtable)deliveries[0];
            Assert.Equal("\u05D0\u05D1\u05D9", first["cname1"]);
            Assert.Equal("2", first["qty1"]);
            Assert.Equal("Herzl 1", first["t1"]);
            Hashtable second = (Hashtable)deliveries[1];
            Assert.Equal("\u05D3\u05E0\u05D4", second["cname2"]);
            Assert.Equal("Jaffa 5", second["t2"]);
        }

        [Fact]
        public void PhpSerializerWritesIntegerValues()
        {
            // The value is a boxed int, so it must be written as PHP's i:2; and not as the string
            // s:1:"2";.
            Hashtable quantities = new Hashtable { { "qty1", 2 } };

            Assert.Equal("a:1:{s:4:\"qty1\";i:2;}", new PhpSerializer().Serialize(quantities, false));
        }

        [Fact]
        public void PhpMD5ConverterGivesTheHexDigest()
        {
            // The expected digest is 32 lowercase hex characters.
            Assert.Equal("5f933566e6a228758725650790720349", PhpMD5Converter.MD5("password"));
        }

        [Fact]
        public void EncodingPatcherDecodesWindows1255ReadAsLatin1()
        {
            // Simulates text whose windows-1255 bytes were read as ISO-8859-1. Each byte becomes
            // one Latin-1 character, so the four Hebrew letters turn into four characters above
            // 0x7F, which ConvertEncoding must map back.
            string asRead = Encoding.GetEncoding("iso-8859-1").GetString(Encoding.GetEncoding(1255).GetBytes("\u05E9\u05DC\u05D5\u05DD 5"));

            // The second assert shows that plain ASCII comes back unchanged, since its bytes are
            // the same in both encodings.
            Assert.Equal("\u05E9\u05DC\u05D5\u05DD 5", EncodingPatcher.ConvertEncoding((object)asRead));
            Assert.Equal("Herzl street 5", EncodingPatcher.ConvertEncoding("Herzl street 5"));
        }

        [Fact]
        public void ModelContainerManagerAddsThePasswordUnlessIntegratedSecurity()
        {
            // The entity connection string wraps a provider connection string that has a user ID
            // but no password; the password comes from the settings.
            ModelContainerHelper.Connection = new EntityConnection("metadata=res://*/DeliveryMasterModel.csdl|res://*/DeliveryMasterModel.ssdl|res://*/DeliveryMasterModel.msl;"
                + "provider=System.Data.SqlClient;provider connection string=\"Data Source=.\\SQLEXPRESS;Initial Catalog=DeliveryMaster;User ID=dm\"");
            try
            {
                Settings.Default.Password = "secret";
                Settings.Default.IntegratedSecurity = false;
                // With IntegratedSecurity false, the password from the settings is appended after
                // User ID=dm.
                Assert.Equal("Data Source=.\\SQLEXPRESS;Initial Catalog=DeliveryMaster;User ID=dm;Password=secret", ModelContainerManager.GetConnectionString());

                Settings.Default.IntegratedSecurity = true;
                // With IntegratedSecurity true, the provider string is returned as stored, without
                // a password.
                Assert.Equal("Data Source=.\\SQLEXPRESS;Initial Catalog=DeliveryMaster;User ID=dm", ModelContainerManager.GetConnectionString());
            }
            finally
            {
                // Clearing the shared static connection in finally keeps a failed assert from
                // leaking it into other tests.
                ModelContainerHelper.Connection = null;
            }
            // With no connection set, the string is built another way. IntegratedSecurity is still
            // true from the step above.
            Assert.Equal("Data Source=.\\SQLEXPRESS;Initial Catalog=DeliveryMaster;Integrated Security=True", ModelContainerManager.GetConnectionString());
        }

        [Fact]
        public void CheckPersistentParametersMakesLoadedSettingsUsable()
        {
            // "100 - x" is not accepted as a range and 0 is not accepted as a count. The check
            // must replace them with the empty string and 20, and must replace a null Persistence
            // with an object.
            Settings.Default.Range = "100 - x";
            Settings.Default.DisplayClientCount = 0;
            Settings.Default.Persistence = null;
            Settings.Default.CheckPersistentParameters();
            Assert.Equal("", Settings.Default.Range);
            Assert.Equal(20, Settings.Default.DisplayClientCount);
            Assert.NotNull(Settings.Default.Persistence);

            // A well-formed range such as 100-200 must pass the check unchanged.
            Settings.Default.Range = "100-200";
            Settings.Default.CheckPersistentParameters();
            Assert.Equal("100-200", Settings.Default.Range);
        }

        [Fact]
        public void OMConnectionStringProperKeepsTheDatabaseAndPassword()
        {
            // Parsing OMConnectionStringProper back with MySqlConnectionStringBuilder shows that
            // the database and password survive the conversion and that ConvertZeroDateTime is
            // turned on.
            Settings.Default.OMConnectionString = "Server=localhost;Database=site1_new;Uid=dm;Pwd=secret";

            var proper = new MySql.Data.MySqlClient.MySqlConnectionStringBuilder(Settings.Default.OMConnectionStringProper);

            Assert.Equal("site1_new", proper.Database);
            Assert.Equal("secret", proper.Password);
            Assert.True(proper.ConvertZeroDateTime);
        }

        [Fact]
        public void LocalStorageFileSettingsProviderKeepsTheSettings()
        {
            // The old value is kept so finally can restore it, and the GUID in the folder name
            // keeps runs from sharing files.
            string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            string folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
            // The provider keeps settings.bin in the local application data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            try
            {
                var properties = new SettingsPropertyCollection();
                // The default is the string "1", which the last assert expects back as the int 1
                // when the file cannot be used.
                properties.Add(new SettingsProperty("SelectedBranch") { PropertyType = typeof(int), DefaultValue = "1" });
                properties.Add(new SettingsProperty("BranchList") { PropertyType = typeof(List<Branch>) });
                var values = new SettingsPropertyValueCollection();
                values.Add(new SettingsPropertyValue(properties["SelectedBranch"]) { PropertyValue = 7 });
                values.Add(new SettingsPropertyValue(properties["BranchList"]) { PropertyValue = new List<Branch> { new Branch { ID = 7, Name = "North" } } });
                // A setting of an earlier version, no longer declared.
                values.Add(new SettingsPropertyValue(new SettingsProperty("OldSetting") { PropertyType = typeof(string) }) { PropertyValue = "old" });
                var context = new SettingsContext();
                context["GroupName"] = "DeliveryMaster.Properties.Settings";

                // Separate instances are used for the save and the load, so the load cannot rely
                // on an instance field set by the save.
                new LocalStorageFileSettingsProvider().SetPropertyValues(context, values);
                SettingsPropertyValueCollection loaded = new LocalStorageFileSettingsProvider().GetPropertyValues(context, properties);

                Assert.Equal(7, loaded["SelectedBranch"].PropertyValue);
                Assert.Equal("North", ((List<Branch>)loaded["BranchList"].PropertyValue)[0].Name);
                // A stored value with no matching declared property is not returned, so the
                // indexer gives null.
                Assert.Null(loaded["OldSetting"]);

                // A file holding a type that no setting has is not read.
                var foreign = new Hashtable { { "SelectedBranch", new Version(7, 0) } };
                // Overwrites settings.bin under the DeliveryMaster folder of the redirected data
                // folder with a Hashtable whose value is a System.Version.
                using (FileStream file = File.Create(Path.Combine(folder, "DeliveryMaster", "settings.bin")))
                {
                    new BinaryFormatter().Serialize(file, foreign);
                }
                // Because the file is refused, SelectedBranch falls back to its default "1",
                // converted to the int 1, and not to 7.
                Assert.Equal(1, new LocalStorageFileSettingsProvider().GetPropertyValues(context, properties)["SelectedBranch"].PropertyValue);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
                // The recursive delete also removes the DeliveryMaster folder and settings.bin
                // that the provider created.
                Directory.Delete(folder, true);
            }
        }
    }
}
