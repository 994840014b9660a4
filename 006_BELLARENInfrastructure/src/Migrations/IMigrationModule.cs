namespace BELLAREN.Infrastructure.Migrations;

/// <summary>
/// A startup module that is told before and after the migrations of an assembly run against a
/// data source.
/// </summary>
public interface IMigrationModule
{
    void BeforeUpgrade(IMigrationContext context);

    void AfterUpgrade(IMigrationContext context);
}
