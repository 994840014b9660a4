using BELLAREN.Infrastructure.OpenApi;

namespace BELLAREN.Infrastructure.Commands.Dto
{
    /// <summary>
    /// Paging request. The page number is documented as positive, but nothing here enforces it.
    /// </summary>
    public class PageInfoRequestDto
    {
        /// <summary>
        /// Numer strony do pobrania. Liczba dodatnia.
        /// </summary>
        [OpenApiProperty("Numer strony do pobrania. Liczba dodatnia.")]
        public int PageNumber { get; set; }

        /// <summary>
        /// Rozmiar strony do pobrania.
        /// </summary>
        [OpenApiProperty("Rozmiar strony do pobrania.")]
        public int PageSize { get; set; }
    }

    /// <summary>
    /// Informacja o zakresie pobranych danych.
    /// </summary>
    public class PageInfoResponseDto
    {
        /// <summary>
        /// Indeks końcowy pobranych danych.
        /// </summary>
        [OpenApiProperty("Indeks końcowy pobranych danych")]
        public int IndexEnd { get; set; }

        /// <summary>
        /// Indeks startowy pobranych danych.
        /// </summary>
        [OpenApiProperty("Indeks startowy pobranych danych")]
        public int IndexStart { get; set; }

        /// <summary>
        /// Numer pobranej strony.
        /// </summary>
        [OpenApiProperty("Numer strony")]
        public int PageNumber { get; set; }

        /// <summary>
        /// Rozmiar pobranej strony.
        /// </summary>
        [OpenApiProperty("Rozmiar strony")]
        public int PageSize { get; set; }

        /// <summary>
        /// Łączna liczba danych spełniających wymagania żądania.
        /// </summary>
        [OpenApiProperty("Łączna liczba danych")]
        public int TotalItems { get; set; }

        /// <summary>
        /// Łączna liczba danych stron spełniających wymagania żądania.
        /// </summary>
        [OpenApiProperty("Liczba stron")]
        public int PagesCount { get; set; }
    }
}
