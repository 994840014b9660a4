/*
 * Shared logic for seal handlers. The seals configuration is loaded once from the file named by
 * the "seals" setting and kept in the memory cache. A V-HSM list is built from that configuration.
 * The "challenge.password" setting is read. A certificate is sent to the service at the
 * "wpe.service" URL for validation, in two calls: first the certificate is submitted and a GUID
 * comes back, then the report for that GUID is fetched. Subclasses can override the validation
 * step.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using quavirio.vhsm;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure.Logging;
using seal.QSealDto;
using seal.QSealRole.Cache;
using seal.QSealRole.Config;
using Org.BouncyCastle.X509;
using wpe.access;
using wpe.access.report;
using wpe.access.types;

namespace seal.QSealRole.Abstracts;


//--------------------------------------------------------------------------
public abstract class BaseSealHandler<T> : BaseHandler<T> where T : ICommandDto
//--------------------------------------------------------------------------
{
    /// <summary>
    /// Static logger, shared by all instances and all closed generic types of this class.
    /// </summary>
    private static ILogger Log = LogManager.Get("BaseSealHandler");

    //----------------------------------------------------------------------
    protected async Task<ISealsConfig> GetSealsCfg()
    //----------------------------------------------------------------------
    {
        // Cache hit path: anything stored under this key that is a SealsConfig is returned without
        // reading the file again.
        object o = MemCache.GetItem(CacheConsts.KONFIGURACJA_PIECZECI);
        if (o is SealsConfig sealsConfig)
            return sealsConfig;

        // The "seals" setting holds the filesystem path of the seals configuration file.
        var sealConf = await ServiceConfiguration?.GetSetting("seals");
        string path = sealConf.GetValue();
        Log.Debug($"Konfiguracja pieczęci : {path}. Plik istnije : {File.Exists(path)}");
        try
        {
            // a. konf. pieczęci
            string json = File.ReadAllText(path);
            Log.Debug("Konfiguracja wczytana, rozmiar : " + json.Length);
            // SealsConfig is built from the path, not from the json text. The text read above only
            // proves the file is readable and supplies the size logged.
            sealsConfig = new SealsConfig(path);
            // b. zapisujemy w cache
            MemCache.AddItem(CacheConsts.KONFIGURACJA_PIECZECI, sealsConfig);
            return sealsConfig;
        }
        catch (Exception e)
        {
            // Read and parse errors, including a missing file, are logged and then rethrown to the
            // command handler.
            Log.Error(e.Message);
            throw;
        }
    }

    
    //----------------------------------------------------------------------
    protected async Task<IList<IVhsm>> GetVhsms()
    //----------------------------------------------------------------------
    {
        List<IVhsm> vhsms = new List<IVhsm>();
        
        // a. zwracamy aktualna konfigurację - z pamięci cache
        ISealsConfig tc = await GetSealsCfg();
        if (tc != null)
        {
            foreach (Seal seal in tc.Seals)
            {
                // b. konstrukcja obiektu V-HSM : zależy od typu
                IVhsm vhsm = IVhsm.GetInstance(@seal.Cryptoki);
                if (!vhsms.Contains(vhsm))
                {
                    vhsms.Add(vhsm);
                }
            }
        }

        return vhsms;
    }


    //----------------------------------------------------------------------
    protected async Task<string> GetPreshared()
    //----------------------------------------------------------------------
    {
        var preshared = await ServiceConfiguration.GetSetting("challenge.password");
        return preshared.GetValue();
    }




    //----------------------------------------------------------------------
    protected virtual async Task<CertificateReport> DoCertificateValidation(X509Certificate cert)
    //----------------------------------------------------------------------
    {
        try
        {
            var url = await ServiceConfiguration.GetSetting("wpe.service");
        
            // The DER encoding is Base64-encoded with no PEM header lines, despite the variable
            // name.
            string pem = Convert.ToBase64String(cert.GetEncoded());
            IHttpClient httpClient = HttpClientFactory.Get();
            string uri = url.GetValue();
            WpeCertificate wpe = new WpeCertificate(httpClient, uri);
            // Reception submits the certificate and returns a GUID. Answer then fetches the report
            // for that GUID, so the calls must run in this order.
            GUID guid = await wpe.Reception(pem);
            CertificateReport report = await wpe.Answer(guid);
            return report;
        }
        catch (Exception)
        {
            // Any failure, whether in configuration, HTTP or the service, yields an empty
            // CertificateReport instead of an exception.
            return new CertificateReport();
        }
    }
        
        
    
    // ---------------------------------------------------------------------
    private bool IsLinux() 
    //---------------------------------------------------------------------
    { 
        return System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(
            System.Runtime.InteropServices.OSPlatform.Linux); 
    }  
}
