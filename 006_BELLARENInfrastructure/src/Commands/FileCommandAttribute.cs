/*
 * Marker attribute for command classes; it carries no data, so only its presence matters.
 */
namespace BELLAREN.Infrastructure.Commands;

[System.AttributeUsage(System.AttributeTargets.Class)]
public class FileCommandAttribute : System.Attribute
{
}
