/*
 * Validates an object and the objects reachable from it using DataAnnotations attributes. It walks
 * reference-type properties, lists and dictionary values depth-first. A reference set stops
 * repeated visits and cycles, and a recursion limit caps the depth. A stack of name producers
 * records the current path, so each error's member names are prefixed, as in
 * "Orders.[2].Quantity". The result is the AND of every object's outcome, and the walk can stop at
 * the first invalid object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text;

namespace BELLAREN.Infrastructure.Validation
{
    public static class ObjectGraphDataAnnotationsValidator
    {

        /// <summary>
        /// Validates recursively an object graph
        /// </summary>
        /// <param name="instance">the root of the object graph</param>
        /// <param name="validationResults">a collection that will hold the validation results</param>
        /// <param name="validateAllAttributes">whether to validate all attributes or only the required ones</param>
        /// <param name="recursionLimit">how many nested levels should be validated</param>
        /// <param name="breakOnFirstInvalidObject">whether to break after the first invalid object</param>
        /// <returns></returns>
        public static bool TryValidate(this object instance, List<ValidationResult> validationResults, bool validateAllAttributes = true, int recursionLimit = 5, bool breakOnFirstInvalidObject = false)
        {
            // Without a results list the caller can only see true or false, so the walk stops at
            // the first failure.
            breakOnFirstInvalidObject = breakOnFirstInvalidObject || validationResults == null;

            if (validationResults == null)
            {
                validationResults = new List<ValidationResult>();
            }

            // Tracks visited objects by reference, so each distinct object is validated once.
            HashSet<object> validatedObjects = new HashSet<object>(ReferenceEqualityComparer.Instance);

            // Path parts are stored as functions and only turned into text when an error needs a
            // path.
            Stack<Func<string>> context = new Stack<Func<string>>();

            return TryValidate(instance, validationResults, validatedObjects, validateAllAttributes, breakOnFirstInvalidObject, recursionLimit, context);
        }

        private static bool TryValidate(object @object, List<ValidationResult> validationResults, HashSet<object> validatedObjects, bool validateAllAttributes, bool breakOnFirstInvalidObject, int recursionLimit, Stack<Func<string>> context)
        {
            // A null value has nothing to validate and counts as valid.
            if (@object == null)
            {
                return true;
            }

            // Get out if recursion limit is reached
            if (recursionLimit < 0)
            {
                // With the default limit of 5, the root runs at 5 and each nesting level subtracts
                // one, so levels deeper than five are skipped as valid; items in a collection
                // property use two levels, one for the property and one for the item.
                return true;
            }

            // Avoid processing cyclic references
            if (!validatedObjects.Add(@object))
            {
                // A repeated reference counts as valid, so an object shared by two parents reports
                // errors only under the first path that reached it.
                return true;
            }

            // Through covariance this matches sequences of reference types such as List<Order>; a
            // List<int> or a string does not match and is handled as a plain object.
            if (@object is IEnumerable<object>)
            {
                return TryValidate((IEnumerable<object>)@object, validationResults, validatedObjects, validateAllAttributes, breakOnFirstInvalidObject, recursionLimit, context);
            }

            if (@object is IDictionary)
            {
                // A Dictionary<K,V> enumerates KeyValuePair structs, which do not match
                // IEnumerable<object>, so its values are walked here; the keys are not validated.
                return TryValidate(((IDictionary)@object).Values, validationResults, validatedObjects, validateAllAttributes, breakOnFirstInvalidObject, recursionLimit, context);
            }

            // The object's own attributes are checked before its children, so a stop on failure
            // skips the children.
            bool result = ValidateAttributes(@object, validationResults, validateAllAttributes, context);

            if (breakOnFirstInvalidObject && !result)
            {
                return false;
            }

            // The &= keeps an earlier failure even when the properties are valid.
            result &= ValidateProperties(@object, validationResults, validatedObjects, validateAllAttributes, breakOnFirstInvalidObject, recursionLimit, context);

            return result;
        }

        private static bool ValidateAttributes(object @object, List<ValidationResult> validationResults, bool validateAllAttributes, Stack<Func<string>> context)
        {
            ValidationContext validationContext = new ValidationContext(@object);

            List<ValidationResult> localValidationResults = new List<ValidationResult>();

            // TryValidateObject checks only the attributes on this object's own properties; nested
            // objects are reached through ValidateProperties.
            bool result = Validator.TryValidateObject(@object, validationContext, localValidationResults, validateAllAttributes);

            if (!result)
            {
                string path = GetContextPath(context);

                foreach (ValidationResult validationResult in localValidationResults)
                {
                    // The path ends with a dot, so "Orders.[2]." plus "Quantity" gives
                    // "Orders.[2].Quantity".
                    IEnumerable<string> correctedMembersNames = validationResult.MemberNames
                        .Select(memberName => path + memberName);

                    validationResults.Add(new ValidationResult(validationResult.ErrorMessage, correctedMembersNames));
                }
            }

            return result;
        }

        private static string GetContextPath(Stack<Func<string>> context)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Func<string> func in context)
            {
                // A stack is enumerated from the newest entry, so inserting each part at the front
                // restores root-first order: "[2]" then "Orders" builds "Orders.[2].".
                sb.Insert(0, ".").Insert(0, func());
            }

            return sb.ToString();
        }

        private static bool TryValidate(IEnumerable enumerable, List<ValidationResult> validationResults, HashSet<object> validatedObjects, bool validateAllAttributes, bool breakOnFirstInvalidObject, int recursionLimit, Stack<Func<string>> context)
        {
            int i = 0;

            bool result = true;
            foreach (var item in enumerable)
            {
                // The lambda reads i only while the nested call runs, before i++, so it sees the
                // current item's index.
                context.Push(() => $"[{i}]");

                result &= TryValidate(item, validationResults, validatedObjects, validateAllAttributes, breakOnFirstInvalidObject, recursionLimit - 1, context);

                context.Pop();

                i++;
                if (breakOnFirstInvalidObject && !result)
                {
                    return false;
                }
            }

            return result;
        }

        private static bool ValidateProperties(object @object, List<ValidationResult> validationResults, HashSet<object> validatedObjects, bool validateAllAttributes, bool breakOnFirstInvalidObject, int recursionLimit, Stack<Func<string>> context)
        {
            bool result = true;

            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(@object))
            {
                // Value-type and string properties are not descended into; their attributes were
                // already checked by TryValidateObject on the parent.
                if (property.PropertyType.IsValueType || property.PropertyType == typeof(string)) continue;
                
                object propertyValue = property.GetValue(@object);

                // The property name is popped after the nested call, so the path always matches
                // the current depth.
                context.Push(() => property.Name);

                result &= TryValidate(propertyValue, validationResults, validatedObjects, validateAllAttributes, breakOnFirstInvalidObject, recursionLimit - 1, context);

                context.Pop();

                if (breakOnFirstInvalidObject && !result)
                {
                    return false;
                }
            }

            return result;
        }
    }
}
