/*
 * An element that links two other elements by index, in stages driven by ResolveState. In the
 * Pending state it parses two indices from its text. In the Parsed state it looks both up through
 * lqf and keeps typed references. It moves to Resolved only when an IndexedSection and a
 * LayerGroup were both found, and lpw ends true only then.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.Collections;

internal sealed class ResolvedEntry : Element2
{
	private int openIndex;

	internal int closeIndex;

	internal IndexedSection primaryTarget;

	internal LayerGroup secondaryTarget;

	internal CompositeRecord targetLink;

	internal ReferenceFeature fallbackTarget;

	internal NodeReferenceGroup resultRef;

	internal GroupReference cachedNode;

	internal ReferenceEntry marker;

	internal ResolvedEntry(int tempId, string key, string code, Hashtable hintValues) : base(tempId, key, code, hintValues)
	{
		this.openIndex = -1;
		this.closeIndex = -1;
		this.primaryTarget = null;
		this.secondaryTarget = null;
		this.resultRef = null;
		this.cachedNode = null;
		// Starts with both indices at -1.
		this.ResolveState();
	}

	internal override void ResolveState()
	{
		this.lpw = false;
		switch (this.lpr)
		{
		default:
			return;
		// Each comma segment is trimmed and its first character dropped before parsing. For
		// example, " x12" becomes "12" and gives 12. A failed parse sets the index to 0, and an
		// empty segment makes Remove throw.
		case ParseState.Pending:
		{
			string text = this.lpv;
			string value = string.Empty;
			int num = -1;
			ValueTextHelper.SplitTopLevelComma(ref text, ref value);
			value = value.Trim();
			value = value.Remove(0, 1);
			int.TryParse(value, out num);
			this.openIndex = num;
			ValueTextHelper.SplitTopLevelComma(ref text, ref value);
			value = value.Trim();
			value = value.Remove(0, 1);
			int.TryParse(value, out num);
			this.closeIndex = num;
			this.lpw = false;
			this.lpr = ParseState.Parsed;
			return;
		}
		case ParseState.Parsed:
			// The element at openIndex falls back to a ReferenceFeature when it is not an
			// IndexedSection.
			this.primaryTarget = (this.lqf(this.openIndex, this.lpx) as IndexedSection);
			if (this.primaryTarget == null)
			{
				Element2 element = this.lqf(this.openIndex, this.lpx);
				if (element != null)
				{
					this.fallbackTarget = element as ReferenceFeature;
				}
			}
			// The element at closeIndex is cast to five types, and every cast that does not match
			// stays null.
			this.targetLink = (this.lqf(this.closeIndex, this.lpx) as CompositeRecord);
			this.resultRef = (this.lqf(this.closeIndex, this.lpx) as NodeReferenceGroup);
			this.secondaryTarget = (this.lqf(this.closeIndex, this.lpx) as LayerGroup);
			this.cachedNode = (this.lqf(this.closeIndex, this.lpx) as GroupReference);
			this.marker = (this.lqf(this.closeIndex, this.lpx) as ReferenceEntry);
			if (this.secondaryTarget != null && this.primaryTarget != null)
			{
				this.lpw = true;
				this.lpr = ParseState.Resolved;
				return;
			}
			// Without both targets the state stays Parsed, so a later call retries the lookup.
			break;
		case ParseState.Resolved:
			this.lpw = true;
			break;
		}
	}
}
