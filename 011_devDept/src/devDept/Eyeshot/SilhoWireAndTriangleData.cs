using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Triangles are filled only when fillTriangles is true; otherwise only wires are produced.
	/// </summary>
	abstract internal class SilhoWireAndTriangleData : SilhoWireData
	{
		protected SilhoWireAndTriangleData(Entities.Entity entity, Stack<BlockReference> parents, bool fillTriangles) : base(entity, parents)
		{
			DataMode = fillTriangles ? silhoDataType.WiresAndTriangles : silhoDataType.WiresOnly;
		}
	}
}
