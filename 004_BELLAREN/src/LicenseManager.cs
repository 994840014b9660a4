/*
 * Represents the BELLAREN license as one lazily created instance reachable through Instance, with
 * CheckLicense and MarkLicenseUsed as its entry points.
 */
using System;
using BELLAREN.Infrastructure;

// Представление лицензии системы BELLAREN. 
internal class LicenseManager : IBellarenLicense
{
    private static LicenseManager _bellarenLicenseInstance;
    private static readonly object _bellarenLicenseSync = new object();

    /// <summary>
    /// Неограниченная ли лицензия. 
    /// </summary>
    private bool _notLimitedLicence;

    /// <summary>
    /// Корректна ли лицензия. 
    /// </summary>
    private bool _validLicenceDate;

    internal LicenseManager()
    {
    }

    private string GetBaseDirectory()
    {
        return AppDomain.CurrentDomain.BaseDirectory;
    }

    private void LoadLicense()
    {
    }


    /// <summary>
    /// Проверка лицензии
    /// </summary>
    public void CheckLicense()
    {
        _ = _validLicenceDate;
        LoadLicense();
    }

    internal static LicenseManager Instance
    {
        get
        {
            lock (_bellarenLicenseSync)
            {
                // The lock makes the null check and the creation one step, so concurrent first
                // callers share one instance, while every later call still takes the lock.
                return _bellarenLicenseInstance ?? (_bellarenLicenseInstance = new LicenseManager());
            }
        }
    }

    internal void MarkLicenseUsed()
    {
        _ = _notLimitedLicence;
    }
}
