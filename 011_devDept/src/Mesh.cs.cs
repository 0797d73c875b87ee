/*
 * Normalizes and combines file-system paths, and forwards resource lookups and type loading to an
 * invoker over a resource stream. Normalization either throws or reports failure, depending on the
 * caller's flag.
 */
using System;
using System.IO;
using System.Linq;
using devDept;
internal sealed class PathHelper
{
	private static readonly char[] separators = new char[2] { '/', '\\' };
	internal static string NormalizePath(string path, bool Exception)
	{
		string path2 = path;
		// If GetFullPath fails, path2 is never reassigned, so a non-throwing failure returns the
		// input unchanged.
		TryNormalizePath(ref path2, Exception);
		return path2;
	}
	internal static bool TryNormalizePath(ref string path, bool Exception)
	{
		bool success = true;
		try
		{
			path = System.IO.Path.GetFullPath(path);
		}
		catch
		{
			if (Exception)
			{
				throw new devDept.Eyeshot.EyeshotException(StringResources.GetString(923205952) + path);
			}
			success = false;
		}
		return success;
	}
	/// <summary>
	/// Every argument is split on both '/' and '\' before combining, so aux "root" with args
	/// {"a/b", "c"} becomes Combine("root", "a", "b", "c").
	/// </summary>
	internal static string CombinePaths(string aux, string[] args)
	{
		return System.IO.Path.Combine(new string[1] { aux }.Concat(from j in args.Select((string j) => j.Split(separators))
			from i in j
			select i).ToArray());
	}
}
internal static partial class ResourceLoader
{
	public static string InvokeLookup(string name)
	{
		return (string)ResourceHelper.GetInvoker().Invoke(ResourceHelper.GetResourceStream(), "#K\"<ma2Z(\"", new object[1] { name });
	}
	/// <summary>
	/// args[1] is the slot for the error.
	/// </summary>
	public static bool TryLoad(System.Type type, out Exception error)
	{
		object[] args = new object[2] { type, null };
		CacheSlots invoker = ResourceHelper.GetInvoker();
		System.IO.Stream stream = ResourceHelper.GetResourceStream();
		try
		{
			return (bool)invoker.Invoke(stream, "f##8=a2Z(-", args);
		}
		finally
		{
			// This runs in finally, so error is assigned from args[1] even when Invoke throws.
			error = (Exception)args[1];
		}
	}
}
