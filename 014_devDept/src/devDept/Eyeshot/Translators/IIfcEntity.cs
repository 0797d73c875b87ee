using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// An entity read from an IFC file (mesh, path or block reference): its IFC identity and
    /// properties, its layer materials, axes and openings, and the entity colour the reader sets.
    /// </summary>
    public interface IIfcEntity : IEyeIfcObject
    {
        Dictionary<string, double> Materials { get; set; }

        List<ICurve> Axes { get; set; }

        List<IfcMesh> Openings { get; set; }

        Color Color { get; set; }

        colorMethodType ColorMethod { get; set; }

        string LayerName { get; set; }
    }
}
