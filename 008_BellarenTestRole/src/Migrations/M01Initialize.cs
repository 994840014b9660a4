/*
 * First schema migration, registered as version 1, which creates the TestEntity and TestEntity5
 * tables with string keys, owner and date columns and nullable lock-tracking columns.
 */
using System;
using FluentMigrator;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Migrations;
using BELLAREN.Data.Core;
using BELLAREN.Data.Core;

namespace BellarenTestRole.Migrations
{
    [Migration(1)]
    public class M01Initialize : Migration
    {
        private readonly IContainerScope _scope;
        private readonly IMigrationContext _migrationContext;

        /// <summary>
        /// Both dependencies are supplied through the constructor and kept in read-only fields.
        /// </summary>
        public M01Initialize(IContainerScope scope, IMigrationContext migrationContext)
        {
            _scope = scope;
            _migrationContext = migrationContext;
        }
        public override void Up()
        {
            // Id, owner and creation date are required; Atr1 and the four LockTransaction columns
            // may be null, so a row can be inserted without lock data.
            Create.Table("TestEntity")
            .WithColumn("Id").AsString(50).PrimaryKey()
            .WithColumn("IdPodmiotWlascicielBiznesowy").AsString(50).NotNullable()
            .WithColumn("DataUtworzenia").AsDateTime().NotNullable()
            .WithColumn("Atr1").AsString(64).Nullable()
            .WithColumn("LockTransactionDomainId").AsString(50).Nullable()
            .WithColumn("LockTransactionDate").AsDateTime().Nullable()
            .WithColumn("LockTransactionId").AsString(50).Nullable()
            .WithColumn("LockTransactionShadowCopy").AsString(16).Nullable();
            
            // Same layout as TestEntity plus two more required date columns, DataUtworzenia2 and
            // DataUtworzenia5.
            Create.Table("TestEntity5")
            .WithColumn("Id").AsString(50).PrimaryKey()
            .WithColumn("IdPodmiotWlascicielBiznesowy").AsString(50).NotNullable()
            .WithColumn("DataUtworzenia").AsDateTime().NotNullable()
            .WithColumn("DataUtworzenia2").AsDateTime().NotNullable()
            .WithColumn("DataUtworzenia5").AsDateTime().NotNullable()
            .WithColumn("Atr1").AsString(64).Nullable()
            .WithColumn("LockTransactionDomainId").AsString(50).Nullable()
            .WithColumn("LockTransactionDate").AsDateTime().Nullable()
            .WithColumn("LockTransactionId").AsString(50).Nullable()
            .WithColumn("LockTransactionShadowCopy").AsString(16).Nullable();
        }

        /// <summary>
        /// Has no steps, so rolling back version 1 leaves both tables in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
