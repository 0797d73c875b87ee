/*
 * Abstract silhouette data for an entity reached through a stack of parent block references; the
 * constructor flag fixes once whether the data holds wires with filled triangles or wires only.
 */
using System.Collections.Generic;
using netDxf;
using netDxf.Header;
using Obj = devDept.Graphics.Obj;
using netDxf.Tables;
using netDxf.Blocks;
using netDxf.Entities;

namespace devDept.Eyeshot
{
	#region SilhoWireAndTriangleData

	/// <summary>
	/// Project model data for silhouette folder.
	/// </summary>
	internal abstract class SilhoWireAndTriangleData : SilhoWireData
	{
		protected SilhoWireAndTriangleData(Entities.Entity entity, System.Collections.Generic.Stack<Entities.BlockReference> parents,
			bool fillTriangles) : base(entity, parents)
		{
			DataMode = fillTriangles ? silhoDataType.WireAndTriangles : silhoDataType.WireOnly;
		}
	}

	#endregion
}
