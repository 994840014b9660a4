using BELLAREN.Infrastructure.OpenApi;

namespace BELLAREN.Infrastructure.Commands.Dto
{
    /// <summary>
    /// Wzorzec komend służących pobraniu danych.
    /// </summary>
    public abstract class QueryViewRequestBase : ICommandDto, IAction
    {
        /// <summary>
        /// Id commmandu
        /// </summary>
        public string CommandId { get; set; }

        /// <summary>
        /// Typ commmandu
        /// </summary>
        public string CommandType { get; set; }

        /// <summary>
        /// Filtry połączone sumującymi koniunkcjakami
        /// </summary>
        public PagedQueryFilterProperty[] FiltersConjunction { get; set; }

        /// <summary>
        /// Filtry połączone iloczynującymi koniunkcjakami
        /// </summary>
        public PagedQueryFilterProperty[] FiltersDisjunction { get; set; }

        /// <summary>
        /// Informacja o numerze i rozmiarze stron.
        /// </summary>
        [OpenApiProperty("Informacja o zakresie/ stronie danych")]
        public PageInfoRequestDto PageInfo { get; set; }

        /// <summary>
        /// Tenant and user ids travel in the request body and also have their own headers (PID,
        /// UID).
        /// </summary>
        public string PodmiotId { get; set; }

        /// <summary>
        /// Na ile pól ma być sortowane. Dozwolone wielkości wiersz sortowania.
        /// </summary>
        [OpenApiProperty("Informacja o żądaniu posortowania danych przy pobieraniu")]
        public PagedQuerySort[] Sort { get; set; }

        /// <summary>
        /// Read together with PodmiotId to scope the query.
        /// </summary>
        public string UzytkownikId { get; set; }
    }
}
