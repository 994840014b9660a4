using System;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Rejestracja handlera dla typu wejścia.
    /// </summary>
    public interface IHandlerRegister
    {
        void Register(Type input, Type handleType);
    }
}
