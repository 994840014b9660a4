using System;

namespace BELLAREN.Infrastructure.Exceptions;

/// <summary>
/// Oznaczenie właściwości, która ma zostać udostępniona
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ExposePubliclyAttribute : Attribute
{
}
