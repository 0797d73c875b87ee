using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Parameters used in the Eyeshot.Translators.WritePRC.DoWrite() method
	/// </summary>
	public class WritePrcParams : WriteDatabaseParams
	{
		/// <summary>
		/// Constructs the PRC writing parameters.
		/// </summary>
		/// <param name="model">The model to export.</param>
		public WritePrcParams(Environment model) : base(model, null)
		{
		}

		/// <summary>
		/// The base receives the model and no drawings. Defaults to false unless set.
		/// </summary>
		private bool saveGeometry;
		public bool SaveGeometry
		{
			get { return saveGeometry; }
			set { saveGeometry = value; }
		}
	}
}
