using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Linq;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A named layer: entities on it take its color, line type, line weight and material when they
	/// ask for them by layer, and are hidden or locked with it. Two layers are equal when their names
	/// are, ignoring case.
	/// </summary>
	[Serializable]
	public class Layer : IKeyedCollectionItem<Layer>, ISerializable, ICloneable
	{
		/// <summary>
		/// Set when the layer changes in a way that the flattened tree of the workspace must be rebuilt.
		/// </summary>
		internal bool isDirtyForFlattenTree;

		/// <summary>
		/// Name of the default layer, "0": the one whose colour the environment falls back to.
		/// </summary>
		public const string DefaultLayerName = "0";

		public Layer() : this(string.Empty)
		{
		}

		public Layer(string name) : this(name, Color.Black, true)
		{
		}

		public Layer(string name, Color color, bool visible)
		{
			Name = name;
			Color = color;
			Visible = visible;
			LineWeight = 1;
			LineTypeName = string.Empty;
		}

		protected Layer(Layer another)
		{
			Name = another.Name;
			Color = another.Color;
			Visible = another.Visible;
			Locked = another.Locked;
			LineWeight = another.LineWeight;
			LineTypeName = another.LineTypeName;
			MaterialName = another.MaterialName;
		}

		protected Layer(SerializationInfo info, StreamingContext context)
		{
			Name = info.GetString("Name");
			Color = Color.FromArgb(info.GetInt32("Color"));
			Visible = info.GetBoolean("Visible");
			Locked = info.GetBoolean("Locked");
			LineWeight = info.GetSingle("LineWeight");
			LineTypeName = info.GetString("LineTypeName");
			MaterialName = info.GetString("MaterialName");
		}

		/// <summary>
		/// Gets or sets the name, the key of the layer in its collection.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the color of the entities whose color method is by layer.
		/// </summary>
		public Color Color { get; set; }

		/// <summary>
		/// Gets or sets whether the entities of the layer are shown.
		/// </summary>
		public bool Visible { get; set; }

		/// <summary>
		/// Gets or sets whether the entities of the layer can be selected and edited.
		/// </summary>
		public bool Locked { get; set; }

		/// <summary>
		/// Gets or sets whether the file writers export the entities of the layer; true by default.
		/// </summary>
		public bool Exportable { get; set; } = true;

		/// <summary>
		/// Gets or sets the line weight of the entities whose line weight method is by layer.
		/// </summary>
		public float LineWeight { get; set; }

		/// <summary>
		/// Gets or sets the line type of the entities whose line type method is by layer; empty for continuous lines.
		/// </summary>
		public string LineTypeName { get; set; }

		/// <summary>
		/// Gets or sets the material of the entities whose material is by layer; null or empty for none.
		/// </summary>
		public string MaterialName { get; set; }

		public string GetKey()
		{
			return Name;
		}

		public virtual object Clone()
		{
			return new Layer(this);
		}

		public virtual LayerSurrogate ConvertToSurrogate()
		{
			return new LayerSurrogate(this);
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Name", Name);
			info.AddValue("Color", Color.ToArgb());
			info.AddValue("Visible", Visible);
			info.AddValue("Locked", Locked);
			info.AddValue("LineWeight", LineWeight);
			info.AddValue("LineTypeName", LineTypeName);
			info.AddValue("MaterialName", MaterialName);
		}

		/// <summary>
		/// Gets the layer as an XML element, as the XML writer stores it.
		/// </summary>
		public XElement GetXElement()
		{
			XElement element = new XElement("Layer",
				new XAttribute("Name", Name ?? string.Empty),
				new XAttribute("Color", Color.ToArgb().ToString("X8", CultureInfo.InvariantCulture)),
				new XAttribute("Visible", Visible),
				new XAttribute("Locked", Locked),
				new XAttribute("LineWeight", LineWeight.ToString(CultureInfo.InvariantCulture)));

			if (!string.IsNullOrEmpty(LineTypeName))
				element.Add(new XAttribute("LineTypeName", LineTypeName));

			if (!string.IsNullOrEmpty(MaterialName))
				element.Add(new XAttribute("MaterialName", MaterialName));

			return element;
		}

		public override bool Equals(object obj)
		{
			Layer other = obj as Layer;
			return other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
