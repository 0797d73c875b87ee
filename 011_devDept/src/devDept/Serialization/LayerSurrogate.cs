using System.Drawing;
using devDept.Eyeshot;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Layer"/>.
	/// </summary>
	public class LayerSurrogate : Surrogate<Layer>
	{
		public LayerSurrogate(Layer layer) : base(layer)
		{
		}

		public string Name { get; set; }

		public Color Color { get; set; }

		public bool Visible { get; set; }

		public bool Locked { get; set; }

		public float LineWeight { get; set; }

		public string LineTypeName { get; set; }

		public string MaterialName { get; set; }

		protected override Layer ConvertToObject()
		{
			Layer layer = new Layer(Name);
			CopyDataToObject(layer);
			return layer;
		}

		protected override void CopyDataToObject(Layer layer)
		{
			layer.Name = Name;
			layer.Color = Color;
			layer.Visible = Visible;
			layer.Locked = Locked;
			layer.LineWeight = LineWeight;
			layer.LineTypeName = LineTypeName;
			layer.MaterialName = MaterialName;
		}

		protected override void CopyDataFromObject(Layer layer)
		{
			Name = layer.Name;
			Color = layer.Color;
			Visible = layer.Visible;
			Locked = layer.Locked;
			LineWeight = layer.LineWeight;
			LineTypeName = layer.LineTypeName;
			MaterialName = layer.MaterialName;
		}

		/// <summary>
		/// A null surrogate gives a null layer.
		/// </summary>
		public static implicit operator Layer(LayerSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator LayerSurrogate(Layer source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}
}
