/*
 * Variant of RequiredAttribute that can be placed only on properties and adds no other behaviour.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BELLAREN.Infrastructure.OpenApi
{
    [AttributeUsage(AttributeTargets.Property)]
    public class OpenApiRequiredAttribute : RequiredAttribute
    {
        
    }
}
