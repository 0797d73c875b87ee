/*
 * Adds an array of SilhoTextData entries and a highlight flag to SilhoWireAndTriangleData. The
 * constructor passes the entity, block-reference stack and flag unchanged to the base.
 */
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

internal sealed class TextualWireData : SilhoWireAndTriangleData
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SilhoTextData[] TextEntries;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsHighlighted;

	public TextualWireData(Entity entity, Stack<BlockReference> blockReferences, bool flag) : base(entity, blockReferences, flag)
	{
	}
}
