namespace BELLAREN.Infrastructure.OpenApi
{
    /// <summary>
    /// Definicja typu wywołania dla End Pointa
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// Metoda GET
        /// </summary>
        GET,

        /// <summary>
        /// Metoda PUT
        /// </summary>
        PUT,

        /// <summary>
        /// Metoda POST
        /// </summary>
        POST,

        /// <summary>
        /// Metoda DELTE
        /// </summary>
        DELETE,
    }
}
