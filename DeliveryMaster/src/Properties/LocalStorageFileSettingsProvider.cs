/*
 * Stores application settings as a binary-serialized Hashtable of setting names to values in a
 * settings.bin file, and falls back to the standard local file settings store when no such file
 * can be read. The constructor creates two DeliveryMaster folders: one under the machine-wide
 * common application data and one under the per-user local application data. Reads try the
 * per-user file first and then the machine-wide one. Writes go to the per-user file and then also
 * to the base provider. Deserialization goes through a binder that resolves only a fixed list of
 * setting types.
 */
using System.Configuration;
using System.Deployment.Application;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using DeliveryMaster.Controls;

namespace DeliveryMaster.Properties
{
    class LocalStorageFileSettingsProvider : LocalFileSettingsProvider
    {
        /// <summary>
        /// storageFolder is the machine-wide folder and storageFolder2 the per-user one. Both are
        /// set in the constructor before GetSettings or SaveSettings can run.
        /// </summary>
        private string storageFolder, storageFolder2;

        /// <summary>
        /// Lets a settings file hold the types of the settings alone, so that a file put into the
        /// shared folder by someone else makes no other object.
        /// </summary>
        private class SettingsBinder : SerializationBinder
        {
            /// <summary>
            /// If Type.GetType cannot resolve a name, it returns null, which is not in this list,
            /// so an unknown type is rejected the same way as a disallowed one.
            /// </summary>
            private static readonly Type[] settingTypes = { typeof(Hashtable), typeof(string), typeof(bool), typeof(int), typeof(TimeSpan),
                typeof(WindowPersistence), typeof(List<Branch>), typeof(Branch), typeof(Branch[]) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // The formatter passes the assembly and type names separately, so they are joined
                // into an assembly-qualified name here.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (Array.IndexOf(settingTypes, type) < 0)
                {
                    throw new SerializationException("A settings file holds no " + typeName);
                }
                return type;
            }
        }

        private Hashtable GetSettings()
        {
            // Every read starts with the per-user file.
            return GetSettings(true);
        }

        /// <summary>
        /// With local true, this reads from storageFolder2. Any exception, including a binder
        /// rejection, and an unreadable stream both lead to one retry with local false. With local
        /// false, a failure returns null, and GetPropertyValues treats null as "no settings file".
        /// </summary>
        private Hashtable GetSettings(bool local)
        {
            try
            {
                // FileShare.ReadWrite lets the file be opened even while another process has it
                // open for writing.
                using (FileStream fileStream = new FileStream((local ? storageFolder2 : storageFolder) + @"\settings.bin", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (fileStream != null && fileStream.CanRead)
                    {
                        byte[] buffer = new byte[fileStream.Length];
                        fileStream.Read(buffer, 0, buffer.Length);
                        using (MemoryStream ms = new MemoryStream(buffer))
                        {
                            BinaryFormatter formatter = new BinaryFormatter() { Binder = new SettingsBinder() };
                            // If the root object is not a Hashtable, the as cast makes this return
                            // null directly, without trying the machine-wide file.
                            Hashtable settings = formatter.Deserialize(ms) as Hashtable;
                            ms.Close();
                            fileStream.Close();
                            return settings;
                        }
                    }
                    else if (local)
                    {
                        // A per-user stream that cannot be read falls through to the machine-wide
                        // file.
                        return GetSettings(false);
                    }
                }
            }
            catch
            {
                // Exceptions on the per-user attempt retry with the machine-wide file; exceptions
                // on that second attempt are discarded and null is returned.
                if (local)
                {
                    return GetSettings(false);
                }
            }
            return null;
        }

        /// <summary>
        /// Writes only the per-user file. FileMode.Create truncates any earlier content. The table
        /// is serialized into memory first and then written in one call. Returns true on success
        /// and false on any exception.
        /// </summary>
        private bool SaveSettings(Hashtable settings)
        {
            try
            {
                using (FileStream fileStream = new FileStream(storageFolder2 + @"\settings.bin", FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    if (fileStream != null && fileStream.CanWrite)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            BinaryFormatter formatter = new BinaryFormatter();
                            formatter.Serialize(ms, settings);
                            byte[] buffer = new byte[ms.Length];
                            ms.Position = 0;
                            ms.Read(buffer, 0, (int)ms.Length);
                            fileStream.Write(buffer, 0, buffer.Length);
                            fileStream.Close();
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Both folders are created up front so that later opens fail only on a missing file, not
        /// on a missing folder.
        /// </summary>
        public LocalStorageFileSettingsProvider()
        {
            storageFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\DeliveryMaster";
            if (!Directory.Exists(storageFolder))
            {
                Directory.CreateDirectory(storageFolder);
            }

            storageFolder2 = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\DeliveryMaster";
            if (!Directory.Exists(storageFolder2))
            {
                Directory.CreateDirectory(storageFolder2);
            }
        }

        /// <summary>
        /// A SettingsPropertyValue built from a property reports that property's declared default
        /// until a value is assigned, so this gives every requested setting its default.
        /// </summary>
        private void SetDefaults(SettingsPropertyValueCollection pvc, SettingsPropertyCollection properties)
        {
            foreach (SettingsProperty property in properties)
            {
                pvc.Add(new SettingsPropertyValue(property));
            }
        }

        /// <summary>
        /// Without a readable settings.bin, the base provider's values are used, and if that throws
        /// or yields null, plain defaults are used. Otherwise defaults are filled in first and then
        /// overwritten by name from the stored table, so a declared setting missing from the file
        /// keeps its default.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
        {
            SettingsPropertyValueCollection pvc = null;
            Hashtable settings = GetSettings();
            if (settings == null)
            {
                try
                {
                    pvc = base.GetPropertyValues(context, properties);
                }
                catch
                {
                    pvc = null;
                }
                if (pvc == null)
                {
                    pvc = new SettingsPropertyValueCollection();
                    SetDefaults(pvc, properties);
                }
                return pvc;
            }
            pvc = new SettingsPropertyValueCollection();

            SetDefaults(pvc, properties);

            foreach (DictionaryEntry de in settings)
            {
                if (pvc[de.Key.ToString()] == null)
                {
                    // A stored value of a setting that is no longer declared is left out.
                    continue;
                }
                pvc[de.Key.ToString()].PropertyValue = de.Value;
            }

            return pvc;
        }

        /// <summary>
        /// Every value, including nulls, is collected into a fresh table under its setting name and
        /// saved. Any WindowPersistence value is first replaced in the collection by a new instance
        /// built from the old one, so both the table and the collection hold that new instance.
        /// </summary>
        public override void SetPropertyValues(SettingsContext context,
                                                       SettingsPropertyValueCollection values)
        {
            Hashtable settings = new Hashtable();

            foreach (SettingsPropertyValue spv in values)
            {
                if (spv.PropertyValue != null && spv.PropertyValue.GetType() == typeof(WindowPersistence))
                {
                    spv.PropertyValue = new WindowPersistence((WindowPersistence)spv.PropertyValue);
                }
                settings.Add(spv.Name, spv.PropertyValue);
            }

            // The result of SaveSettings is ignored; the base store is written whether or not this
            // succeeded.
            SaveSettings(settings);

            try
            {
                // Writing the base store keeps the fallback in GetPropertyValues current when
                // settings.bin cannot be read. Any exception from it is discarded.
                base.SetPropertyValues(context, values);
            }
            catch
            {

            }
        }
    }
}
