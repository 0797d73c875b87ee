using System;
using System.ComponentModel;
using System.IO;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Serialization;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Reads a file of the library's own format from a stream and adds what it read to a workspace.
	/// </summary>
	public class ReadFile : ReadFileAsync
	{
		/// <summary>
		/// A reader of <paramref name="stream"/>; <paramref name="content"/> tells what the stream holds.
		/// </summary>
		/// <param name="stream">The stream read.</param>
		/// <param name="async">Whether the reader runs on the workspace's work manager; the callers run it at once.</param>
		/// <param name="content">What the stream holds.</param>
		public ReadFile(Stream stream, bool async, contentType content) : base(stream)
		{
			Content = content;
		}

		/// <summary>
		/// A reader of the file <paramref name="fileName"/>, opened when it is read.
		/// </summary>
		protected ReadFile(string fileName, bool async, contentType content) : base(fileName)
		{
			Content = content;
		}

		/// <summary>
		/// Gets what the stream holds.
		/// </summary>
		public contentType Content { get; private set; }

		/// <summary>
		/// Gets or sets whether <see cref="AddTo"/> gives the active viewport the camera saved in the file.
		/// </summary>
		public bool RestoreCamera { get; set; } = true;

		/// <summary>
		/// Gets the camera saved in the file; null when it holds none.
		/// </summary>
		public Camera Camera { get; protected set; }

		public override supportedLinearUnitsType SupportedLinearUnitsType
		{
			get { return supportedLinearUnitsType.Unitless; }
		}

		/// <summary>
		/// The layout of the library's own file format is not part of this code base, so no stream can be read yet.
		/// </summary>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			throw new NotSupportedException("The reader of the library's own file format is not part of this code base.");
		}

		/// <summary>
		/// Adds the entities read to the workspace and, when <see cref="RestoreCamera"/> is set and the
		/// file holds a camera, gives it to the active viewport.
		/// </summary>
		public void AddTo(Workspace workspace)
		{
			if (Entities != null)
				workspace.Entities.AddRange(Entities);

			if (RestoreCamera && Camera != null)
				workspace.ActiveViewport.Camera = (Camera)Camera.Clone();
		}
	}
}
