/*
 * Maps the infrastructure's cookie same-site enum to ASP.NET Core's SameSiteMode, one named member
 * at a time.
 */
using System;
using BELLAREN.Infrastructure.Http;

internal static class SameSiteModeExtensions
{
    public static Microsoft.AspNetCore.Http.SameSiteMode ToSameSiteMode(this CookieSameSiteMode mode)
    {
        switch (mode)
        {
            case CookieSameSiteMode.Unspecified:
                return Microsoft.AspNetCore.Http.SameSiteMode.Unspecified;
            case CookieSameSiteMode.None:
                return Microsoft.AspNetCore.Http.SameSiteMode.None;
            case CookieSameSiteMode.Lax:
                return Microsoft.AspNetCore.Http.SameSiteMode.Lax;
            case CookieSameSiteMode.Strict:
                return Microsoft.AspNetCore.Http.SameSiteMode.Strict;
        }
        // Reached for any value outside the four mapped members, for example an arbitrary integer
        // cast to CookieSameSiteMode.
        throw new ArgumentOutOfRangeException(nameof(mode), mode, "Mode is not supported!");
    }
}
