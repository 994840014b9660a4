using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.Migrations.Interceptors;

/// <summary>
/// Interceptor wykonywany dla modułu migracji
/// </summary>
public interface IMigrationModuleInterceptor
{
    /// <summary>
    /// Kolejnośc wykonywania akcji przez interceptor. Rosnąco
    /// </summary>
    int Order { get; }

    /// <summary>
    /// Akcja "pierwsza" przed migracją
    /// </summary>
    /// <param name="scope">Aktualny scope kontenera IoC</param>
    /// <param name="descriptor">Deskryptor modułu migracji</param>
    Task PreUpgrade(IContainerScope scope, IUpgradeModuleDescriptor descriptor);

    /// <summary>
    /// Jeżeli wywoła akcję next() to wykona się deepowany metoda "upgrade"
    /// </summary>
    /// <param name="scope">Aktualny scope kontenera IoC</param>
    /// <param name="descriptor">Deskryptor modułu migracji</param>
    /// <param name="next">Callback wykonujący właściwną akcję</param>
    Task Upgrade(IContainerScope scope, IUpgradeModuleDescriptor descriptor, System.Func<Task> next);

    /// <summary>
    /// Akcja "ostatnia" - po migracji
    /// </summary>
    /// <param name="scope">Aktualny scope kontenera IoC</param>
    /// <param name="descriptor">Deskryptor modułu migracji</param>
    Task PostUpgrade(IContainerScope scope, IUpgradeModuleDescriptor descriptor);
}
