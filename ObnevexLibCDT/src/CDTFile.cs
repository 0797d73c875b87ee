using Obnevex.LibCDT.Components;
using Obnevex.LibCDT.Exceptions;
using Obnevex.LibCDT.Operations;

namespace Obnevex.LibCDT;

/// <summary>
/// A whole CDT file: the components and operations of its lines, each read and written by its own
/// class, chosen by the line's function id.
/// </summary>
public class CDTFile
{
	private readonly CDTList<IComponent> _components = new();

	/// <summary>
	/// Operations at the top level of the file, in file order.
	/// </summary>
	public CDTList<IOperation> Operations { get; } = new();

	/// <summary>
	/// Every component, with the ones held by subassemblies and multi-studs after their holder.
	/// </summary>
	public IEnumerable<IComponent> AllComponents => Flatten(_components);

	/// <summary>
	/// The top-level operations followed by those held by components.
	/// </summary>
	public IEnumerable<IOperation> AllOperations => Operations.Concat(AllComponents.SelectMany(x => x.Operations));

	private static IEnumerable<IComponent> Flatten(IEnumerable<IComponent> components)
	{
		foreach (var component in components)
		{
			yield return component;
			if (component is ISubComponent sub)
			{
				foreach (var inner in Flatten(sub.Components))
					yield return inner;
			}
		}
	}

	/// <summary>
	/// Reads the stream to its end and leaves it open. Blank lines are skipped; an unknown function
	/// id or a line its class cannot read throws CdtFileParseException with the line number where
	/// that element starts.
	/// </summary>
	public static CDTFile Parse(Stream stream)
	{
		using var textReader = new StreamReader(stream, leaveOpen: true);
		var reader = new CDTFileReader(textReader);
		var components = ReflectionTools.GetComponentClasses();
		var operations = ReflectionTools.GetOperations();
		var file = new CDTFile();

		string? line;
		while ((line = reader.PeekLine()) != null)
		{
			if (string.IsNullOrWhiteSpace(line))
			{
				reader.ReadLine();
				continue;
			}

			int lineNumber = reader.LineNumber + 1;
			try
			{
				string functionId = line.GetFunctionId();
				if (components.TryGetValue(functionId, out var componentType))
				{
					var component = (IComponent)Activator.CreateInstance(componentType)!;
					component.Parse(reader);
					file._components.Add(component);
				}
				else if (operations.TryGetValue(functionId, out var operationType))
				{
					var operation = (IOperation)Activator.CreateInstance(operationType)!;
					operation.Parse(reader);
					file.Operations.Add(operation);
				}
				else
				{
					throw new CdtFileParseException($"Unknown function id '{functionId}'.", lineNumber, new KeyNotFoundException(functionId));
				}
			}
			catch (Exception e) when (e is not CdtFileParseException)
			{
				throw new CdtFileParseException($"Could not parse line {lineNumber}: {e.Message}", lineNumber, e);
			}
		}

		return file;
	}

	/// <summary>
	/// Writes the components, then the operations, each through its own Write.
	/// </summary>
	public void Write(ICDTWriter writer)
	{
		foreach (var component in _components)
			component.Write(writer);
		foreach (var operation in Operations)
			operation.Write(writer);
	}
}
