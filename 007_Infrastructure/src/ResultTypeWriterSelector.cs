/*
 * Chooses the writer for a result by its exact runtime type. Duplicate type registrations are
 * rejected at construction, and anything unmatched goes to the default object writer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Configuration;

internal class ResultTypeWriterSelector : IResultFactory, IConfigurationStartupValidation
{
	private readonly IObjectResultWriter defaultWriter;
	private readonly Dictionary<System.Type, IResultWriter> resultWritersByType;

	public ResultTypeWriterSelector(
		IList<IResultWriter> writers,
		IObjectResultWriter defaultWriter)
	{
		ValidateDuplicates(writers);

		this.defaultWriter = defaultWriter;
		this.resultWritersByType = CreateResultWritersByType(writers);
	}

	/// <inheritdoc />
	public IResultWriter CreateResultWrapper(object result)
	{
		// The loop body runs at most once. A null result gets the default writer, and so does one
		// whose exact type is unregistered, including a subclass of a registered type; for
		// example, CommandFileResult maps to the writer that declares that type.
		while (result != null)
		{
			if (this.resultWritersByType.TryGetValue(result.GetType(), out var t))
			{
				return t;
			}

			break;
		}

		return this.defaultWriter;
	}

	/// <inheritdoc />
	public Task ValidateOnStart()
	{
		return Task.CompletedTask;
	}

	private static Dictionary<System.Type, IResultWriter> CreateResultWritersByType(IEnumerable<IResultWriter> writers)
	{
		return writers.ToDictionary(x => x.ResultType, x => x);
	}

	private static void ValidateDuplicates(IList<IResultWriter> x)
	{
		// Grouping by ResultType finds every type claimed by more than one writer, so the error
		// lists all of them at once.
		var duplicatesByResultType = x
			.GroupBy(x => x.ResultType)
			.Where(x => x.Count() > 1)
			.ToList();

		if (duplicatesByResultType.Count == 0)
		{
			return;
		}

		var errorMessage = "Detected more than one writer for result type." + Environment.NewLine;

		foreach (var grouping in duplicatesByResultType)
		{
			errorMessage += $"ResultType: {grouping.Key}, " +
							"Writers: " + string.Join(", ", grouping) + Environment.NewLine;
		}

		throw new InvalidConfigurationException(errorMessage);
	}
}
