/*
 * Links a target element to a color and a name read from referenced elements. The constructor
 * takes reference ids from the command's first int row and the target id from its second, and
 * fills the color with -1. Reset looks these ids up, reads the color through ReadColor, and passes
 * it with the name to the target's Initialize. A CartesianPointData target gets a stricter check.
 * SetContext forwards to the target.
 */
using System;
using System.Collections.Generic;

using devDept.Geometry;

internal class ShapeSelector : Element2
{
	private System.Collections.Generic.List<ReferenceLink5> allNodes;
	private Element2 theorizedIt;
	private List<int> einsteinA;
	/// <summary>
	/// Three color components; -1 in any slot means no color was read. Values persist between Reset
	/// calls.
	/// </summary>
	private double[] defAlpha;
	private Layer2 allocatedIt;
	private int firstLine = -1;

	internal ShapeSelector(CommandNode head, Dictionary<int, Element2> idToAssemblyDictionary,
		ref int nextFreeId, bool connectionsAlreadyConnected) :
		base(head.Index, head.Name, string.Empty, idToAssemblyDictionary,
			ref nextFreeId, connectionsAlreadyConnected)
	{
		einsteinA = new List<int>();
		head.GetIntRow(0, ref einsteinA);
		firstLine = head.GetInt(1, 0);
		defAlpha = new double[3];
		defAlpha[0] = -1f;
		defAlpha[1] = -1f;
		defAlpha[2] = -1f;
	}

	internal override void Reset(Dictionary<int, Element2> idToAssemblyDictionary, bool connectionsAlreadyConnected)
	{
		// If the target id is not found, the target from an earlier Reset is kept.
		Element2 i = Element2.Find(firstLine, idToAssemblyDictionary);
		if (i != null)
		{
			theorizedIt = i;
		}

		// The reference list is rebuilt on each call; ids with no entry are skipped, and a found
		// element that is not a ReferenceLink5 is added as null.
		allNodes = new List<ReferenceLink5>();

		foreach (var k in einsteinA)
		{
			i = Element2.Find(k, idToAssemblyDictionary);
			if (i != null)
			{
				ReferenceLink5 e = i as ReferenceLink5;
				allNodes.Add(e);
			}
		}

		if (theorizedIt != null && allNodes.Count > 0)
		{
			if (theorizedIt is CartesianPointData)
			{
				string q = string.Empty;
				if (ReadColor(defAlpha, ref q, connectionsAlreadyConnected, idToAssemblyDictionary))
				{
					// A CartesianPointData target is initialized only when all three components
					// differ from -1. The listed other types are initialized whenever ReadColor
					// returns, -1 values included, and any other type is not initialized.
					if (defAlpha[0] != -1.0f && defAlpha[1] != -1.0f && defAlpha[2] != -1.0f)
					{
						theorizedIt.Initialize(defAlpha, q, idToAssemblyDictionary);
					}
				}
			}
			else
			{
				Element2 aabbEnsion = theorizedIt;
				if ((aabbEnsion is TargetReference) || (aabbEnsion is GroupEntity) || (aabbEnsion is ReportTable) ||
					(aabbEnsion is FunctionCell) || (aabbEnsion is DimensionRecord) || (aabbEnsion is CompositeStepEntity) ||
					(aabbEnsion is CurveRecord) || (aabbEnsion is DirectionEntity) || (aabbEnsion is SpectralSeries) ||
					(aabbEnsion is EntityLoop) || (aabbEnsion is CurveGroup) || (aabbEnsion is ArrayCell) ||
					(aabbEnsion is GeometryRecord) || (aabbEnsion is FaceEntity) || (aabbEnsion is PlacementEntity) ||
					(aabbEnsion is ReferenceNode) || (aabbEnsion is ElementLink) || (aabbEnsion is ReferenceList2) ||
					(aabbEnsion is StepTessellation))
				{
					string agle = string.Empty;
					if (ReadColor(defAlpha, ref agle, connectionsAlreadyConnected, idToAssemblyDictionary))
					{
						theorizedIt.Initialize(defAlpha, agle, idToAssemblyDictionary);
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads only the first reference, after calling its Reset. If its first target has a group
	/// target, only that group's primary entry, or else its secondary, is used; otherwise the
	/// second target, then the third, which gives a node but no named reference. A node supplies
	/// the color from its position, each component passed through Utility.LimitRange with 0.0 and
	/// 1.0, and supplies its Tag as the name. A reference's name is instead looked up as a named
	/// color, with -1 in all slots when unknown. With neither, singleton and george keep their
	/// values. Returns true every time.
	/// </summary>
	private bool ReadColor(double[] singleton, ref string george, bool astronomer,
		Dictionary<int, Element2> dictionaryPerson)
	{
		ReferenceLink5 vvc = allNodes[0];
		vvc.Reset(dictionaryPerson, astronomer);

		CoordinateElement generalKan = null;
		ArrayNode infinitySymbol = null;

		if (vvc.firstTarget != null && vvc.firstTarget.TargetGroup.target != null)
		{
			if (vvc.firstTarget.TargetGroup.target.Primary != null)
			{
				generalKan = vvc.firstTarget.TargetGroup.target.Primary.Entry.Node;
				infinitySymbol = vvc.firstTarget.TargetGroup.target.Primary.Entry.Reference;
			}
			else if (vvc.firstTarget.TargetGroup.target.Secondary != null)
			{
				generalKan = vvc.firstTarget.TargetGroup.target.Secondary.Node;
				infinitySymbol = vvc.firstTarget.TargetGroup.target.Secondary.Reference;
			}
		}
		else if (vvc.secondTarget != null)
		{
			generalKan = vvc.secondTarget.SourceScalar;
			infinitySymbol = vvc.secondTarget.SourceArray;
		}
		else if (vvc.thirdTarget != null)
		{
			generalKan = vvc.thirdTarget.linkedVector;
		}

		if (generalKan != null)
		{
			singleton[0] = generalKan.PositionX;
			singleton[1] = generalKan.PositionY;
			singleton[2] = generalKan.PositionZ;
			Utility.LimitRange(0.0, ref singleton[0], 1.0);
			Utility.LimitRange(0.0, ref singleton[1], 1.0);
			Utility.LimitRange(0.0, ref singleton[2], 1.0);

			george = generalKan.Tag;
		}
		else if (infinitySymbol != null)
		{
			if (!TryGetNamedColor(ref singleton, infinitySymbol.Name))
			{
				singleton[0] = -1.0;
				singleton[1] = -1.0;
				singleton[2] = -1.0;
			}
			george = infinitySymbol.Name;
		}

		return true;
	}

	/// <summary>
	/// Picks a branch by length, and for lengths 4 and 5 also by first character, before comparing
	/// with resource strings; a match writes each slot as 0.0 or 1.0. A null or unmatched name
	/// returns false and leaves c unchanged.
	/// </summary>
	private bool TryGetNamedColor(ref double[] c, string p)
	{
		if (p != null)
		{
			int len = p.Length;

			switch (len)
			{
				case 3:
					if (p == StringResources.GetString(923142457))
					{
						c[0] = 1.0; c[1] = 0.0; c[2] = 0.0;
						return true;
					}
					break;
				case 4:
					switch (p[0])
					{
						case 'b':
							if (p == StringResources.GetString(923142447))
							{
								c[0] = 0.0; c[1] = 0.0; c[2] = 1.0;
								return true;
							}
							break;
						case 'c':
							if (p == StringResources.GetString(923142436))
							{
								c[0] = 0.0; c[1] = 1.0; c[2] = 1.0;
								return true;
							}
							break;
					}

					break;
				case 5:
					switch (p[0])
					{
						case 'b':
							if (p == StringResources.GetString(923142493))
							{
								c[0] = 0.0; c[1] = 0.0; c[2] = 0.0;
								return true;
							}
							break;
						case 'g':
							if (p == StringResources.GetString(923142481))
							{
								c[0] = 0.0; c[1] = 1.0; c[2] = 0.0;
								return true;
							}
							break;
						case 'w':
							if (p == StringResources.GetString(923142469))
							{
								c[0] = 1.0; c[1] = 1.0; c[2] = 1.0;
								return true;
							}
							break;
					}
					break;
				case 6:
					if (p == StringResources.GetString(923142425))
					{
						c[0] = 1.0; c[1] = 1.0; c[2] = 0.0;
						return true;
					}
					break;
				case 7:
					if (p == StringResources.GetString(923142412))
					{
						c[0] = 1.0; c[1] = 0.0; c[2] = 1.0;
						return true;
					}
					break;
			}
		}
		return false;
	}

	internal override void SetLayer(Layer2 n)
	{
		// Only records the layer in allocatedIt.
		allocatedIt = n;
	}

	internal override void SetContext(EntityGroup o)
	{
		if (theorizedIt != null)
		{
			theorizedIt.SetContext(o);
		}
	}
}
