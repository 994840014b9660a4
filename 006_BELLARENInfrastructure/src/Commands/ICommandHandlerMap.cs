namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Mapa komend na handlery.
    /// </summary>
    public interface ICommandHandlerMap : IHandlerMap<ICommandDto>
    {
    }
}
