#pragma warning disable 1591

namespace DeliveryMaster.Remote.BrivevioServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org/", ConfigurationName="BrivevioServiceReference.ServiceSoap")]
    public interface ServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SaveFile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        DeliveryMaster.Remote.BrivevioServiceReference.SaveFileResponse SaveFile(DeliveryMaster.Remote.BrivevioServiceReference.SaveFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/InsertDelivery", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        DeliveryMaster.Remote.BrivevioServiceReference.InsertDeliveryResponse InsertDelivery(DeliveryMaster.Remote.BrivevioServiceReference.InsertDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/SaveData", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        int SaveData(string pParam);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ListDeliveryDetails", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string ListDeliveryDetails(int customerId, string deliveryNumbers);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDeliveryDetails", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string GetDeliveryDetails(string pParam);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetCustomerRecords", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string GetCustomerRecords(int pCustomer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ProcessRequest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string ProcessRequest(string requestXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/UpdateDeliveryStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        int UpdateDeliveryStatus(int p1, int p2, int p3);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetDeliveryEmployee", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string GetDeliveryEmployee(int p1, int p2);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CustomerContact", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        bool CustomerContact(string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/CheckSys", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        int CheckSys(string p1);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SaveFile", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class SaveFileRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string userName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string password;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string fileName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] fileData;
        
        public SaveFileRequest() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SaveFileResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class SaveFileResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public int SaveFileResult;
        
        public SaveFileResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InsertDelivery", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class InsertDeliveryRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement Any;
        
        public InsertDeliveryRequest() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="InsertDeliveryResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class InsertDeliveryResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string InsertDeliveryResult;
        
        public InsertDeliveryResponse() {
        }
    }
}
#pragma warning restore 1591
