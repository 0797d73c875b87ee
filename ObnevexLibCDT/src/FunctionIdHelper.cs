/*
 * Looks up a function's display name. At construction it reflects once over FunctionID's public
 * static string constants and stores each one's FunctionIdAttribute by value.
 */
using System.Reflection;

namespace Obnevex.LibCDT;

public class FunctionIdHelper
{
	private Dictionary<string, FunctionIdAttribute?> _attributes = new();
    public FunctionIdHelper()
    {
		var fields = typeof(FunctionID).GetFields(BindingFlags.Public | BindingFlags.Static);
		foreach (FieldInfo field in fields)
		{
			if (field.FieldType == typeof(String))
			{
				string? id = (string?)field.GetRawConstantValue();
				// Two constants sharing one value would make Add throw here.
				if (id is not null)
					_attributes.Add(id, field.GetCustomAttribute<FunctionIdAttribute>());
			}
		}
    }

    public string? GetFunctionName(string functionID)
	{
		// An unknown ID and a constant without the attribute both yield null.
		_attributes.TryGetValue(functionID, out var attribute);
		
		return attribute?.Name;
	}

}
