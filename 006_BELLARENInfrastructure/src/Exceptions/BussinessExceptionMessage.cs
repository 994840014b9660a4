using System.Collections.Generic;
using System.Linq;

namespace BELLAREN.Infrastructure.Exceptions
{
    /// <summary>
    /// Wiadomość wyjątku biznesowego przekazywana do klienta API.
    /// </summary>
    public class BussinessExceptionMessage
    {
        /// <summary>
        /// Null until Fields is first read, or when no fields were given.
        /// </summary>
        private string[] _fields;

        /// <summary>
        /// Wiadomość błędu
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Kod błędu
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// Lista pól, których błąd dotyczy
        /// </summary>
        public IReadOnlyList<string> Fields
        {
            // Lazily replaces null with an empty array, so readers never get null.
            get { return _fields ?? (_fields = new string[] { }); }
        }

        public BussinessExceptionMessage(string text, string code = null, IEnumerable<string> fields = null)
        {
            Text = text;
            Code = code;
            // Copies the sequence once, so a lazy enumerable is evaluated here rather than later.
            _fields = fields != null ? fields.ToArray() : null;
        }
    }
}
