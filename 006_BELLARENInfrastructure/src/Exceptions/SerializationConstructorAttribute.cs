/*
 * Marks the constructors that take an exception's full state, as the exception classes here do.
 */
using System;

namespace BELLAREN.Infrastructure.Exceptions;

[AttributeUsage(AttributeTargets.Constructor)]
public class SerializationConstructorAttribute : Attribute
{
}
