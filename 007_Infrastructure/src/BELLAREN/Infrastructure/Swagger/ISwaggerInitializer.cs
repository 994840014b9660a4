/*
 * Contract that asynchronously returns Swagger data as an untyped object; its optional
 * type-to-type map defaults to null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Swagger;

public interface ISwaggerInitializer
{
    Task<object> GetSwaggerData(Dictionary<Type, Type> ixTypes = null);
}
