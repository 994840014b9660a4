/*
 * Enumerations for building queries: sort direction, column comparison operators, and whether
 * conditions join with OR or AND.
 */
namespace BELLAREN.Data.Core;

public enum DataQuerySortType
{
    ASC,
    DESC
}

public enum DataQueryColumnValueType
{
    NOT_LIKE,
    LIKE,
    ILIKE,
    GT,
    LT,
    EQ,
    GE,
    LE,
    NEQ,
    IN,
    NULL,
    NOT_NULL
}

public enum DataQueryJoin
{
    OR,
    AND
}
