using System.Drawing;
using devDept.Eyeshot;
using devDept.Eyeshot.Fem;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Material"/>: name, colors, texture sizes, units and the
	/// mechanical values used by the analysis. The images are not kept.
	/// </summary>
	public class MaterialSurrogate : Surrogate<Material>
	{
		public MaterialSurrogate(Material material) : base(material)
		{
		}

		public string Name { get; set; }

		public string Description { get; set; }

		public Color Ambient { get; set; }

		public Color Diffuse { get; set; }

		public Color Specular { get; set; }

		public float Shininess { get; set; }

		public float Environment { get; set; }

		public Color WireColor { get; set; }

		public float TextureLength { get; set; }

		public float TextureImageOverExposure { get; set; }

		public linearUnitsType LinearUnits { get; set; }

		public massUnitsType MassUnits { get; set; }

		public double Density { get; set; }

		public double Young { get; set; }

		public double Poisson { get; set; }

		public double YieldStrength { get; set; }

		public double CoeffOfThermalExp { get; set; }

		public elementType ElementType { get; set; }

		public double ElementThickness { get; set; }

		protected override Material ConvertToObject()
		{
			Material material = new Material(Name, Ambient, Diffuse, Specular, Shininess, Environment);
			CopyDataToObject(material);
			return material;
		}

		protected override void CopyDataToObject(Material material)
		{
			material.Name = Name;
			material.Description = Description;
			material.Ambient = Ambient;
			material.Diffuse = Diffuse;
			material.Specular = Specular;
			material.Shininess = Shininess;
			material.Environment = Environment;
			material.WireColor = WireColor;
			material.TextureLength = TextureLength;
			material.TextureImageOverExposure = TextureImageOverExposure;
			material.LinearUnits = LinearUnits;
			material.MassUnits = MassUnits;
			material.Density = Density;
			material.Young = Young;
			material.Poisson = Poisson;
			material.YieldStrength = YieldStrength;
			material.CoeffOfThermalExp = CoeffOfThermalExp;
			material.ElementType = ElementType;
			material.ElementThickness = ElementThickness;
		}

		protected override void CopyDataFromObject(Material material)
		{
			Name = material.Name;
			Description = material.Description;
			Ambient = material.Ambient;
			Diffuse = material.Diffuse;
			Specular = material.Specular;
			Shininess = material.Shininess;
			Environment = material.Environment;
			WireColor = material.WireColor;
			TextureLength = material.TextureLength;
			TextureImageOverExposure = material.TextureImageOverExposure;
			LinearUnits = material.LinearUnits;
			MassUnits = material.MassUnits;
			Density = material.Density;
			Young = material.Young;
			Poisson = material.Poisson;
			YieldStrength = material.YieldStrength;
			CoeffOfThermalExp = material.CoeffOfThermalExp;
			ElementType = material.ElementType;
			ElementThickness = material.ElementThickness;
		}

		/// <summary>
		/// A null surrogate gives a null material.
		/// </summary>
		public static implicit operator Material(MaterialSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator MaterialSurrogate(Material source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}
}
