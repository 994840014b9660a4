/*
 * Request for the /seal/validation route; it declares no fields of its own.
 */
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.OpenApi;

namespace seal.QSealDto;

[OpenApiCommand("Validation", "Uruchomienie cyklicznej walidacji", "Seals")]
[HttpCommand("/seal/validation")]
public class SealValidationCommand : CommandDtoBase
{
}
