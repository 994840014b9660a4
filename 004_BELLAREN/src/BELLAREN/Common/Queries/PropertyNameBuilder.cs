/*
 * Returns the name of the member that a lambda such as x => x.Name selects, so query column names
 * can be written without string literals. When a value-type member is returned as object, the
 * lambda body is wrapped in a conversion, and this helper unwraps it.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace BELLAREN.Common.Queries
{
    public static class PropertyNameBuilder
    {
        /// <summary>
        /// Return the property name from expression 
        /// </summary>
        /// <typeparam name="T">Expecting to get property name from view type T</typeparam>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static string Get<T>(Expression<Func<T, object>> expression)
        {
            // For x => x.Age with an int Age, the body is Convert(x.Age), because the result is
            // boxed to object; for a string member the body is the member access itself.
            MemberExpression member = GetAsMemberExpression(expression);

            // Only the last member is returned: x => x.Address.City gives "City".
            return member.Member.Name;
        }
        static MemberExpression GetAsMemberExpression(Expression expression)
        {
            var lambdaExpression = expression as LambdaExpression;

            if (lambdaExpression == null)
            {
                throw new ArgumentNullException($"expression is not a Linq expression");
            }

            MemberExpression memberExpression = null;

            if (lambdaExpression.Body.NodeType == ExpressionType.Convert)
            {
                memberExpression = ((UnaryExpression)lambdaExpression.Body).Operand as MemberExpression;
            }
            else if (lambdaExpression.Body.NodeType == ExpressionType.MemberAccess)
            {
                memberExpression = lambdaExpression.Body as MemberExpression;
            }

            // Any other body, such as a method call or a constant, leaves memberExpression null
            // and is rejected.
            if (memberExpression == null)
            {
                throw new ArgumentException($"expression is not a Linq expression");
            }

            return memberExpression;
        }
    }
}
