/*
 * Holds child nodes and answers queries over them. It reports whether a NamedEntry or BoundHandler
 * child exists, and which linear or angular unit and scale factor the first unit-bearing child
 * describes. Unit queries look only at the first child that is a NamedRecordEntry or a
 * DimensionTarget and compare its labels against resource strings. Link appends to the list that
 * the constructors create.
 */
using System.Collections.Generic;
using devDept.Geometry;

/// <summary>
/// Node whose children are searched for unit records; children start as an empty list.
/// </summary>
internal class ContainerNode : Element2
{
	/// <summary>
	/// Entries are stored through an as ContainerNode cast, so a linked child of another type sits
	/// here as null and every search below treats it as no match.
	/// </summary>
	private List<ContainerNode> children;
	internal ContainerNode(CommandNode command, System.Collections.Generic.Dictionary<int, Element2> extractedInstances, ref int extractedInstancesCount, bool isFake) : base(command.Index, command.Name, string.Empty, extractedInstances, ref extractedInstancesCount, isFake)
	{
		children = new List<ContainerNode>();
	}
	
	public ContainerNode()
	{
		children = new List<ContainerNode>();
	}
	
	internal override void Link(Element2 child)
	{
		// children is assigned in the constructor bodies, which run after the Element2 base
		// constructor, so a Link call made before then finds it null; the check creates the list
		// in that case.
		if (children == null)
		{
			children = new List<ContainerNode>();
		}
		children.Add(child as ContainerNode);
	}
	
	/// <summary>
	/// Searches direct children and recurses only into DimensionTarget children.
	/// </summary>
	internal virtual bool ContainsBye()
	{
		bool ret = false;
		
		NamedEntry namedEntry = null;
		DimensionTarget conversionUnit = null;

		// Children are tested in list order and the first hit ends the search; a NamedEntry child
		// wins at once, while a DimensionTarget child counts only if its own search succeeds.
		foreach (ContainerNode child in children)
		{
			namedEntry = child as NamedEntry;
			conversionUnit = child as DimensionTarget;
			if (namedEntry != null)
			{
				ret = true;
				break;
			}
			else if (conversionUnit != null && conversionUnit.ContainsBye())
			{
				ret = true;
				break;
			}
		}
		
		return ret;
	}

	internal virtual bool ContainsAjf()
	{
		bool ret = false;
		
		BoundHandler boundHandler = null;
		DimensionTarget conversionUnit = null;

		foreach (ContainerNode child in children)
		{
			boundHandler = child as BoundHandler;
			conversionUnit = child as DimensionTarget;
			if (boundHandler != null)
			{
				ret = true;
				break;
			}
			else if (conversionUnit != null && conversionUnit.ContainsAjf())
			{
				ret = true;
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// factor is written only when a branch below sets it, so it keeps the caller's value
	/// otherwise; the returned unit defaults to Millimeters.
	/// </summary>
	internal linearUnitsType GetLinearUnits(ref double factor)
	{
		string lengthUnit;
		linearUnitsType lm = linearUnitsType.Millimeters;

		NamedRecordEntry siUnit = null;
		DimensionTarget conversionUnit = null;
		
		// Stops at the first child that is either record type; if none is, the casts of the last
		// child leave both variables null, as for an empty list, and the defaults stand.
		foreach (ContainerNode child in children)
		{
			siUnit = child as NamedRecordEntry;
			conversionUnit = child as DimensionTarget;
			if (siUnit != null)
			{
				break;
			}
			else if (conversionUnit != null)
			{
				break;
			}
		}

		if (siUnit != null)
		{
			// The factor pairs with the unit: 1 for Millimeters, 10 for Centimeters, 1000 for
			// Meters; a record matching none of the three label tests keeps Millimeters and the
			// caller's factor.
			if (siUnit.PrimaryLabel == StringResources.GetString(923166637) && siUnit.SecondaryLabel == StringResources.GetString(923166623))
			{
				lengthUnit = StringResources.GetString(923142008);
				factor = 1d;

				lm = linearUnitsType.Millimeters;
			}	
			else if (siUnit.PrimaryLabel == StringResources.GetString(923166609) && siUnit.SecondaryLabel == StringResources.GetString(923166623))
			{
				lengthUnit = StringResources.GetString(923141999);
				factor = 10d;

				lm = linearUnitsType.Centimeters;
			}	
			else if (siUnit.SecondaryLabel == StringResources.GetString(923166623))
			{
				lengthUnit = StringResources.GetString(923141990);
				factor = 1000d;

				lm = linearUnitsType.Meters;
			}
		}
		else if (conversionUnit != null)
		{
			// Upper-casing makes the match ignore the label's case, provided the compared resource
			// strings are uppercase; the factor comes from GetLinearScale even when no label
			// matches and the unit stays Millimeters.
			lengthUnit = conversionUnit.Label.ToUpper();
			factor = conversionUnit.GetLinearScale();
			
			if (lengthUnit == StringResources.GetString(923141980))
			{ 
				lm = linearUnitsType.Millimeters;
			}
			else if (lengthUnit == StringResources.GetString(923141963))
			{ 
				lm = linearUnitsType.Centimeters;
			}
			else if (lengthUnit == StringResources.GetString(923141946))
			{ 
				lm = linearUnitsType.Meters;		
			}
			else if (lengthUnit == StringResources.GetString(923141934) || lengthUnit == StringResources.GetString(923141923) || lengthUnit == StringResources.GetString(923141910))
			{ 
				lm = linearUnitsType.Inches;		
			}
			else if (lengthUnit == StringResources.GetString(923141883) || lengthUnit == StringResources.GetString(923141872))
			{ 
				lm = linearUnitsType.Feet;		
			}
			else if (lengthUnit == StringResources.GetString(923141861))
			{ 
				lm = linearUnitsType.Mils;
			}
		}

		return lm;
	}
	
	/// <summary>
	/// Uses the same child selection as GetLinearUnits but reports no factor; its conversion branch
	/// has no Centimeters or Mils case, so such labels yield Millimeters, and the GetLinearScale
	/// result is discarded.
	/// </summary>
	public linearUnitsType GetLinearUnitsOnly()
	{
		var lm = linearUnitsType.Millimeters;
		string lengthUnit = string.Empty;
		
		NamedRecordEntry siUnit = null;
		DimensionTarget conversionUnit = null;
		
		foreach (ContainerNode child in children)
		{
			siUnit = child as NamedRecordEntry;
			conversionUnit = child as DimensionTarget;
			if (siUnit != null)
			{
				break;
			}
			else if (conversionUnit != null)
			{
				break;
			}
		}

		if (siUnit != null)
		{
			if (siUnit.PrimaryLabel == StringResources.GetString(923166637) && siUnit.SecondaryLabel == StringResources.GetString(923166623))
			{
				lengthUnit = StringResources.GetString(923142008);
				lm = linearUnitsType.Millimeters;
			}	
			else if (siUnit.PrimaryLabel == StringResources.GetString(923166609) && siUnit.SecondaryLabel == StringResources.GetString(923166623))
			{
				lengthUnit = StringResources.GetString(923141999);
				lm = linearUnitsType.Centimeters;
			}	
			else if (siUnit.SecondaryLabel == StringResources.GetString(923166623))
			{
				lengthUnit = StringResources.GetString(923141990);
				lm = linearUnitsType.Meters;
			}
		}
		else if (conversionUnit != null)
		{
			lengthUnit = conversionUnit.Label.ToUpper();
			conversionUnit.GetLinearScale();

			if (lengthUnit == StringResources.GetString(923141934) || lengthUnit == StringResources.GetString(923141923) || lengthUnit == StringResources.GetString(923141910))
			{ 
				lm = linearUnitsType.Inches;
				lengthUnit = StringResources.GetString(923141934);
			}
			else if (lengthUnit == StringResources.GetString(923141980))
			{ 
				lm = linearUnitsType.Millimeters;
			}
			else if (lengthUnit == StringResources.GetString(923141946))
			{ 
				lm = linearUnitsType.Meters;		
			}
			else if (lengthUnit == StringResources.GetString(923141883) || lengthUnit == StringResources.GetString(923141872))
			{ 
				lm = linearUnitsType.Feet;		
			}
		}

		return lm;
	}

	#region CONTAINED UNIT
	
	/// <summary>
	/// Returns the first NamedRecordEntry child, or null when there is none, since the last cast in
	/// a full loop fails.
	/// </summary>
	internal NamedRecordEntry FindUnitsChild()
	{
		NamedRecordEntry siUnit = null;
		
		foreach (ContainerNode child in children)
		{
			siUnit = child as NamedRecordEntry;
			if (siUnit != null)
			{
				break;
			}
		}
		
		return siUnit;
	}
	
	#endregion CONTAINED UNIT

	#region MEASURE CONTAINED UNIT
	
	/// <summary>
	/// Defaults to Radians; factor is set only by a matching record label (to 1) or by a conversion
	/// child (to its angular scale).
	/// </summary>
	internal angularUnitsType GetAngularUnits(ref double factor)
	{
		NamedRecordEntry siUnit = null;
		DimensionTarget conversionUnit = null;
		string angleUnit;
		angularUnitsType am = angularUnitsType.Radians;
		
		foreach (ContainerNode child in children)
		{
			siUnit = child as NamedRecordEntry;
			conversionUnit = child as DimensionTarget;
			if (siUnit != null)
			{
				break;
			}
			else if (conversionUnit != null)
			{
				break;
			}
		}
		
		angleUnit = string.Empty;
		if (siUnit != null)
		{
			if (siUnit.SecondaryLabel == StringResources.GetString(923166595)) 
			{
				angleUnit = StringResources.GetString(923141850);
				factor = 1;

				am = angularUnitsType.Radians;
			}	
		}
		else if (conversionUnit != null)
		{
			angleUnit = conversionUnit.Label.ToUpper();
			factor = conversionUnit.GetAngularScale();
			
			// Any scale other than exactly 1, for example 0.5, means Degrees whatever the label;
			// with scale 1, only the two listed labels give Degrees.
			if (factor != 1)
			{
				am = angularUnitsType.Degrees;	
			}
			else if (angleUnit == StringResources.GetString(923141840) || angleUnit == StringResources.GetString(923141827))
			{ 
				am = angularUnitsType.Degrees;	
			}
		}
		
		return am;
	}

	#endregion MEASURE CONTAINED UNIT
}
