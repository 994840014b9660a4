using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Exceptions
{
    /// <summary>
    /// Exposes the business exception members, so handlers can use it without the concrete class.
    /// </summary>
    public interface IBusinessException : IHttpException
    {
        IReadOnlyList<BussinessExceptionMessage> Messages { get; }

        string Message { get; } //Exception

        /// <summary>
        /// Oznaczenie czy wyjątek był już zalogowany.
        /// </summary>
        bool IsLogged { get; set; }

        string ErrorId { get; set; } //AppException
    }
}
