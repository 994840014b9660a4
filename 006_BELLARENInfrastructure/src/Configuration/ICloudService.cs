namespace BELLAREN.Infrastructure.Configuration;

/// <summary>
/// Struktura wykorzystywana jako wynik ściągnięcia usługi commanda z serwisu Discovery
/// </summary>
public interface ICloudService
{
    /// <summary>
    /// Url commanda
    /// </summary>
    string CommandServiceUrl { get; }
}
