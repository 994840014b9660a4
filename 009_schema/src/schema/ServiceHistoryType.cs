namespace schema
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    [System.Xml.Serialization.XmlRootAttribute("ServiceHistory", Namespace="http://uri.etsi.org/02231/v2#", IsNullable=false)]
    public partial class ServiceHistoryType {
        
        private ServiceHistoryInstanceType[] serviceHistoryInstanceField;

        [System.Xml.Serialization.XmlElementAttribute("ServiceHistoryInstance")]
        public ServiceHistoryInstanceType[] ServiceHistoryInstance {
            get {
                return this.serviceHistoryInstanceField;
            }
            set {
                this.serviceHistoryInstanceField = value;
            }
        }
    }
}
