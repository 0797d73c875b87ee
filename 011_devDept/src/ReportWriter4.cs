/*
 * Writes section banners built from string resources and the two names. One overload writes to a
 * file and the console; the other writes to the console, using TextTable.xym.
 */
using System;
using System.IO;

internal static class ReportWriter4
{
	public static void WriteSection(StreamWriter file, string type_name, string pid_name, int entityId)
	{
		// Reading Length throws on a null name before anything is written.
		_ = type_name.Length;
		_ = pid_name.Length;
		string text = StringResources.GetString(922883139) + type_name + StringResources.GetString(923154578) + pid_name + StringResources.GetString(922883086);
		file.Write(text + StringResources.GetString(923156690));
		Console.WriteLine(text);
	}

	public static void WriteSection(string type_name, string pid_name, int entityId)
	{
		_ = type_name.Length;
		_ = pid_name.Length;
		string empty = string.Empty;
		Console.WriteLine(StringResources.GetString(922883032));
		Console.WriteLine(StringResources.GetString(922882993));
		TextTable.xym(empty, 0, entityId, StringResources.GetString(923162135));
		Console.WriteLine(StringResources.GetString(922883032));
	}
}
