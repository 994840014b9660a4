/*
 * Builds a model object from a multipart/form-data request body. It constructs an instance of the
 * requested type through TypeAccessor and fills it only when that type has a byte array,
 * ICommandFile or List<ICommandFile> member. It then fills those members from the uploaded files
 * and copies matching form values into writable String members. File binding starts first and runs
 * asynchronously while string fields are bound synchronously, and its task is awaited before the
 * model is returned.
 */
using BELLAREN.Infrastructure.Commands.Dto;
using BELLAREN.Infrastructure.Exceptions;
using BELLAREN.Infrastructure.Extensions;
using BELLAREN.Infrastructure.Reflection;
using FormFile = BELLAREN.Infrastructure.AspNetCore.Extensions.Http.FormFile;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal class FormFieldBinder : IBodyReader
{
    /// <summary>
    /// With fewer files than this they are read one after another; with this many or more,
    /// Parallel.ForEachAsync reads them concurrently.
    /// </summary>
    const Int32 parallelismLimit = 3;

    static readonly Type[] binaryTypes = { typeof(Byte[]), typeof(ICommandFile) };
    static readonly Type[] binaryCollectionTypes = { typeof(List<ICommandFile>) };

    static readonly Type[] allBinaryTypes = binaryTypes.Concat(binaryCollectionTypes).ToArray();

    public String[] SupportedMimeTypes => new[]
    {
        "multipart/form-data"
    };

    public async Task<Object?> ReadBodyAsync(Type type, HttpContext context)
    {
        TypeAccessor typeAccessor = TypeAccessor.Create(type);
        // A null result from CreateNew becomes an argument exception, so the method never returns
        // a null model.
        Object? model = typeAccessor.CreateNew() ?? throw Ex.Argument(nameof(type), $"No public constructor defined for type {type}");
        // A type with no binary member gets no binding at all, so its String members also stay at
        // their constructed values.
        if (typeAccessor.HasAnyMembersOfType(allBinaryTypes))
        {
            Task task = HandleMultipartData(context, model, typeAccessor);
            BindFields(context, model, typeAccessor);
            // Set after string fields are bound, but possibly before every file has been read.
            context.Items["form-field-binding"] = true;

            await task;
        }

        return model;
    }

    public Dictionary<String, String> CollectHeaders(HttpContext context) => new();

    static Task HandleMultipartData(HttpContext context, Object model, TypeAccessor typeAccessor)
    {
        AssignMultipartBinaryFiles(context, model, typeAccessor);

        return BindMultipartInParallel(context, model, typeAccessor);
    }

    static async Task BindMultipartInParallel(HttpContext context, Object model, TypeAccessor typeAccessor)
    {
        // For example, two files are awaited in order, while three or more go through
        // Parallel.ForEachAsync, whose callbacks may write to the model concurrently.
        if (context.Request.Form.Files.Count < parallelismLimit)
        {
            foreach (IFormFile file in context.Request.Form.Files)
            {
                await BindBinaryMemberFromFormFileAsync(model, file, typeAccessor, context.RequestAborted);
            }
        }
        else
        {
            await Parallel.ForEachAsync(
                context.Request.Form.Files,
                context.RequestAborted,
                (file, cancellationToken) => BindBinaryMemberFromFormFileAsync(model, file, typeAccessor, cancellationToken));
        }
    }

    static void AssignMultipartBinaryFiles(HttpContext context, Object model, TypeAccessor typeAccessor)
    {
        List<AccessorMember> members = typeAccessor.GetMembersOfType(binaryCollectionTypes).ToList();
        if (members.Count == 0)
        {
            return;
        }

        // Every file is wrapped once, and the same list instance is assigned to each writable list
        // member.
        List<ICommandFile> commandFiles = context.Request.Form.Files.Select(file => (ICommandFile)new FormFile(file)).ToList();

        foreach (var member in members)
        {
            if (!member.CanWrite)
            {
                continue;
            }

            typeAccessor[model, member.Name] = commandFiles;
        }
    }

    static async ValueTask BindBinaryMemberFromFormFileAsync(Object model, IFormFile file, TypeAccessor typeAccessor, CancellationToken cancellationToken)
    {
        // A file is skipped when its form field name matches no member, when that member is
        // read-only, or when the member is not one of the single binary types.
        AccessorMember? boundMember = typeAccessor.GetMember(file.Name);
        if (boundMember.HasValue && boundMember.Value.CanWrite)
        {
            // Contains compares exact types, so List<ICommandFile> members are left to
            // AssignMultipartBinaryFiles.
            if (!binaryTypes.Contains(boundMember.Value.Type))
            {
                return;
            }

            Object? value = await CreateBinaryMemberValueAsync(boundMember.Value.Type, file, cancellationToken);
            typeAccessor[model, file.Name] = value;
        }
    }

    static async Task<Object?> CreateBinaryMemberValueAsync(Type type, IFormFile file, CancellationToken cancellationToken)
    {
        if (type.Is(typeof(Byte[])))
        {
            return await ReadFileAsync(file, cancellationToken);
        }
        if (type.Is(typeof(ICommandFile)))
        {
            return new FormFile(file);
        }

        return null;
    }

    static async Task<Byte[]> ReadFileAsync(IFormFile file, CancellationToken cancellationToken)
    {
        // The whole upload is buffered in memory before its bytes are copied into the returned
        // array.
        await using MemoryStream memoryStream = new();
        await file.CopyToAsync(memoryStream, cancellationToken);

        return memoryStream.ToArray();
    }

    static void BindFields(HttpContext context, Object model, TypeAccessor typeAccessor)
    {
        List<AccessorMember> members = typeAccessor.GetMembersOfType(typeof(String)).ToList();
        if (members.Count == 0)
        {
            return;
        }

        foreach (var member in members)
        {
            if (member.CanWrite && context.Request.Form.TryGetValue(member.Name, out var result))
            {
                // For a field sent several times, StringValues.ToString joins the values with
                // commas.
                typeAccessor[model, member.Name] = result.ToString();
            }
        }
    }
}
