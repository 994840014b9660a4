/*
 * Checks whether a value names a defined member of an enum type, given either an enum instance or
 * a raw int, string or other integral value. The generic overload makes one typed attempt and
 * turns any exception into false.
 */
using System;
using System.Reflection;

namespace BELLAREN.Infrastructure.Utility
{
    public static class EnumExtensions
    {
        public static bool TryEnumIsDefined(Type type, object value)
        {

            if (type == null || value == null || !type.GetTypeInfo().IsEnum)
            {
                return false;
            }
            // An instance of the enum type itself counts as defined even when its number matches
            // no member, for example a cast of 99.
            if (type == value.GetType())
            {
                return true;
            }

            if (TryEnumIsDefined<int>(type, value)) return true;
            if (TryEnumIsDefined<string>(type, value)) return true;

            if (TryEnumIsDefined<byte>(type, value)) return true;
            if (TryEnumIsDefined<short>(type, value)) return true;
            if (TryEnumIsDefined<long>(type, value)) return true;

            if (TryEnumIsDefined<sbyte>(type, value)) return true;
            if (TryEnumIsDefined<ushort>(type, value)) return true;
            if (TryEnumIsDefined<uint>(type, value)) return true;
            if (TryEnumIsDefined<ulong>(type, value)) return true;

            return false;
        }

        public static bool TryEnumIsDefined<T>(Type type, object value)
        {
            try
            {
                // Only the attempt matching the value's boxed type can pass. Enum.IsDefined then
                // throws unless that type is string or the enum's underlying type, so a boxed long
                // 2 checked against an int-based enum ends as false.
                if (value is T && Enum.IsDefined(type, (T)value))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
            return false;
        }
    }
}
