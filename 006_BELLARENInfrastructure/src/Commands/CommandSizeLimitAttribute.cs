/*
 * Class-level attribute carrying a numeric command size limit; the constructor stores the value
 * without checking its range.
 */
namespace BELLAREN.Infrastructure.Commands;

[System.AttributeUsage(System.AttributeTargets.Class)]
public class CommandSizeLimitAttribute : System.Attribute
{
    public long Limit { get; }

    public CommandSizeLimitAttribute(long limit)
    {
        Limit = limit;
    }
}
