/*
 * Common base for handlers run on a schedule, such as SealValidationHandler.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure.Logging;
using seal.QSealRole.Config;

namespace seal.QSealRole.Abstracts;


/// <summary>
/// Adds no members to BaseHandler.
/// </summary>
public abstract class BaseScheduleHandler<T> : BaseHandler<T>
    where T : ICommandDto
{
}
