using System.Collections.Generic;
using BELLAREN.Infrastructure.OpenApi;

namespace BELLAREN.Infrastructure.Commands.Dto
{
    /// <summary>
    /// Informacja o zwróconej stronie danych.
    /// </summary>
    public class PagedResultDto<T>
    {
        /// <summary>
        /// Lista żądanych obiektów.
        /// </summary>
        [OpenApiProperty("Lista żądanych obiektów")]
        public IList<T> Items { get; set; }

        /// <summary>
        /// Informacja o żądanej stronie danych.
        /// </summary>
        [OpenApiProperty("Informacja o żądanej stronie danych")]
        public PageInfoResponseDto PageInfo { get; set; }
    }
}
