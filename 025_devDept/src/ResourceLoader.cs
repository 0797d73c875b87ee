/*
 * Loads a resource by invoking a named member through EventLogger; found is read back from the
 * argument array in finally, even when the call throws.
 */
using System.IO;

internal static partial class ResourceLoader
{
	internal static Resource LoadResource(string name, out bool found)
	{
		found = false;
		object[] args = new object[2];
		args[0] = name;
		args[1] = found;

		EventLogger invoker = EventLogger.GetInstance();
		Stream stream = EventLogger.GetTarget();

		try
		{
			return (Resource)invoker.Invoke(stream, "ej)Sh779Yl", args);
		}
		finally
		{
			found = (bool)args[1];
		}
	}
}
