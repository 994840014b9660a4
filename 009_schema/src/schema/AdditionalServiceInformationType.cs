namespace schema
{

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    [System.Xml.Serialization.XmlRootAttribute("AdditionalServiceInformation", Namespace="http://uri.etsi.org/02231/v2#", IsNullable=false)]
    public partial class AdditionalServiceInformationType {
        
        private NonEmptyMultiLangURIType uRIField;
        
        private string informationValueField;
        
        private System.Xml.XmlNode otherInformationField;

        public NonEmptyMultiLangURIType URI {
            get {
                return this.uRIField;
            }
            set {
                this.uRIField = value;
            }
        }

        public string InformationValue {
            get {
                return this.informationValueField;
            }
            set {
                this.informationValueField = value;
            }
        }

        public System.Xml.XmlNode OtherInformation {
            get {
                return this.otherInformationField;
            }
            set {
                this.otherInformationField = value;
            }
        }
    }
}
