/*
 * Property attribute with a settable PropertyName; Inherited = true carries it onto overriding
 * properties.
 */
using System;

namespace BELLAREN.Infrastructure.Commands.Dto
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class ViewSortPropertyAttribute : Attribute
    {
     
        public string PropertyName { get; set; }
    }
}
