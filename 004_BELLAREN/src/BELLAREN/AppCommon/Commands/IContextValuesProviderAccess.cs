/*
 * Lets callers write string values under string keys into a context values provider.
 */
namespace BELLAREN.AppCommon.Commands;

public interface IContextValuesProviderAccess
{
    void SetValue(string key, string value);
}
