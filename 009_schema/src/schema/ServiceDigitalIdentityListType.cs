namespace schema
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    [System.Xml.Serialization.XmlRootAttribute("ServiceDigitalIdentities", Namespace="http://uri.etsi.org/02231/v2#", IsNullable=false)]
    public partial class ServiceDigitalIdentityListType {
        
        private DigitalIdentityType[][] serviceDigitalIdentityField;

        [System.Xml.Serialization.XmlArrayItemAttribute("DigitalId", typeof(DigitalIdentityType), IsNullable=false)]
        public DigitalIdentityType[][] ServiceDigitalIdentity {
            get {
                return this.serviceDigitalIdentityField;
            }
            set {
                this.serviceDigitalIdentityField = value;
            }
        }
    }
}
