#pragma warning disable 1591

namespace DeliveryMaster.Remote.BrivevioServiceReference {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ServiceSoapClient : System.ServiceModel.ClientBase<DeliveryMaster.Remote.BrivevioServiceReference.ServiceSoap>, DeliveryMaster.Remote.BrivevioServiceReference.ServiceSoap {
        
        public ServiceSoapClient() {
        }
        
        public ServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeliveryMaster.Remote.BrivevioServiceReference.SaveFileResponse DeliveryMaster.Remote.BrivevioServiceReference.ServiceSoap.SaveFile(DeliveryMaster.Remote.BrivevioServiceReference.SaveFileRequest request) {
            return base.Channel.SaveFile(request);
        }
        
        public int SaveFile(string userName, string password, string fileName, byte[] fileData) {
            DeliveryMaster.Remote.BrivevioServiceReference.SaveFileRequest inValue = new DeliveryMaster.Remote.BrivevioServiceReference.SaveFileRequest();
            inValue.userName = userName;
            inValue.password = password;
            inValue.fileName = fileName;
            inValue.fileData = fileData;
            DeliveryMaster.Remote.BrivevioServiceReference.SaveFileResponse retVal = ((DeliveryMaster.Remote.BrivevioServiceReference.ServiceSoap)(this)).SaveFile(inValue);
            return retVal.SaveFileResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DeliveryMaster.Remote.BrivevioServiceReference.InsertDeliveryResponse DeliveryMaster.Remote.BrivevioServiceReference.ServiceSoap.InsertDelivery(DeliveryMaster.Remote.BrivevioServiceReference.InsertDeliveryRequest request) {
            return base.Channel.InsertDelivery(request);
        }
        
        public string InsertDelivery(System.Xml.XmlElement Any) {
            DeliveryMaster.Remote.BrivevioServiceReference.InsertDeliveryRequest inValue = new DeliveryMaster.Remote.BrivevioServiceReference.InsertDeliveryRequest();
            inValue.Any = Any;
            DeliveryMaster.Remote.BrivevioServiceReference.InsertDeliveryResponse retVal = ((DeliveryMaster.Remote.BrivevioServiceReference.ServiceSoap)(this)).InsertDelivery(inValue);
            return retVal.InsertDeliveryResult;
        }
        
        public int SaveData(string pParam) {
            return base.Channel.SaveData(pParam);
        }
        
        public string ListDeliveryDetails(int customerId, string deliveryNumbers) {
            return base.Channel.ListDeliveryDetails(customerId, deliveryNumbers);
        }
        
        public string GetDeliveryDetails(string pParam) {
            return base.Channel.GetDeliveryDetails(pParam);
        }
        
        public string GetCustomerRecords(int pCustomer) {
            return base.Channel.GetCustomerRecords(pCustomer);
        }
        
        public string ProcessRequest(string requestXml) {
            return base.Channel.ProcessRequest(requestXml);
        }
        
        public int UpdateDeliveryStatus(int p1, int p2, int p3) {
            return base.Channel.UpdateDeliveryStatus(p1, p2, p3);
        }
        
        public string GetDeliveryEmployee(int p1, int p2) {
            return base.Channel.GetDeliveryEmployee(p1, p2);
        }
        
        public bool CustomerContact(string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10) {
            return base.Channel.CustomerContact(p1, p2, p3, p4, p5, p6, p7, p8, p9, p10);
        }
        
        public int CheckSys(string p1) {
            return base.Channel.CheckSys(p1);
        }
    }
}
#pragma warning restore 1591
