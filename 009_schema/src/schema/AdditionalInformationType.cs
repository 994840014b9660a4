namespace schema
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    [System.Xml.Serialization.XmlRootAttribute("AdditionalInformation", Namespace="http://uri.etsi.org/02231/v2#", IsNullable=false)]
    public partial class AdditionalInformationType {
        
        private object[] itemsField;

        [System.Xml.Serialization.XmlElementAttribute("OtherInformation", typeof(System.Xml.XmlNode))]
        [System.Xml.Serialization.XmlElementAttribute("TextualInformation", typeof(MultiLangStringType))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
}
