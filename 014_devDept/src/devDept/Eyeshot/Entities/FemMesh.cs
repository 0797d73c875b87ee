/*
 * Adds a ComputePlot overload to the partial FemMesh class that can set the mesh's solved flag
 * before handing off to the two-argument ComputePlot.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using devDept.Geometry;

using devDept.Graphics;
using Legend=devDept.Eyeshot.Constants.Legend;
using Environment=devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Entities{
	public partial class FemMesh : Entity, IFace {

        public void ComputePlot(Environment simulation, Legend theLegend, bool postProcessingOnly)
        {
            // With postProcessingOnly true, solved is set before the two-argument call runs; with
            // false, solved keeps whatever value it already had and is not cleared.
            if (postProcessingOnly) {
                solved = true;
            }
            ComputePlot(simulation, theLegend);
        }
    }
}
