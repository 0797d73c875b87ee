/*
 * Abstract base for silhouette data that may also carry triangles.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Contains also a triangle list
	/// </summary>
	public abstract class SilhoWireAndTriangleData : SilhoWireData
	{
		#region Constructors

		public SilhoWireAndTriangleData(Entity entity, Stack<BlockReference> parents, bool fillTriangles) : base(entity, parents) 
		{
			// The fill flag passed by subclasses sets DataMode to wires plus triangles or to wires
			// only.
			DataMode = fillTriangles ? silhoDataType.WireAndTriangles : silhoDataType.WireOnly;
		}
		#endregion
	}
}
