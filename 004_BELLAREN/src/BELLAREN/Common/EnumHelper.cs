/*
 * Turns enum values into display text or attribute data, and turns strings back into enum values.
 * Each lookup reflects on the enum field whose name is the value's ToString(). GetEnumDescription
 * returns the DescriptionAttribute text, or the member name if there is none, and the list and
 * dictionary builders apply it to every value of TEnum. The generic methods check at run time that
 * TEnum really is an enum, because their constraints cannot require it. GetEnumValue checks the
 * string with ExistsEnumValue before calling Enum.Parse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace BELLAREN.Common
{
    public static class EnumHelper
    {
        public static string GetEnumDescription(Enum currentEnum)
        {
            string enumDescription = string.Empty;

            // The field is found by the value's name, so for a member Red the field Red is read,
            // and its DescriptionAttribute, if present, supplies the text.
            DescriptionAttribute enumDescriptionAttr = GetFieldAttributeValue<DescriptionAttribute>(currentEnum.GetType().GetField(currentEnum.ToString()));

            if (enumDescriptionAttr != null)
            {
                enumDescription = enumDescriptionAttr.Description;
            }
            else
            {
                // With no DescriptionAttribute the member name is the result, so a member Red with
                // no attribute yields "Red".
                enumDescription = currentEnum.ToString(); // default behavior
            }

            return enumDescription;
        }
        public static T GetEnumAttributeValue<T>(Enum currentEnum) where T : Attribute
        {
            return GetFieldAttributeValue<T>(currentEnum.GetType().GetField(currentEnum.ToString()));
        }

        public static T GetFieldAttributeValue<T>(FieldInfo fi) where T : Attribute
        {
            // Attribute.GetCustomAttribute returns null when the field has no T, which
            // GetEnumDescription relies on, and throws if more than one T is applied.
            T attrValue = (T)Attribute.GetCustomAttribute(fi, typeof(T));

            return attrValue;
        }
        /// <summary>
        /// Same field lookup as GetEnumAttributeValue, reduced to a yes or no.
        /// </summary>
        public static bool IfExistsAttribute<T>(Enum currentEnum) where T : Attribute
        {
            T attrValue = (T)Attribute.GetCustomAttribute(currentEnum.GetType().GetField(currentEnum.ToString()), typeof(T));

            if (attrValue != null)
            {
                return true;
            }
            return false;
        }
        public static List<string> GetEnumFormattedNames<TEnum>()
        {
            Type type = typeof(TEnum);

            // These checks run at run time because TEnum has no enum constraint; System.Enum
            // itself gets its own message.
            if (type == typeof(Enum))
            {
                throw new ArgumentException("TEnum cant be the generic class System.Enum", nameof(TEnum));
            }

            if (!type.IsEnum)
            {
                throw new ArgumentException(string.Format("The type {0} is not a valid Enum", type), nameof(TEnum));
            }

            List<string> ret = new List<string>();

            // OfType<TEnum> turns the untyped array from GetValues into a typed sequence.
            var values = Enum.GetValues(type).OfType<TEnum>().ToList();

            foreach (TEnum currentEnum in values)
            {
                // Each value is boxed back to Enum so its field can be read; the result has one
                // entry per value, in GetValues order.
                ret.Add(GetEnumDescription(currentEnum as Enum));
            }

            return ret;
        }
        public static Dictionary<TEnum, string> GetEnumDescriptedValues<TEnum>()
        {
            Type type = typeof(TEnum);

            if (type == typeof(Enum))
            {
                throw new Exception("TEnum cant be the generic class System.Enum");
            }

            if (!type.IsEnum)
            {
                throw new Exception(string.Format("The type {0} is not a valid Enum", type));
            }
            Dictionary<TEnum, string> ret = new Dictionary<TEnum, string>();

            var values = Enum.GetValues(type).OfType<TEnum>().ToList();

            foreach (TEnum equipment in values)
            {
                // Two members that share one numeric value both appear in GetValues, and Add
                // throws on the repeated key.
                ret.Add(equipment, GetEnumDescription(equipment as Enum));
            }

            return ret;
        }
        public static List<TEnum> GetEnumValues<TEnum>()
        {
            Type type = typeof(TEnum);

            if (type == typeof(Enum))
            {
                throw new Exception("TEnum cant be the generic class System.Enum");
            }

            if (!type.IsEnum)
            {
                throw new Exception(string.Format("The type {0} is not a valid Enum", type));
            }

            var values = Enum.GetValues(type).OfType<TEnum>().ToList();

            return values;

        }
        public static bool ExistsEnumValue<TEnum>(string currentEnum) where TEnum : struct
        {
            Type type = typeof(TEnum);

            if (type == typeof(Enum))
            {
                throw new Exception("TEnum cant be the generic class System.Enum");
            }

            if (!type.IsEnum)
            {
                throw new Exception(string.Format("The type {0} is not a valid Enum", type));
            }

            TEnum enumType;
            // Enum.TryParse matches names case-sensitively ("Red" but not "red"), accepts
            // comma-separated names, returns false for null, and returns true for any integer text
            // such as "42", even if no member has that value.
            if (Enum.TryParse(currentEnum, out enumType))
            {
                return true;
            }

            return false;
        }
        public static TEnum GetEnumValue<TEnum>(this string currentEnum) where TEnum : struct
        {
            Type type = typeof(TEnum);

            if (type == typeof(Enum))
            {
                throw new Exception("TEnum cant be the generic class System.Enum");
            }

            if (!type.IsEnum)
            {
                throw new Exception(string.Format("The type {0} is not a valid Enum", type));
            }

            // Checking first means a null or unknown string throws this method's own Exception
            // instead of the error Enum.Parse would raise.
            if (!ExistsEnumValue<TEnum>(currentEnum))
            {
                throw new Exception("TEnum has to parse be an existent enum value of the enum definition");
            }

            return (TEnum)Enum.Parse(type, currentEnum);
        }
    }
}
