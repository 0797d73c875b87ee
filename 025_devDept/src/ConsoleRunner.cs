/*
 * Console entry point that reads a menu choice and runs one of two jobs. The first choice converts
 * args[0] with Converter2 into a fresh args[1] file through FieldWriter. The second opens five
 * appending log writers beside args[0] and hands all arguments to CommandLine.Run. Both jobs first
 * call DeleteOutputFiles, because every writer appends.
 */
using System;
using System.IO;

internal sealed class ConsoleRunner
{
    public static string EmptyText = string.Empty;

    /// <summary>
    /// Asks for a choice on the console and runs the matching conversion.
    /// </summary>
    /// <param name="args">The input file and, for the first choice, the output file</param>
    private static void Main(string[] args)
    {
        Console.WriteLine(StringLookup.GetString(1159870348));
        Console.WriteLine(StringLookup.GetString(1159870377));
        Console.WriteLine(StringLookup.GetString(1159870402));

        string userChoice = Console.ReadLine();

        // This branch reads args[0] and args[1], so args must hold at least two entries.
        if (userChoice == StringLookup.GetString(1159773215))
        {
            StreamCursor cursor = new StreamCursor();
            DecodeState state = new DecodeState();
            string inputFile = args[0];
            RunOptions.OutputPath = args[1];
            // Clears the suffixed files that sit beside the output path, using its directory plus
            // a separator string plus its extension-less name.
            DeleteOutputFiles(Path.GetDirectoryName(RunOptions.OutputPath) + StringLookup.GetString(1159787804) + Path.GetFileNameWithoutExtension(RunOptions.OutputPath));
            int result = Converter2.Convert(inputFile, state);

            if (!string.IsNullOrEmpty(RunOptions.OutputPath))
            {
                // Deletes any old output and recreates it empty, since opening a FileStream with
                // FileMode.Append creates the file; it is closed at once.
                if (File.Exists(RunOptions.OutputPath))
                    File.Delete(RunOptions.OutputPath);

                cursor.Stream = new FileStream(RunOptions.OutputPath, FileMode.Append);
                cursor.Stream.Close();
            }

            // A result of 128 or more stops here, leaving the output file empty and printing no
            // completion message.
            if (result >= 128)
                return;

            // Both cursor nodes start at the head of the tree that the conversion filled.
            cursor.LeftNode = cursor.RightNode = state.Tree.Head;
            RunOptions.OutputWriter = new StreamWriter(RunOptions.OutputPath, true);
            FieldWriter.Write(cursor, state);
            RunOptions.OutputWriter.Close();
            Console.WriteLine(StringLookup.GetString(1159870442));
            return;
        }

        // Any input other than the two known choices ends the program without output.
        if (userChoice != StringLookup.GetString(1159831310))
            return;

        // The base path is args[0]'s directory plus a separator string plus its extension-less
        // name; the five writers below add their own suffixes to it.
        string basePath = Path.GetDirectoryName(args[0].ToString()) + StringLookup.GetString(1159787804) + Path.GetFileNameWithoutExtension(args[0].ToString());
        DeleteOutputFiles(basePath);

        RunOptions.SummaryWriter = new StreamWriter(basePath + StringLookup.GetString(1159869955), true);
        RunOptions.DetailWriter = new StreamWriter(basePath + StringLookup.GetString(1159869990), true);
        RunOptions.WarningWriter = new StreamWriter(basePath + StringLookup.GetString(1159870026), true);
        RunOptions.ErrorWriter = new StreamWriter(basePath + StringLookup.GetString(1159870063), true);
        RunOptions.TraceWriter = new StreamWriter(basePath + StringLookup.GetString(1159870092), true);

        CommandLine.Run(args.Length, args);

        // Flushes all writers before closing them, so log output written by CommandLine.Run
        // reaches disk.
        RunOptions.SummaryWriter.Flush();
        RunOptions.DetailWriter.Flush();
        RunOptions.WarningWriter.Flush();
        RunOptions.ErrorWriter.Flush();
        RunOptions.TraceWriter.Flush();

        RunOptions.SummaryWriter.Close();
        RunOptions.DetailWriter.Close();
        RunOptions.WarningWriter.Close();
        RunOptions.ErrorWriter.Close();
        RunOptions.TraceWriter.Close();

        Console.WriteLine(StringLookup.GetString(1159870102));
    }

    /// <summary>
    /// Deletes the output files that share the given base path.
    /// </summary>
    /// <param name="basePath">The path without extension</param>
    public static void DeleteOutputFiles(string basePath)
    {
        string[] suffixes = new string[]
        {
            StringLookup.GetString(1159870154),
            StringLookup.GetString(1159870166),
            StringLookup.GetString(1159870179),
            StringLookup.GetString(1159869705),
            StringLookup.GetString(1159869719)
        };

        for (int i = 0; i < suffixes.Length; i++)
        {
            // Deletes only files that exist, so missing ones are skipped without error.
            if (!string.IsNullOrEmpty(basePath + suffixes[i]) && File.Exists(basePath + suffixes[i]))
                File.Delete(basePath + suffixes[i]);
        }
    }
}
