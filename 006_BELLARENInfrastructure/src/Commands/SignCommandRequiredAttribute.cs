using System;

namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Wymaganie aby każda komenda była podpisywana
    /// </summary>
    public class SignCommandRequiredAttribute : Attribute
    {
    }
}
