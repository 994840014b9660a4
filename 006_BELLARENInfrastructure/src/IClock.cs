using System;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Clock abstraction, so time can be replaced in tests.
    /// </summary>
    public interface IClock
    {
        DateTime Now { get; }

        DateTime UtcNow { get; }

        /// <summary>
        /// Konwertuje czas do strefy czasowej określonej przez strefę IANA oraz parę (cześć lokalizacji/ strefa godzinowa)
        /// </summary>
        /// <param name="ianaTimeZoneCode">Strefa czasowa, w formacie "część lokalizacji/ strefa godzinowa". Przykład: Europe/Warsaw</param>
        /// <param name="time">Czas, który ma zostać skonwertowany</param>
        DateTime ToTimeZone(string ianaTimeZoneCode, DateTime time);

        /// <summary>
        /// Konwertuje czas z strefy czasowej określonej przez strefę IANA oraz parę (cześć lokalizacji/ strefa godzinowa)
        /// </summary>
        /// <param name="ianaTimeZoneCode">Strefa czasowa, w formacie "część lokalizacji/ strefa godzinowa". Przykład: Europe/Warsaw</param>
        /// <param name="time">Czas, który ma zostać skonwertowany</param>
        DateTime FromTimeZone(string ianaTimeZoneCode, DateTime time);

        /// <summary>
        /// Maps an IANA zone name such as Europe/Warsaw to its Windows zone id.
        /// </summary>
        string ConvertIanaToWindows(string ianaTimeZoneCode);
    }
}
