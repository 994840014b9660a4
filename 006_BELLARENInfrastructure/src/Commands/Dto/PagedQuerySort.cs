namespace BELLAREN.Infrastructure.Commands.Dto
{
    /// <summary>
    /// Wymagania sortowania dla zapytania stronicowanego. Pole musi być zgodne z dostępnymi polami docelowego zapytania - view.
    /// </summary>
    public class PagedQuerySort
    {
        /// <summary>
        /// Nazwa kolumny, do której przypisujemy zagadnienia sortowania
        /// </summary>
        public string PropertyColumn { get; set; }

        /// <summary>
        /// Kierunek sortowania kolumny
        /// </summary>
        public string PropertySortType { get; set; }
    }
}
