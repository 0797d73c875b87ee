using devDept.Graphics;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What an entity regenerates its graphics with: the chordal deviation and angular tolerance
    /// of its tessellation, and the environment whose render context builds the buffers.
    /// </summary>
    public class RegenParams
    {
        public RegenParams(double deviation)
            : this(deviation, (Environment)null)
        {
        }

        public RegenParams(double deviation, double angle)
            : this(deviation, angle, null)
        {
        }

        public RegenParams(double deviation, double angle, Environment environment)
            : this(deviation, environment)
        {
            Angle = angle;
        }

        /// <summary>
        /// Regeneration parameters that suit <paramref name="entities"/>: a chordal deviation worked
        /// out from the diagonal of their box.
        /// </summary>
        public RegenParams(EntityList entities)
            : this(devDept.Geometry.Utility.ComputeTolerance(entities.BoxSize != null ? entities.BoxSize.Diagonal : 0))
        {
        }

        public RegenParams(double deviation, Environment environment)
        {
            Deviation = deviation;
            Environment = environment;
            Angle = System.Math.PI / 6;
        }

        /// <summary>Largest distance of the tessellation from the true geometry.</summary>
        public double Deviation { get; set; }

        /// <summary>Largest angle between neighbouring tessellation facets, in radians.</summary>
        public double Angle { get; set; }

        /// <summary>Gets or sets whether texts are left as they are (the WebGL writer skips them).</summary>
        public bool SkipTexts { get; set; }

        /// <summary>Gets or sets the blocks the regenerated block references refer to.</summary>
        public BlockKeyedCollection Blocks { get; set; }

        public Environment Environment { get; set; }

        /// <summary>The document of the workspace the entity is regenerated for.</summary>
        public Document Document { get; set; }

        public RenderContextBase RenderContext { get; set; }
    }
}
