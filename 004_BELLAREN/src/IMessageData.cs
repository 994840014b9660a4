/*
 * A string-keyed dictionary of objects whose keys compare case-insensitively, so "Id" and "ID"
 * name the same entry. Lookups either fall back to a supplied default, compute one, throw when the
 * key is missing, or convert the stored value to a requested type. A static shared instance,
 * Empty, exists alongside ones built empty or from key/value pairs.
 */
using Grace.DependencyInjection.Attributes;
using System.Collections.Generic;
using BELLAREN.Infrastructure;
using System;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Utility;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;

/// <summary>
/// 全局共享数据字典
/// </summary>
internal class IMessageData : Dictionary<string, object>
{
    /// <summary>
    /// 单实例
    /// </summary>
    public static readonly IMessageData Empty = new IMessageData();

    /// <summary>
    /// 初始化一个新实例

    /// </summary>
    public IMessageData() : base(StringComparer.OrdinalIgnoreCase) { }

    /// <summary>
    /// 初始化一个新实例

    /// </summary>
    public IMessageData(IEnumerable<KeyValuePair<string, object>> items) : base(StringComparer.OrdinalIgnoreCase)
    {
        foreach (var kvp in items)
        {
            // Add throws on a repeated key, including keys that differ only in case, so the source
            // pairs must be unique ignoring case.
            Add(kvp.Key, kvp.Value);
        }
    }
    /// <summary>
    /// 获取数据

    /// </summary>
    public object GetValueOrNull(string key) => TryGetValue(key, out object result) ? result : null;

    /// <summary>
    /// 获取数据

    /// </summary>
    public object GetValueOr(string key, object __default) => TryGetValue(key, out object result) ? result : __default;

    /// <summary>
    /// 获取数据

    /// </summary>
    public object GetValueOrCompute(string key, Func<object> __default) => TryGetValue(key, out object result) ? result : __default();

    /// <summary>
    /// 获取数据

    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="key">键</param>
    /// <returns></returns>
    public T GetRequired<T>(string key)
    {
        // Only a missing key throws; a present key whose value is null or cannot be converted
        // still returns default(T) through GetAs.
        if (!base.ContainsKey(key))
        {
            throw new KeyNotFoundException($"找不到 Key:[{key}] 对应的项");
        }
        return this.GetAs<T>(key, default);
    }
    /// <summary>
    /// 获取数据

    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="key">键</param>
    /// <param name="__default">为空时，返回的默认值</param>
    /// <returns></returns>
    public T GetAs<T>(string key, T __default = default)
    {
        if (!base.ContainsKey(key))
        {
            return __default;
        }
        var value = base[key];
        if (value is T)
        {
            return (T)value;
        }
        // Null is tested after the type check because "value is T" is false for null, so null
        // falls back to the default.
        if (value == null)
        {
            return __default;
        }
        // Conversion failures are swallowed and yield the default rather than an exception.
        try
        {
            return ((object)value).ToType<T>();
        }
        catch { }
        return __default;
    }
    /// <summary>
    /// 获取数据

    /// </summary>
    /// <param name="key">键</param>
    /// <returns></returns>
    public string GetString(string key) => GetString(key, string.Empty);

    /// <summary>
    /// 获取数据

    /// </summary>
    /// <param name="key">键</param>
    /// <param name="__default">为空时，返回的默认值</param>
    /// <returns></returns>
    public string GetString(string key, string __default)
    {
        if (!TryGetValue(key, out var value))
        {
            return __default;
        }
        if (value is string text)
        {
            return text;
        }
        // A present non-string value, such as a stored 42 or null, yields an empty string rather
        // than the supplied default.
        return string.Empty;
    }
}
