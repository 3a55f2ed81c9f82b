/*
 * Log record stamped with local time when it is constructed. When Exception is set, MessageBrief
 * returns its message and MessageFull returns its text plus any inner exception, ignoring the
 * stored strings. Because Exception is XmlIgnore, XML serialization writes that derived text, and
 * a deserialized copy gets the text back through the stored fields.
 */
using System;
using System.Xml.Serialization;

namespace DeliveryMaster.DataModel
{
    [Serializable]
    public class CustomLogEntry
    {
        public CustomLogEntry()
        {
            this.Date = DateTime.Now;
        }

        public DateTime Date { get; set; }

        public LogEntryType EntryType { get; set; }

        private string messageBrief;
        public string MessageBrief
        {
            get
            {
                if(this.Exception!=null)
                    return this.Exception.Message;

                return this.messageBrief;
            }
            set
            {
                this.messageBrief = value;
            }
        }

        

        [XmlIgnore]
        public Exception Exception { get; set; }

        private string messageFull;

        public string MessageFull
        {
            get 
            {

                if (this.Exception != null)
                    return this.Exception.ToString() +  (this.Exception.InnerException!=null ? " Inner Exception: " + this.Exception.InnerException.ToString() : "");
                else
                    return this.messageFull;
            }
            set
            {
                this.messageFull = value;
            }
        }
    }
}
