/*
 * Region silhouette data whose fillRegions flag selects triangle or wire-only mode.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public class SilhoRegionData : SilhoWireAndTriangleData
	{
		public SilhoRegionData(Entity entity, Stack<BlockReference> parents, bool fillRegions) : base(entity, parents, fillRegions) { }
	}
}
