using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Migrations;

/// <summary>
/// A module the migration runner upgrades at start.
/// </summary>
public interface IUpgradeModule : IUpgradeModuleDescriptor
{
    Task UpgradeAsync();
}
