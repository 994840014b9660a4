namespace schema
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    [System.Xml.Serialization.XmlRootAttribute("ServiceDigitalIdentity", Namespace="http://uri.etsi.org/02231/v2#", IsNullable=false)]
    public partial class DigitalIdentityListType {
        
        private DigitalIdentityType[] digitalIdField;

        [System.Xml.Serialization.XmlElementAttribute("DigitalId")]
        public DigitalIdentityType[] DigitalId {
            get {
                return this.digitalIdField;
            }
            set {
                this.digitalIdField = value;
            }
        }
    }
}
