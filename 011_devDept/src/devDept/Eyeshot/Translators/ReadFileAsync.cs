using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Base for the file readers run as a work unit: a subclass's DoWork parses <see cref="Stream"/>
	/// into <see cref="Entities"/> and sets <see cref="Result"/>.
	/// </summary>
	public abstract partial class ReadFileAsync : WorkUnit
	{
		/// <summary>
		/// Color given to imported objects that carry none.
		/// </summary>
		public static readonly Color DEFAULT_COLOR = Color.Gray;

		private Stream stream;
		private readonly string fileName;
		// True when the stream was opened here from fileName, so CloseStream closes it; a stream
		// passed in belongs to the caller and stays open.
		private bool ownsStream;

		/// <summary>
		/// Messages of the errors met while reading.
		/// </summary>
		protected System.Text.StringBuilder errorLog = new System.Text.StringBuilder();

		protected ReadFileAsync(Stream stream)
		{
			this.stream = stream;
		}

		protected ReadFileAsync(string fileName)
		{
			this.fileName = fileName;
		}

		private protected ReadFileAsync()
		{
		}

		/// <summary>
		/// Throws when the reader was made with neither a file path nor a stream to read.
		/// </summary>
		protected void AssertFilePathIsSet()
		{
			if (stream == null && string.IsNullOrEmpty(fileName))
				throw new EyeshotException("The reader has no file path or stream to read.");
		}

		/// <summary>
		/// Gets the path of the file read, or null when reading from a stream.
		/// </summary>
		public string FileName
		{
			get { return fileName; }
		}

		/// <summary>
		/// Gets the stream read; for a reader made from a file path it is opened on first use.
		/// </summary>
		protected Stream Stream
		{
			get
			{
				if (stream == null && fileName != null)
				{
					stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
					ownsStream = true;
				}
				return stream;
			}
		}

		/// <summary>
		/// Gets the entities read.
		/// </summary>
		public Entity[] Entities { get; protected set; }

		/// <summary>
		/// Gets whether the file was read successfully.
		/// </summary>
		public bool Result { get; protected set; }

		/// <summary>
		/// Gets or sets the progress text shown while the file is read.
		/// </summary>
		public string ReadingText { get; set; }

		/// <summary>
		/// Gets or sets the progress text shown while the content is parsed.
		/// </summary>
		public string ParsingText { get; set; }

		/// <summary>
		/// Gets or sets the progress text shown while the entities are built from the content parsed.
		/// </summary>
		public string ParsingEntitiesText { get; set; }

		/// <summary>
		/// Gets the folder of the file read, where the files it refers to are looked for; null
		/// when reading from a stream.
		/// </summary>
		protected string Path
		{
			get { return fileName == null ? null : System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(fileName)); }
		}

		/// <summary>
		/// Gets whether the reader opened its stream itself and so closes it, with the other
		/// streams it opened, in <see cref="CloseStream"/>.
		/// </summary>
		protected bool readFileCloseStream
		{
			get { return ownsStream; }
		}

		/// <summary>
		/// Gets the units this reader can convert to.
		/// </summary>
		public abstract supportedLinearUnitsType SupportedLinearUnitsType { get; }

		/// <summary>
		/// Closes the stream when it was opened from the file path.
		/// </summary>
		protected internal virtual void CloseStream()
		{
			if (ownsStream && stream != null)
			{
				stream.Dispose();
				stream = null;
				ownsStream = false;
			}
		}

		/// <summary>
		/// Reports the current step as complete.
		/// </summary>
		protected void UpdateProgressTo100(string text, BackgroundWorker worker)
		{
			UpdateProgress(100, 100, text, worker);
		}

		/// <summary>
		/// Rotates the entities read about the X axis, e.g. to turn a Y-up file into Z-up.
		/// </summary>
		public virtual void RotateEverythingAroundX(double angleInRadians = Math.PI / 2)
		{
			if (Entities == null)
				return;

			foreach (Entity e in Entities)
				e.Rotate(angleInRadians, Vector3D.AxisX);
		}
	}
}
