/*
 * Supplies FluentMigrator with version-table settings scoped to one container, so each container
 * records its applied migrations separately. For container "Sales" the table is VersionInfo_Sales
 * and the unique index is UC_Version_Sales. The column names are fixed, and the schema name is
 * left unset.
 */
using System;
using FluentMigrator.Runner.VersionTableInfo;

internal class VersionTableMetaData : IVersionTableMetaData
{
    /// <summary>
    /// The migration runner may assign this; the class only stores it.
    /// </summary>
    private object applicationContext;
    private readonly string dataSourceId;
    /// <summary>
    /// This field is never assigned, so SchemaName returns null.
    /// </summary>
    private readonly string schemaName;
    private readonly string tableName;
    private readonly bool ownsSchema = true;
    private readonly string columnName = "Version";
    private readonly string descriptionColumnName = "Description";
    private readonly string appliedOnColumnName = "AppliedOn";

    public VersionTableMetaData(string containerId)
    {
        // The table name and the unique index name both derive from this same container id,
        // keeping them paired.
        this.dataSourceId = containerId;
        this.tableName = "VersionInfo_" + containerId;
    }

    public object ApplicationContext
    {
        get
        {
            return this.applicationContext;
        }
        set
        {
            this.applicationContext = value;
        }
    }

    public bool OwnsSchema
    {
        get
        {
            return this.ownsSchema;
        }
    }

    public string SchemaName
    {
        get
        {
            return this.schemaName;
        }
    }

    public string TableName
    {
        get
        {
            return this.tableName;
        }
    }

    public string ColumnName
    {
        get
        {
            return this.columnName;
        }
    }

    public string DescriptionColumnName
    {
        get
        {
            return this.descriptionColumnName;
        }
    }

    public string UniqueIndexName
    {
        get
        {
            return "UC_Version_" + dataSourceId;
        }
    }

    /// <summary>
    /// The version table gets a unique index on Version (UniqueIndexName), not a primary key.
    /// </summary>
    public bool CreateWithPrimaryKey
    {
        get
        {
            return false;
        }
    }

    public string AppliedOnColumnName
    {
        get
        {
            return this.appliedOnColumnName;
        }
    }
}
