namespace BELLAREN.Infrastructure.Commands.Dto
{
    /// <summary>
    /// Filtr dla zapytania stronicowanego. Właściwości muszą być zgodne z dostępnymi polami docelowego zapytania - view.
    /// </summary>
    public class PagedQueryFilterProperty
    {
        /// <summary>
        /// Nazwa kolumny, którą chcemy filtrować
        /// </summary>
        public string PropertyColumn { get; set; }

        /// <summary>
        /// Typ filtra
        /// </summary>
        public string PropertyFilterType { get; set; }

        /// <summary>
        /// Typ wartości pola
        /// </summary>
        public string PropertyValueType { get; set; }

        /// <summary>
        ///  Wartość pola
        /// </summary>
        public string PropertyValue { get; set; }
    }
}
