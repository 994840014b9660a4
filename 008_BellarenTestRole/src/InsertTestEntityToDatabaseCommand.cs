/*
 * Command DTO, exposed at its own HTTP route, that carries the Id and Atr1 for a new test entity.
 * Unlike the other two commands, it has no TransactionCommand attribute.
 */
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.OpenApi;
using System.Runtime.Serialization;

namespace BellarenTestRole
{
    [DataContract]
    [HttpCommand("/test-command2")]
    [OpenApiTags("test")]
    public class InsertTestEntityToDatabaseCommand : CommandDtoBase
    {
        [DataMember] public string? Id { get; set; }
        [DataMember] public string? Atr1 { get; set; }
    }
}
