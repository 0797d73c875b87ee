/*
 * Provides console entry points: three print helpers write looked-up text, and Run turns the
 * arguments into a load followed by a write. Run takes args[1] as an input path and opens it into
 * a StreamCursor whose Offset is set to the stream length. When AppConfig.pef is 0, it picks a
 * branch by comparing the path and a version string with looked-up values. Only the first branch
 * calls Loader.Load with the DecodeState. Every pef-0 path then passes that state to
 * Converter2.WriteFile for args[0].
 */
using System;
using devDept.Eyeshot;
using System.Text;
using System.IO;
using devDept.Eyeshot.Entities;
using System.Drawing.Design;
using devDept;
using devDept.Geometry;

sealed class CommandLine
{
   public CommandLine()
    {

    }
   /// <summary>
   /// Copied into the new DecodeState's yyg at the start of each Run; starts at 1.
   /// </summary>
   private static int verbosity = 1;

   /// <summary>
   /// Returns 1 after writing, as PrintVersion does, while PrintUsage returns 0.
   /// </summary>
   public static int PrintHeader()
   {
      Console.WriteLine(StringLookup.GetString(1159970299),StringLookup.GetString(1159969869));
      return 1;
   }

   public static int PrintVersion()
   {
      Console.WriteLine(StringLookup.GetString(1159969859),AppConfig.pei);
      return 1;
   }

   /// <summary>
   /// AppConfig.pdu selects the usage text: exactly 1 chooses the first set of lines and any other
   /// value chooses the second.
   /// </summary>
   public static int PrintUsage()
   {
      Console.Write(StringLookup.GetString(1159969903));
      Console.Write(StringLookup.GetString(1159969943));
      if (AppConfig.pdu == 1)
      {
         Console.Write(StringLookup.GetString(1159970024));
         Console.Write(StringLookup.GetString(1159969565));
         Console.Write(StringLookup.GetString(1159969608));
         Console.Write(StringLookup.GetString(1159969642));
         Console.Write(StringLookup.GetString(1159969688));
         Console.Write(StringLookup.GetString(1159969716));
         Console.Write(StringLookup.GetString(1159969776));
         Console.Write(StringLookup.GetString(1159969315));
         Console.Write(StringLookup.GetString(1159969400));
         Console.Write(StringLookup.GetString(1159969428));
         Console.Write(StringLookup.GetString(1159969496));
         Console.Write(StringLookup.GetString(1159969054));
      }
      else
      {
         Console.Write(StringLookup.GetString(1159969109));
         Console.Write(StringLookup.GetString(1159969140));
         Console.Write(StringLookup.GetString(1159969169));
         Console.Write(StringLookup.GetString(1159969230));
         Console.Write(StringLookup.GetString(1159969279));
         Console.Write(StringLookup.GetString(1159968790));
         Console.Write(StringLookup.GetString(1159968877));
         Console.Write(StringLookup.GetString(1159968905));
         Console.Write(StringLookup.GetString(1159968961));
         Console.Write(StringLookup.GetString(1159969005));
         Console.Write(StringLookup.GetString(1159968515));
         Console.Write(StringLookup.GetString(1159968563));
      }

      return 0;
   }

   /// <summary>
   /// When a path is given, the file is opened and Offset is set to the stream length. args[0] is
   /// always passed to WriteFile, so args must not be empty.
   /// </summary>
   public static int Run(int argCount,string[] args)
   {
      string path;
      var version = string.Empty;
      path = string.Empty;
      var cursor = new StreamCursor();
      // Arguments are read from position 1, so argCount must count args[0] as well; with argCount
      // 1 or less no path is read and no file is opened.
      int index = 1;
      Schema.SchemaCursor position;
      position = default(Schema.SchemaCursor);
      new Schema();

      if (index < argCount)
      {
         path = args[index].ToString();

         if (version != string.Empty && version != null && AppConfig.pef == 1)
         {
            if (path.Contains(StringLookup.GetString(1159968695)) || path.Contains(StringLookup.GetString(1159968715)))
            {
               version = StringLookup.GetString(1159859949);
            }
            else if (path.Contains(StringLookup.GetString(1159968735)) || path.Contains(StringLookup.GetString(1159968723)))
            {
               version = StringLookup.GetString(1159968743);
            }
            else if (path.Contains(StringLookup.GetString(1159968762)) || path.Contains(StringLookup.GetString(1159968269)))
            {
               version = StringLookup.GetString(1159968256);
            }
         }
      }

      var state = new DecodeState();
      state.yyg = verbosity;

      // The stream stays open after this block; of the pef-0 branches below, only the last one
      // closes it here.
      if (path != string.Empty && path != null)
      {
         cursor.Stream = File.OpenRead(path);
         cursor.Offset = cursor.Stream.Length;
      }

      // string.CompareTo is a culture-sensitive ordering, so each test means that the value sorts
      // after the looked-up text, not that the two are equal. When pef is not 0, Run skips loading
      // and writing and still returns 0.
      if (AppConfig.pef == 0)
      {
         if (version != string.Empty && version != null && version.CompareTo(StringLookup.GetString(1159859949)) > 0 || path != string.Empty && path != null && path.CompareTo(StringLookup.GetString(1159968695)) > 0)
         {
            Loader.Load(cursor,state);
         }
         else if (version != string.Empty && version != null && version.CompareTo(StringLookup.GetString(1159968743)) > 0 || path != string.Empty && path != null && version.CompareTo(StringLookup.GetString(1159968743)) > 0)
         {
         }
         else if (version != string.Empty && version != null && version.CompareTo(StringLookup.GetString(1159968256)) > 0 || path != string.Empty && path != null && path.CompareTo(StringLookup.GetString(1159968762)) > 0)
         {
         }
         else if (path != string.Empty && path != null)
         {
            cursor.Stream.Close();
         }

         // Runs after whichever branch was taken above, including when no path was given.
         var fileName = args[0].ToString();
         var converter = new Converter2();
         converter.WriteFile(fileName,state);

      }

      // Returns 0 whether or not anything was loaded or written.
      return 0;
   }
}
