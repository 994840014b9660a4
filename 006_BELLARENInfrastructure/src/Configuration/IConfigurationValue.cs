namespace BELLAREN.Infrastructure.Configuration
{
    /// <summary>
    /// Model wartości konfiguracyjnej
    /// </summary>
    public interface IConfigurationValue
    {
        /// <summary>
        /// Wartość
        /// </summary>
        string Value { get; }
    }
}
