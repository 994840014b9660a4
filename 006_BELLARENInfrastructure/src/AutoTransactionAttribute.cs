/*
 * Class-only attribute whose Timeout stays null unless the int constructor is used to supply one.
 */
using System;

namespace BELLAREN.Infrastructure
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoTransactionAttribute : Attribute
    {
        public int? Timeout;

        public AutoTransactionAttribute()
        {

        }

        public AutoTransactionAttribute(int timeout)
        {
            Timeout = timeout;
        }
    }
}
