using System;

namespace BELLAREN.Infrastructure.Http
{
    /// <summary>
    /// Options of a response cookie.
    /// </summary>
    public class CookieConfiguration
    {
        public bool IsEssential { get; set; }

        public bool HttpOnly { get; set; }

        public bool Secure { get; set; }

        public TimeSpan? MaxAge { get; set; }

        public DateTimeOffset? Expires { get; set; }

        public CookieSameSiteMode SameSite { get; set; } = CookieSameSiteMode.Unspecified;
    }

    public enum CookieSameSiteMode
    {
        Unspecified,
        None,
        Lax,
        Strict
    }
}
