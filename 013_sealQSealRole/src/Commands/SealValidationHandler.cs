/*
 * Scheduled handler that re-validates the seal certificates. It sends a SealInfoCommand with Info
 * "VERIFY" through the command gateway, which fills the per-certificate report cache as a side
 * effect, and logs the result.
 */
using BELLAREN.Infrastructure.Logging;
using seal.QSealDto;
using seal.QSealRole.Abstracts;

namespace seal.QSealRole.Commands;


//--------------------------------------------------------------------------
public class SealValidationHandler : BaseScheduleHandler<SealValidationCommand>
//--------------------------------------------------------------------------
{
    private static readonly ILogger Logger = LogManager.Get("SealValidationHandler");
    
    //----------------------------------------------------------------------
    public override async Task<object> InvokeAsync(SealValidationCommand input, Dictionary<string, string> properties)
    //----------------------------------------------------------------------
    {
        Logger.Debug("\n");
        Logger.Debug("!!! Start walidacji !!!");
        // "VERIFY" is what makes the info handler validate each certificate and store the reports
        // that signatures later check.
        SealInfoCommit evaluation = 
            await CommandGateway.SendAndReceive<SealInfoCommit>(new SealInfoCommand() { Info = "VERIFY" });
        Logger.Debug(evaluation.ToString());
        Logger.Debug("!!! Koniec walidacji !!!");
        // Returns no result. Its only effects are the logging and the cache updates made by the
        // info command.
        return null;
    }
}
