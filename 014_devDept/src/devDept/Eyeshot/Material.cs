using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using devDept.Eyeshot.Fem;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// A named material: the colors and textures used to shade the entities that use it, and the
    /// mechanical properties used by the finite element analysis.
    /// </summary>
    [Serializable]
    public class Material : IKeyedCollectionItem<Material>, ICloneable
    {
        /// <summary>
        /// Plain white material, used where an entity names no material.
        /// </summary>
        public static Material Default
        {
            get { return new Material("Default", Color.White, Color.White, Color.Black, 0f, 0f); }
        }

        /// <summary>
        /// Aluminium alloy, in millimeters and kilograms (moduli and strength in N/mm²).
        /// </summary>
        public static Material Aluminium
        {
            get { return new Material("Aluminium", Color.Silver) { Young = 69000, Poisson = 0.33, Density = 2.7e-6, YieldStrength = 280, CoeffOfThermalExp = 23e-6 }; }
        }

        /// <summary>
        /// Structural steel, in millimeters and kilograms (moduli and strength in N/mm²).
        /// </summary>
        public static Material StructuralSteel
        {
            get { return new Material("StructuralSteel", Color.SlateGray) { Young = 200000, Poisson = 0.3, Density = 7.85e-6, YieldStrength = 250, CoeffOfThermalExp = 12e-6 }; }
        }

        public Material() : this(string.Empty)
        {
        }

        public Material(string name) : this(name, Color.White)
        {
        }

        /// <summary>
        /// A material whose ambient and diffuse colors are <paramref name="color"/>.
        /// </summary>
        public Material(string name, Color color) : this(name, color, color, Color.Black, 0f, 0f)
        {
        }

        /// <summary>
        /// A structural material of the given color: Young modulus, Poisson ratio, yield strength, density and
        /// coefficient of thermal expansion.
        /// </summary>
        public Material(string name, Color color, double young, double poisson, double yieldStrength, double density, double coeffOfThermalExp) : this(name, color)
        {
            Young = young;
            Poisson = poisson;
            YieldStrength = yieldStrength;
            Density = density;
            CoeffOfThermalExp = coeffOfThermalExp;
        }

        public Material(string name, Color ambient, Color diffuse, Color specular, float shininess, float environment)
        {
            Name = name;
            Ambient = ambient;
            Diffuse = diffuse;
            Specular = specular;
            Shininess = shininess;
            Environment = environment;
            WireColor = Color.Black;
            TextureLength = 1f;
            TextureImageOverExposure = 1f;
            LinearUnits = linearUnitsType.Millimeters;
            MassUnits = massUnitsType.Kilograms;
        }

        /// <summary>
        /// Copy constructor: copies the settings; textures belong to one drawing context, so the copy makes its own.
        /// </summary>
        protected Material(Material another) : this(another.Name, another.Ambient, another.Diffuse, another.Specular, another.Shininess, another.Environment)
        {
            Description = another.Description;
            WireColor = another.WireColor;
            TextureImage = another.TextureImage;
            AlphaMapImage = another.AlphaMapImage;
            EnvironmentMappingImage = another.EnvironmentMappingImage;
            TextureLength = another.TextureLength;
            TextureImageOverExposure = another.TextureImageOverExposure;
            LinearUnits = another.LinearUnits;
            MassUnits = another.MassUnits;
            Density = another.Density;
            Young = another.Young;
            Poisson = another.Poisson;
            YieldStrength = another.YieldStrength;
            CoeffOfThermalExp = another.CoeffOfThermalExp;
            ElementType = another.ElementType;
            ElementThickness = another.ElementThickness;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public Color Ambient { get; set; }

        /// <summary>
        /// Gets or sets the diffuse color; its alpha is the opacity of the material.
        /// </summary>
        public Color Diffuse { get; set; }

        public Color Specular { get; set; }

        public float Shininess { get; set; }

        /// <summary>
        /// Gets or sets how much of the environment is reflected, from 0 to 1.
        /// </summary>
        public float Environment { get; set; }

        /// <summary>
        /// Gets or sets the color of the wires (edges) of the entities that use the material.
        /// </summary>
        public Color WireColor { get; set; }

        public Image TextureImage { get; set; }

        public Image AlphaMapImage { get; set; }

        public Image EnvironmentMappingImage { get; set; }

        /// <summary>
        /// Gets or sets the length, in <see cref="LinearUnits"/>, that one repetition of the texture covers.
        /// </summary>
        public float TextureLength { get; set; }

        /// <summary>
        /// Gets or sets the factor the texture colors are multiplied by.
        /// </summary>
        public float TextureImageOverExposure { get; set; }

        /// <summary>
        /// Gets the texture made from <see cref="TextureImage"/> by <see cref="SetTexture"/>.
        /// </summary>
        public TextureBase Texture { get; private set; }

        /// <summary>
        /// Gets the texture made from <see cref="AlphaMapImage"/> by <see cref="SetTexture"/>.
        /// </summary>
        public TextureBase AlphaMap { get; private set; }

        /// <summary>
        /// Gets the texture made from <see cref="EnvironmentMappingImage"/> by <see cref="SetTexture"/>.
        /// </summary>
        public TextureBase EnvironmentMappingTexture { get; private set; }

        public linearUnitsType LinearUnits { get; set; }

        public massUnitsType MassUnits { get; set; }

        public double Density { get; set; }

        /// <summary>
        /// Gets or sets the Young (elastic) modulus.
        /// </summary>
        public double Young { get; set; }

        public double Poisson { get; set; }

        /// <summary>
        /// Gets the shear modulus of an isotropic material, E / (2 (1 + ν)).
        /// </summary>
        public double ShearModulus
        {
            get { return Young / (2 * (1 + Poisson)); }
        }

        public double YieldStrength { get; set; }

        public double CoeffOfThermalExp { get; set; }

        /// <summary>
        /// Gets or sets the kind of plane element the material is used for.
        /// </summary>
        public elementType ElementType { get; set; }

        /// <summary>
        /// Gets or sets the thickness of plane stress elements.
        /// </summary>
        public double ElementThickness { get; set; }

        public string GetKey()
        {
            return Name;
        }

        /// <summary>
        /// Tells whether the material lets what is behind show through.
        /// </summary>
        public bool IsTransparent()
        {
            return Diffuse.A < 255 || AlphaMapImage != null;
        }

        /// <summary>
        /// Makes the textures of the images that have none yet.
        /// </summary>
        public void SetTexture(RenderContextBase renderContext)
        {
            if (Texture == null && TextureImage != null)
                Texture = CreateTexture(renderContext, TextureImage);

            if (AlphaMap == null && AlphaMapImage != null)
                AlphaMap = CreateTexture(renderContext, AlphaMapImage);

            if (EnvironmentMappingTexture == null && EnvironmentMappingImage != null)
                EnvironmentMappingTexture = CreateTexture(renderContext, EnvironmentMappingImage);
        }

        private static TextureBase CreateTexture(RenderContextBase renderContext, Image image)
        {
            return renderContext.CreateTexture2D(image, textureFilteringFunctionType.LinearMipmapLinear, textureFilteringFunctionType.Linear, true, true, true, true);
        }

        /// <summary>
        /// Writes the material as an entry of a Wavefront MTL file. Texture images are saved as PNG
        /// files in <paramref name="textureDirectory"/>; with no directory they are left out.
        /// </summary>
        public void WriteObj(string name, TextWriter writer, string textureDirectory)
        {
            CultureInfo ci = CultureInfo.InvariantCulture;

            writer.WriteLine("newmtl " + name);
            writer.WriteLine(string.Format(ci, "Ka {0:0.######} {1:0.######} {2:0.######}", Ambient.R / 255.0, Ambient.G / 255.0, Ambient.B / 255.0));
            writer.WriteLine(string.Format(ci, "Kd {0:0.######} {1:0.######} {2:0.######}", Diffuse.R / 255.0, Diffuse.G / 255.0, Diffuse.B / 255.0));
            writer.WriteLine(string.Format(ci, "Ks {0:0.######} {1:0.######} {2:0.######}", Specular.R / 255.0, Specular.G / 255.0, Specular.B / 255.0));
            writer.WriteLine(string.Format(ci, "Ns {0:0.######}", Shininess));
            writer.WriteLine(string.Format(ci, "d {0:0.######}", Diffuse.A / 255.0));

            if (TextureImage != null && textureDirectory != null)
            {
                string fileName = name + ".png";
                TextureImage.Save(Path.Combine(textureDirectory, fileName), System.Drawing.Imaging.ImageFormat.Png);
                writer.WriteLine("map_Kd " + fileName);
            }

            writer.WriteLine();
        }

        /// <summary>
        /// Returns the serializable copy of this material; derived materials return their own.
        /// </summary>
        public virtual devDept.Serialization.MaterialSurrogate ConvertToSurrogate()
        {
            return new devDept.Serialization.MaterialSurrogate(this);
        }

        public virtual object Clone()
        {
            Material copy = (Material)MemberwiseClone();
            // Textures belong to one drawing context: the copy makes its own.
            copy.Texture = null;
            copy.AlphaMap = null;
            copy.EnvironmentMappingTexture = null;
            return copy;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
