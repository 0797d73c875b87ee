using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// A spatial element of an IFC model (the project, a site, a building, a storey, a space):
	/// its identification and properties, its placement, the containers it is decomposed in and
	/// the elements it contains, all referred to by their GUIDs.
	/// </summary>
	public class IfcContainer : IEyeIfcObject
	{
		public IfcContainer()
		{
			Identification = new Dictionary<string, string>();
			Properties = new Dictionary<string, Dictionary<string, object>>();
			Childs = new List<string>();
			ContainedElements = new List<string>();
		}

		/// <inheritdoc/>
		public string GUID { get; set; }

		/// <summary>GUID of the container this one is part of; null for the project.</summary>
		public string Parent { get; set; }

		/// <inheritdoc/>
		public Dictionary<string, string> Identification { get; set; }

		/// <inheritdoc/>
		public Dictionary<string, Dictionary<string, object>> Properties { get; set; }

		/// <summary>Placement relative to the parent container.</summary>
		public Transformation LocalTransformation { get; set; }

		/// <summary>Placement in the model.</summary>
		public Transformation GlobalTransformation { get; set; }

		/// <summary>GUIDs of the containers this one is decomposed in.</summary>
		public List<string> Childs { get; set; }

		/// <summary>GUIDs of the elements this container holds.</summary>
		public List<string> ContainedElements { get; set; }
	}
}
