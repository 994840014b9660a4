/// <summary>
/// Builds an IResultWriter from a resultType that is passed as object.
/// </summary>
internal interface IResultFactory
{
	IResultWriter CreateResultWrapper(object resultType);
}
