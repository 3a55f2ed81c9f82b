/*
 * Loads the embedded XML string table once, in the singleton's constructor, and keeps it for the
 * life of the process. Each property element has a name attribute and one attribute per language
 * name holding the text. The indexer looks texts up directly in the table. DataNotifyable is
 * rebuilt by DynamicTypeBuilder whenever Language is set, and the PropertyChanged event lets
 * bindings to it pick up the new texts.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DeliveryMaster.Controls
{
    /// <summary>
    /// The controls' texts in the current language, from the LocalizationStrings.xml table. The
    /// indexer answers a key's text (the key itself when the table lacks it); DataNotifyable has one
    /// string property per key for bindings.
    /// </summary>
    public class LocalizationHelper : INotifyPropertyChanged
    {
        private static readonly LocalizationHelper instance = new LocalizationHelper();

        private readonly XElement table;
        /// <summary>
        /// Texts start in English until Language is set.
        /// </summary>
        private Language language = Language.English;

        private LocalizationHelper()
        {
            using (Stream stream = typeof(LocalizationHelper).Assembly.GetManifestResourceStream("DeliveryMaster.Controls.LocalizationStrings.xml"))
            {
                table = XElement.Load(stream);
            }
            DataNotifyable = DynamicTypeBuilder.CreateInstance("LocalizationStrings", table, language.ToString());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static LocalizationHelper Instance
        {
            get { return instance; }
        }

        public object DataNotifyable { get; private set; }

        public Language Language
        {
            get { return language; }
            set
            {
                // The object is rebuilt and PropertyChanged raised even when the same language is
                // set again.
                language = value;
                DataNotifyable = DynamicTypeBuilder.CreateInstance("LocalizationStrings", table, language.ToString());
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DataNotifyable"));
                }
            }
        }

        public string this[string key]
        {
            get
            {
                // Spaces are removed before matching names, so "Not Saved" finds the name
                // "NotSaved". When no text is found, the key is returned as given, spaces
                // included.
                string name = key.Replace(" ", "");
                XElement property = table.Elements("property").FirstOrDefault(p => (string)p.Attribute("name") == name);
                // A property element without an attribute for the current language also falls back
                // to the key.
                XAttribute text = property == null ? null : property.Attribute(language.ToString());
                return text == null ? key : text.Value;
            }
        }
    }
}
