/*
 * Prints a menu, reads one console line and runs one of four modes chosen by comparing that line
 * with resource strings. Three modes take paths from args and delete a set of side files derived
 * from a base path. They then open five appending writers on the static Log2 class, run a
 * conversion step and close the writers. The fourth mode runs a series of per-object-type checks
 * through mc.ghb and adds up their results. Log2's writers and Prefix are static, so each mode
 * assigns them before its conversion calls. A line that matches no resource string does nothing.
 */
using System;
using System.IO;
using System.Text;

internal sealed class ConverterProgram
{
	public ConverterProgram()
	{
	}

	/// <summary>
	/// The first and fourth modes read args[0] and args[1], so they need at least two entries; the
	/// second reads only args[0], and the checks use no arguments.
	/// </summary>
	private static void Run(string[] args)
	{
		Console.WriteLine(StringResources.GetString(922879046));
		Console.WriteLine(StringResources.GetString(922879009));
		Console.WriteLine(StringResources.GetString(922878968));
		Console.WriteLine(StringResources.GetString(922878934));
		Console.WriteLine(StringResources.GetString(922878894));
		string choice = Console.ReadLine();
		// String == compares contents ordinally, so the typed line must match the resource text
		// exactly, including case and spaces.
		if (choice == StringResources.GetString(923159821))
		{
			string inputPath = args[0];
			WriteContext context = new WriteContext();
			FontFile font = new FontFile();
			string outputPath = args[1];
			Log2.Prefix = outputPath;
			// basePath is the output file's directory and its name without extension, joined by a
			// resource string; for an output out/model.ext the two parts are out and model.
			string basePath = System.IO.Path.GetDirectoryName(Log2.Prefix) + StringResources.GetString(923154426) + System.IO.Path.GetFileNameWithoutExtension(Log2.Prefix);
			// Earlier side files are deleted first because the writers below open in append mode
			// and would otherwise add to old content.
			ConverterProgram.DeleteOutputFiles(basePath);
			Log2.LogWriter2 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878870), true);
			Log2.LogWriter3 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878845), true);
			Log2.LogWriter4 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878819), true);
			Log2.LogWriter5 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878792), true);
			Log2.LogWriter6 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878765), true);
			// status decides below whether the emit step runs; the output file is reset whatever
			// its value.
			int status = ObjectFactory.nae(inputPath, font);
			if (!string.IsNullOrEmpty(Log2.Prefix))
			{
				// The output file is deleted and then recreated empty, by opening it in Append
				// mode and closing the stream at once, so LogWriter1 later starts from an empty
				// file.
				if (System.IO.File.Exists(Log2.Prefix))
				{
					System.IO.File.Delete(Log2.Prefix);
				}
				context.vwk = new System.IO.FileStream(Log2.Prefix, System.IO.FileMode.Append);
				context.vwk.Close();
			}
			// Only a status below 128 leads to emitting; for 128 or more this branch ends after
			// resetting the output file.
			if (status < 128)
			{
				// The chained assignment gives vwl and vwm the same CharMap value.
				context.vwl = (context.vwm = font.CharMap.dje_zSSJR9MXT_ejd);
				Console.OutputEncoding = Encoding.UTF8;
				context.vwn = font.CharMap.dje_z9TNPURPVUR7EZT8JDZFWZ_ejd;
				// LogWriter1 appends UTF-8 text to the output path that was emptied above,
				// matching the console encoding set just before.
				Log2.LogWriter1 = new System.IO.StreamWriter(Log2.Prefix, true, Encoding.UTF8);
				Emitter.mou(context, font);
				Log2.LogWriter1.Close();
				Log2.LogWriter2.Close();
				Log2.LogWriter3.Close();
				Log2.LogWriter4.Close();
				Log2.LogWriter5.Close();
				Log2.LogWriter6.Close();
				Console.WriteLine(StringResources.GetString(922878741));
			}
		}
		else if (choice == StringResources.GetString(923151892))
		{
			// This mode derives the base path from the input path in args[0] rather than from an
			// output path, and it opens the writers with a different set of suffixes.
			string basePath = System.IO.Path.GetDirectoryName(args[0]) + StringResources.GetString(923154426) + System.IO.Path.GetFileNameWithoutExtension(args[0]);
			ConverterProgram.DeleteOutputFiles(basePath);
			Log2.LogWriter2 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878700), true);
			Log2.LogWriter3 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878673), true);
			Log2.LogWriter4 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878645), true);
			Log2.LogWriter5 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878616), true);
			Log2.LogWriter6 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878587), true);
			// CommandLine.Convert receives the whole argument array together with its length.
			CommandLine.Convert(args.Length, args);
			// Every writer is flushed before any of them is closed.
			Log2.LogWriter2.Flush();
			Log2.LogWriter3.Flush();
			Log2.LogWriter4.Flush();
			Log2.LogWriter5.Flush();
			Log2.LogWriter6.Flush();
			Log2.LogWriter2.Close();
			Log2.LogWriter3.Close();
			Log2.LogWriter4.Close();
			Log2.LogWriter5.Close();
			Log2.LogWriter6.Close();
			Console.WriteLine(StringResources.GetString(922878561));
		}
		else if (choice == StringResources.GetString(923151884))
		{
			int cleanCount = 0;
			int flags = 0;
			int failures = 0;
			// Two environment variables are read. Only the second sets the expected count, and a
			// non-numeric value in either one makes int.Parse throw a FormatException.
			string firstSetting = Environment.GetEnvironmentVariable(StringResources.GetString(922878517));
			string expectedSetting = Environment.GetEnvironmentVariable(StringResources.GetString(922878496));
			if (!string.IsNullOrEmpty(firstSetting))
			{
				int.Parse(firstSetting);
			}
			// expected defaults to 0 when its variable is unset or empty.
			int expected;
			if (!string.IsNullOrEmpty(expectedSetting))
			{
				expected = int.Parse(expectedSetting);
			}
			else
			{
				expected = 0;
			}
			// failures is a running total of mc.ghb results, and cleanCount rises only while that
			// total is still zero. For example, if the third call returns 1, cleanCount stops at 2
			// for every later call.
			failures += mc.ghb(ObjectType.DWG_TYPE_LINE, StringResources.GetString(922878475), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_TEXT, StringResources.GetString(922878455), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_CIRCLE, StringResources.GetString(922878435), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_ARC, StringResources.GetString(922878413), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_LWPOLYLINE, StringResources.GetString(922878394), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_POLYLINE_2D, StringResources.GetString(922878371), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_POLYLINE_3D, StringResources.GetString(922878351), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_POLYLINE_MESH, StringResources.GetString(922878331), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_POLYLINE_PFACE, StringResources.GetString(922878310), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_SPLINE, StringResources.GetString(922878289), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_INSERT, StringResources.GetString(922878267), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_MINSERT, StringResources.GetString(922878245), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			// The ATTRIB check runs only when expected equals the clean count so far, or is -1.
			// With all twelve earlier checks clean that count is 12; with the default expected of
			// 0, it matches only when the first check already failed.
			if (expected == cleanCount || expected == -1)
			{
				failures += mc.ghb(ObjectType.DWG_TYPE_ATTRIB, StringResources.GetString(922878222), flags);
				if (failures == 0)
				{
					cleanCount++;
				}
			}
			else
			{
				// Otherwise the skip is logged, and the dimension and later checks still run.
				TextUtilities.LogInfo(StringResources.GetString(922878200));
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_DIMENSION_ALIGNED, StringResources.GetString(922878163), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_DIMENSION_ANG2LN, StringResources.GetString(922878141), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_DIMENSION_ANG3PT, StringResources.GetString(922878119), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_DIMENSION_DIAMETER, StringResources.GetString(922878097), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_DIMENSION_ORDINATE, StringResources.GetString(922878075), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_DIMENSION_RADIUS, StringResources.GetString(922878053), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_DIMENSION_LINEAR, StringResources.GetString(922878031), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_POINT, StringResources.GetString(922878009), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE__3DFACE, StringResources.GetString(922877988), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_VIEWPORT, StringResources.GetString(922877966), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_ELLIPSE, StringResources.GetString(922894326), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_OLE2FRAME, StringResources.GetString(922894303), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_MTEXT, StringResources.GetString(922894278), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_LEADER, StringResources.GetString(922894257), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
			failures += mc.ghb(ObjectType.DWG_TYPE_HATCH, StringResources.GetString(922894235), flags);
			if (failures == 0)
			{
				cleanCount++;
			}
		}
		else if (choice == StringResources.GetString(923151876))
		{
			// Repeats the first mode's setup, but after ObjectFactory.nae reads the input it calls
			// ObjectFactory.nbi with the output path instead of emitting through Emitter.
			FontFile font = new FontFile();
			string inputPath = args[0];
			Log2.Prefix = args[1];
			string basePath = System.IO.Path.GetDirectoryName(Log2.Prefix) + StringResources.GetString(923154426) + System.IO.Path.GetFileNameWithoutExtension(Log2.Prefix);
			ConverterProgram.DeleteOutputFiles(basePath);
			Log2.LogWriter2 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878870), true);
			Log2.LogWriter3 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878845), true);
			Log2.LogWriter4 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878819), true);
			Log2.LogWriter5 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878792), true);
			Log2.LogWriter6 = new System.IO.StreamWriter(basePath + StringResources.GetString(922878765), true);
			ObjectFactory.nae(inputPath, font);
			ObjectFactory.nbi(args[1], font);
			Log2.LogWriter2.Close();
			Log2.LogWriter3.Close();
			Log2.LogWriter4.Close();
			Log2.LogWriter5.Close();
			Log2.LogWriter6.Close();
			Console.WriteLine(StringResources.GetString(922878561));
		}
	}

	/// <summary>
	/// Deletes each of five files named basePath plus a resource suffix when that file exists;
	/// missing files are skipped without error.
	/// </summary>
	public static void DeleteOutputFiles(string basePath)
	{
		string[] suffixes = new string[5];
		suffixes[0] = StringResources.GetString(922894214);
		suffixes[1] = StringResources.GetString(922894194);
		suffixes[2] = StringResources.GetString(922894173);
		suffixes[3] = StringResources.GetString(922894151);
		suffixes[4] = StringResources.GetString(922894129);
		for (int i = 0; i < suffixes.Length; i++)
		{
			string suffix = suffixes[i];
			if (!string.IsNullOrEmpty(basePath + suffix) && System.IO.File.Exists(basePath + suffix))
			{
				System.IO.File.Delete(basePath + suffix);
			}
		}
	}
}
