namespace schema
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    [System.Xml.Serialization.XmlRootAttribute("TSPServices", Namespace="http://uri.etsi.org/02231/v2#", IsNullable=false)]
    public partial class TSPServicesListType {
        
        private TSPServiceType[] tSPServiceField;

        [System.Xml.Serialization.XmlElementAttribute("TSPService")]
        public TSPServiceType[] TSPService {
            get {
                return this.tSPServiceField;
            }
            set {
                this.tSPServiceField = value;
            }
        }
    }
}
