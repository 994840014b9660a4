// XML types of a trusted list (ETSI TS 119 612 v2, xmlns "http://uri.etsi.org/02231/v2#"), written
// from their use in obderex.dss.eidas.LOTList/TSList and in the classes of namespace `schema`: only
// the elements this code reads; XmlSerializer skips the others.
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace schema2016
{
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    [System.Xml.Serialization.XmlRootAttribute("TrustServiceStatusList", Namespace="http://uri.etsi.org/02231/v2#", IsNullable=false)]
    public partial class TrustStatusListType
    {
        public TSLSchemeInformationType SchemeInformation { get; set; }

        [XmlArrayItem("TrustServiceProvider", IsNullable=false)]
        public TSPType[] TrustServiceProviderList { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class TSLSchemeInformationType
    {
        public string SchemeTerritory { get; set; }

        [XmlArrayItem("OtherTSLPointer", IsNullable=false)]
        public OtherTSLPointerType[] PointersToOtherTSL { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class OtherTSLPointerType
    {
        [XmlElement(DataType="anyURI")]
        public string TSLLocation { get; set; }

        [XmlArrayItem("OtherInformation", typeof(XmlNode), IsNullable=false)]
        [XmlArrayItem("TextualInformation", typeof(MultiLangStringType), IsNullable=false)]
        public object[] AdditionalInformation { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class MultiLangStringType
    {
        [XmlAttribute(Form=XmlSchemaForm.Qualified, Namespace="http://www.w3.org/XML/1998/namespace")]
        public string lang { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class MultiLangNormStringType
    {
        [XmlAttribute(Form=XmlSchemaForm.Qualified, Namespace="http://www.w3.org/XML/1998/namespace")]
        public string lang { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class NonEmptyMultiLangURIType
    {
        [XmlAttribute(Form=XmlSchemaForm.Qualified, Namespace="http://www.w3.org/XML/1998/namespace")]
        public string lang { get; set; }

        [XmlText(DataType="anyURI")]
        public string Value { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class TSPType
    {
        public TSPInformationType TSPInformation { get; set; }

        [XmlArrayItem("TSPService", IsNullable=false)]
        public TSPServiceType[] TSPServices { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class TSPInformationType
    {
        [XmlArrayItem("Name", IsNullable=false)]
        public MultiLangNormStringType[] TSPName { get; set; }

        [XmlArrayItem("Name", IsNullable=false)]
        public MultiLangNormStringType[] TSPTradeName { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class TSPServiceType
    {
        public TSPServiceInformationType ServiceInformation { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class TSPServiceInformationType
    {
        [XmlElement(DataType="anyURI")]
        public string ServiceTypeIdentifier { get; set; }

        [XmlArrayItem("Name", IsNullable=false)]
        public MultiLangNormStringType[] ServiceName { get; set; }

        [XmlArrayItem("DigitalId", IsNullable=false)]
        public DigitalIdentityType[] ServiceDigitalIdentity { get; set; }

        [XmlElement(DataType="anyURI")]
        public string ServiceStatus { get; set; }

        public ServiceSupplyPointsType ServiceSupplyPoints { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class ServiceSupplyPointsType
    {
        [XmlElement("ServiceSupplyPoint")]
        public AttributedNonEmptyURIType[] ServiceSupplyPoint { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class AttributedNonEmptyURIType
    {
        [XmlAttribute(DataType="anyURI")]
        public string type { get; set; }

        [XmlText(DataType="anyURI")]
        public string Value { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class DigitalIdentityType
    {
        [XmlElement("KeyValue", typeof(XmlElement), Namespace="http://www.w3.org/2000/09/xmldsig#")]
        [XmlElement("Other", typeof(XmlElement))]
        [XmlElement("X509Certificate", typeof(byte[]), DataType="base64Binary")]
        [XmlElement("X509SKI", typeof(byte[]), DataType="base64Binary")]
        [XmlElement("X509SubjectName", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public object Item { get; set; }

        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#", IncludeInSchema=false)]
    public enum ItemChoiceType
    {
        [XmlEnum("http://www.w3.org/2000/09/xmldsig#:KeyValue")]
        KeyValue,
        Other,
        X509Certificate,
        X509SKI,
        X509SubjectName,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://uri.etsi.org/02231/v2#")]
    public partial class ServiceHistoryInstanceType
    {
    }
}
