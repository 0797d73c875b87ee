using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Writes a file of the library's own format from the content of a workspace.
	/// </summary>
	public class WriteFile : WriteFileAsync
	{
		private List<Entity> entities;

		public WriteFile(WriteParams writeParams, Stream stream) : base(writeParams, stream)
		{
		}

		public WriteFile(WriteParams writeParams, string filePath) : base(writeParams, filePath)
		{
		}

		/// <summary>
		/// Takes the entities to write from the workspace on the thread that owns it, before the
		/// work runs in the background.
		/// </summary>
		internal void PrepareEnvironmentData()
		{
			entities = new List<Entity>(GetEntities());
		}

		/// <summary>
		/// The layout of the library's own file format is not part of this code base, so no stream can be written yet.
		/// </summary>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			throw new System.NotSupportedException("The writer of the library's own file format is not part of this code base.");
		}
	}
}
