namespace BELLAREN.Data.Core;

/// <summary>
/// Marks repositories that write domain records.
/// </summary>
public interface ICommandRepository : IRepository
{
}

/// <summary>
/// Marks repositories that only read domain records.
/// </summary>
public interface IQueryRepository : IRepository
{
}
