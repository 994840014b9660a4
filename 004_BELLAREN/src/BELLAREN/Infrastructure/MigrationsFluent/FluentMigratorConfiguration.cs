/*
 * Carries the migration command timeout in seconds; DatabaseMigrator maps null or negative to 300
 * seconds and zero to TimeSpan.Zero.
 */
using System.Diagnostics.CodeAnalysis;

namespace BELLAREN.Infrastructure.MigrationsFluent
{
    [ExcludeFromCodeCoverage]
	public class FluentMigratorConfiguration
	{
		private int? fluentMigratorCommandTimeout = null;
		public int? FluentMigratorCommandTimeout
		{
			get { return fluentMigratorCommandTimeout; }
			set { fluentMigratorCommandTimeout = value; }
		}
	}
}
