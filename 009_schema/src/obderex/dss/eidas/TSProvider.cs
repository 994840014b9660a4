using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace obderex.dss.eidas
{
    // A trust service provider of a trusted list, as TSList.GetTSProviders fills it.
    public class TSProvider
    {
        public const string CA_QC = "http://uri.etsi.org/TrstSvc/Svctype/CA/QC";
        public const string RootCA_QC = "http://uri.etsi.org/TrstSvc/Svctype/NationalRootCA-QC";
        public const string Granted = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/granted";

        public string Country { get; set; }
        public TSPInformation Information { get; } = new TSPInformation();
        public ICollection<TSPService> Services { get; } = new Collection<TSPService>();
    }

    public class TSPInformation
    {
        public string Name { get; set; }
        public string TradeName { get; set; }
    }

    public class TSPService
    {
        public string ServiceType { get; set; }
        public string ServiceName { get; set; }
        public string ServiceSupplay { get; set; }
        public string ServiceStatus { get; set; }
        public byte[] X509Cert { get; set; }
    }
}
