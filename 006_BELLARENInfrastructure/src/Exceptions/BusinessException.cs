/*
 * Business exception that holds a list of public messages next to the ordinary Message.
 * Single-message constructors wrap the message and code into one BussinessExceptionMessage, while
 * aggregation constructors keep a summary as Message and append the given messages. HttpCode and
 * IsLogged stay at their defaults unless set through their public setters or the serialization
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace BELLAREN.Infrastructure.Exceptions
{
    /// <summary>
    /// Biznesowy wyjątek aplikacji, w którym możliwe jest zawarcie wiadomości między innymi dla GUI.
    /// </summary>
    public class BusinessException : AppException, IBusinessException
    {
        /// <summary>
        /// Starts empty so that every constructor, including the parameterless one, can append
        /// without a null check.
        /// </summary>
        private List<BussinessExceptionMessage> _messages = new List<BussinessExceptionMessage>();

        public BusinessException()
            : base()
        {
        }

        public BusinessException(string message, string code = null)
            : base(message)
        {
            // Example: new BusinessException("Bad", "E1") has Message "Bad" and one entry with
            // Text "Bad" and Code "E1".
            _messages.Add(new BussinessExceptionMessage(message, code));
        }

        public BusinessException(Exception innerException, string message, string code = null)
            : base(message, innerException)
        {
            _messages.Add(new BussinessExceptionMessage(message, code));
        }

        public BusinessException(string aggregationMessage, params BussinessExceptionMessage[] publicMessages)
            : base(aggregationMessage)
        {
            // AddRange throws ArgumentNullException if the array itself is null, for example when
            // null is passed explicitly.
            _messages.AddRange(publicMessages);
        }

        public BusinessException(string aggregationMessage, List<BussinessExceptionMessage> publicMessages)
            : base(aggregationMessage)
        {
            _messages.AddRange(publicMessages);
        }

        public BusinessException(Exception innerException, string aggregationMessage, params BussinessExceptionMessage[] publicMessages)
            : base(aggregationMessage, innerException)
        {
            _messages.AddRange(publicMessages);
        }

        /// <summary>
        /// Lista zdefiniowanych wiadomości
        /// </summary>
        [ExposePublicly]
        public IReadOnlyList<BussinessExceptionMessage> Messages
        {
            // Exposes the backing list itself, not a copy, through a read-only interface.
            get => _messages;
            // Used by the serialization constructor; ToList copies the incoming messages, and a
            // null value throws ArgumentNullException.
            private set => _messages = value.ToList();
        }

        /// <summary>
        /// Restores all state: error id, messages, the logged flag and the status code.
        /// </summary>
        [SerializationConstructor]
        protected BusinessException(string message, Exception innerException, string errorId, IReadOnlyList<BussinessExceptionMessage> messages, bool isLogged, HttpStatusCode? httpCode)
            : base(message, innerException, errorId)
        {
            Messages = messages;
            IsLogged = isLogged;
            HttpCode = httpCode;
        }

        /// <summary>
        /// Umożliwia określenie bardziej szczegółowego kodu HTTP
        /// </summary>
        public HttpStatusCode? HttpCode { get; set; }

        /// <summary>
        /// Wskazuje czy wyjątek był zalogowany.
        /// </summary>
        public bool IsLogged { get; set; }
    }
}
