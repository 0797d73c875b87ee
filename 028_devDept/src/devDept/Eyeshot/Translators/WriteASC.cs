/*
 * Writes a FastPointCloud as ASCII text with one line per point: x, y and z joined by the chosen
 * separator, plus three colour values when the cloud has a colour array. Both constructors put the
 * cloud into the WriteParams entity list and keep it for writing. DoWork initializes and then runs
 * DoWork2, which writes through a StreamWriter on the given stream or on a newly created file.
 * Progress is reported per point, and cancellation ends the write early. Errors are logged and
 * rethrown as EyeshotException, and the stream is always closed.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Writes an ASCII ASC file containing the attributes of a PointCloud.
	/// </summary>
	public class WriteASC:WriteFileAsync
	{
		/// <summary>
		/// Coordinates are read from this cloud's flat PointArray, three entries per point.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		readonly FastPointCloud pc;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		readonly char separator;

		/// <summary>
		/// Initializes new instance of WriteASC class.
		/// </summary>
		public WriteASC(FastPointCloud fastPointCloud, string fileName,char separator=' '):base(new WriteParams(new List<Entity>{fastPointCloud}, null, null, false), fileName)
		{
			pc = fastPointCloud;
			this.separator = separator;
		}

		/// <summary>
		/// Initializes new instance of WriteASC class.
		/// </summary>
		public WriteASC(FastPointCloud fastPointCloud, Stream stream, char separator = ' ') : base(new WriteParams(new List<Entity> { fastPointCloud }, null, null, false), stream)
		{
			pc = fastPointCloud;
			this.separator = separator;
		}

		/// <inheritdoc />
		public static new supportedLinearUnitsType SupportedLinearUnitsType { get { return supportedLinearUnitsType.None; } }

		/// <summary>
		/// Performs the work of serializing the model to ASC format.
		/// </summary>
		public override void DoWork(BackgroundWorker worker,DoWorkEventArgs doWorkEventArgs)
		{
			InitializeDoWork();
			DoWork2(worker, doWorkEventArgs);
		}

		private void DoWork2(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			try
			{
				// Open the file 
				TextWriter tw = new StreamWriter(Stream??File.Open(FileName, FileMode.Create,FileAccess.Write),Encoding.ASCII);
				SetWriter(tw);
	
				int initialProgress = 0;
				int totalToProcess= pc.PointArray.Length;

				// The index steps by 3 through the flat array: a PointArray of 6 entries writes
				// two lines, at i = 0 and i = 3.
				for (int i=0;i<pc.PointArray.Length;i+=3)
				{
					// Values use default ToString, so their decimal format follows the current
					// culture; with ' ' the line reads like "1 2 3".
					var text = pc.PointArray[i] + separator.ToString() + pc.PointArray[i + 1] + separator.ToString() + pc.PointArray[i + 2]; ;

					// Colour values are read at the same index i as the coordinates.
					if (pc.ColorArray != null)
						text += separator.ToString() + pc.ColorArray[i] + separator + pc.ColorArray[i + 1] + separator + pc.ColorArray[i + 2];
						
					tw.WriteLine(text);

					// On cancellation the method returns without reaching 100%, but the finally
					// block still closes the stream.
					if (!UpdateProgressAndCheckCancelled(++initialProgress, totalToProcess, ComposingText, worker, doWorkEventArgs))
						return;
				}

				// Close  
				UpdateProgressTo100(ComposingText, worker);
			}
			catch (Exception ex)
			{
				log.AppendLine(ex.Message);
				throw new EyeshotException(ex.Message);
			}
			finally
			{
				CloseStream();
			}
		}

	}
}
