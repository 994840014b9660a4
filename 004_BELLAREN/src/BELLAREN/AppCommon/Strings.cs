namespace BELLAREN.AppCommon
{
    /// <summary>
    /// Messages of the command dispatcher.
    /// </summary>
    internal static class Strings
    {
        public const string CommandHandlerNotRegisteredErrorMessage = "Handler {0} nie jest zarejestrowany w kontenerze";

        public const string CommandHandlerNotFoundErrorMessage = "Nie znaleziono handlera dla polecenia {0}";
    }
}
