/*
 * Converts an infrastructure cookie configuration into ASP.NET Core CookieOptions by copying its
 * essential, HttpOnly, Secure, max-age and expiry settings and mapping its same-site setting.
 */
using BELLAREN.Infrastructure.Http;
using Microsoft.AspNetCore.Http;

internal static class CookieConfigurationExtensions
{
    public static CookieOptions ToCookieOptions(this CookieConfiguration cookieConfiguration)
    {
        CookieOptions cookieOptions = new CookieOptions
        {
            IsEssential = cookieConfiguration.IsEssential,
            HttpOnly = cookieConfiguration.HttpOnly,
            Secure = cookieConfiguration.Secure,
            MaxAge = cookieConfiguration.MaxAge,
            Expires = cookieConfiguration.Expires,
            SameSite = cookieConfiguration.SameSite.ToSameSiteMode()
        };
        return cookieOptions;
    }
}
