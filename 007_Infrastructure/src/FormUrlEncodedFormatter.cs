/*
 * Turns a URL-encoded form post into a command object and a property map. ReadBodyAsync builds the
 * command only from the JSON text in the "__content" field, while CollectHeaders copies every form
 * field into the properties, so the rest of the form reaches the caller as properties rather than
 * as command members.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN;
using BELLAREN.Infrastructure;
using Microsoft.AspNetCore.Http;

internal class FormUrlEncodedFormatter : IBodyReader {
    public string[] SupportedMimeTypes => new[] { "application/x-www-form-urlencoded" };

    public Task<object?> ReadBodyAsync(Type commandType, HttpContext context) {
        if (context.Request.Form.ContainsKey("__content")) {
            var content = context.Request.Form["__content"].ToString();

            // When NotEmpty rejects the "__content" value, control falls through to a
            // parameterless-constructed command, the same result as when the field is absent.
            if (content.NotEmpty()) {
                return Task.FromResult(_serializer.Deserialize(commandType, content));
            }

            var emptyCommand = Activator.CreateInstance(commandType);

            return Task.FromResult(emptyCommand);
        }

        return Task.FromResult(Activator.CreateInstance(commandType));
    }

    private readonly IJsonDataSerializer _serializer;

    public FormUrlEncodedFormatter(IJsonDataSerializer serializer) {
        _serializer = serializer;
    }

    public Dictionary<string, string> CollectHeaders(HttpContext context) {
        if (context.Request.Form.ContainsKey("__content")) {
            context.Items["__cag_form_req"] = "1";
            context.Items["__cag_form_req_rq"] = context.Request.Form["__rq"];
            context.Items["__cag_form_req_url"] = context.Request.Form["__url"];
        }

        var properties = new Dictionary<string, string>();

        foreach (var field in context.Request.Form) {
            // Keys get a "$form-" prefix, so field "name" becomes "$form-name"; a field sent
            // twice, such as tag=a&tag=b, is stored as "a,b".
            properties[$"$form-{field.Key}"] = context.Request.Form[field.Key];
        }

        return properties;
    }
}
