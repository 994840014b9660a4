using FluentMigrator.Runner.Initialization;
using System;
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.MigrationsFluent
{
    /// <summary>
    /// Assembly and namespace migration source item
    /// </summary>
    public class AssemblyNamespaceMigrationSourceItem : IMigrationSourceItem
    {
        /// <summary>
        /// Initializes a new instance of AssemblyNamespaceMigrationSourceItem
        /// </summary>
        public AssemblyNamespaceMigrationSourceItem()
        {

        }
        /// <summary>
        /// An enumeration of all of the migration candidates from the current source.
        /// </summary>
        public IEnumerable<Type> MigrationTypeCandidates
        {
            // Returns a new, empty list on each access, so this source contributes no migrations.
            get
            {
                var items = new List<Type>();
                return items;
            }
        }
    }
}
