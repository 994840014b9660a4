namespace schema
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    [System.Xml.Serialization.XmlRootAttribute("DistributionPoints", Namespace="http://uri.etsi.org/02231/v2#", IsNullable=false)]
    public partial class NonEmptyURIListType {
        
        private string[] uRIField;

        [System.Xml.Serialization.XmlElementAttribute("URI", DataType="anyURI")]
        public string[] URI {
            get {
                return this.uRIField;
            }
            set {
                this.uRIField = value;
            }
        }
    }
}
