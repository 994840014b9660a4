/*
 * An IModelNhMapping implementation with no members of its own.
 */
using BELLAREN.DataNh.Core;

namespace BellarenTestRole.NhRepo
{
    internal class NhTestMappings : IModelNhMapping
    {

    }
}
