namespace BELLAREN.Infrastructure.Add.Configuration;

/// <summary>
/// Texts of the schema upgrade.
/// </summary>
internal static class States
{
    internal static class Resources
    {
        public const string UPG_ALTER_SCHEMAS_ID = "AlterSchemas";
        public const string LOG_METHOD_ENTER = "Enter: ";
        public const string MSG_CONTAINERS_S = "containers = {0}";
        public const string UPG_SCANNING_FOUND_S_SCHEMA_MIGRATIONS_ASSEMBLIES_IN_CONTAINER_S = "Found {0} schema migrations assemblies in container '{1}'";
        public const string LOG_METHOD_EXC = "Schema upgrade failed";
    }
}
