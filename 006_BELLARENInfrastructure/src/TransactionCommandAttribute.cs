/*
 * Class-only marker attribute that carries no data of its own.
 */
using System;

namespace BELLAREN.Infrastructure
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionCommandAttribute : Attribute
    {
        public TransactionCommandAttribute()
        {
        }
    }
}
