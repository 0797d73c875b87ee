using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Properties an entity read from a drawing file carries beyond its geometry: thickness,
    /// extrusion direction and extended data.
    /// </summary>
    [Serializable]
    public class AutodeskMiscProperties
    {
        public AutodeskMiscProperties()
        {
        }

        public AutodeskMiscProperties(double thickness, Vector3D extrusionDir)
        {
            Thickness = thickness;
            ExtrusionDir = extrusionDir;
        }

        /// <summary>Thickness of the entity along its extrusion direction.</summary>
        public double Thickness { get; set; }

        /// <summary>Extrusion direction of the entity.</summary>
        public Vector3D ExtrusionDir { get; set; }

        /// <summary>Extended data, as group code and value pairs.</summary>
        public List<KeyValuePair<short, object>> XData { get; set; }

        /// <summary>The surrogate that serializes these properties.</summary>
        internal Serialization.AutodeskMiscPropertiesSurrogate ConvertToSurrogate()
        {
            return new Serialization.AutodeskMiscPropertiesSurrogate(this);
        }
    }
}
