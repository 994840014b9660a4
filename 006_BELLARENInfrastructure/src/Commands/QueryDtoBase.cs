namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Wzorzec komend służących pobraniu danych.
    /// </summary>
    public abstract class QueryDtoBase : CommandDtoBase
    {
        /// <summary>
        /// A query is a command that only reads data, so it takes the same routes as any command.
        /// </summary>
        protected QueryDtoBase() : base()
        {
        }
    }
}
