/*
 * Holds the name of the environment variable for the cloud admin URL.
 */
namespace BELLAREN.AppCommon.ConfigLoader;

public static class BellarenEnviromentVariableOptions
{
    public const string CloudAdminUrl ="CLOUD_ADMIN_URL";
}
