/*
 * Keeps a list of child entities and searches it for text, edge and unit information. The text and
 * edge queries check direct children and recurse into UnitScaleReader children. The unit methods
 * act only on the first child that is a ReportEntry or a UnitScaleReader. They map its label and
 * unit strings to a linear or angular unit type, falling back to millimetres or degrees when
 * nothing matches. None of these methods change the children.
 */
using devDept.Geometry;
using System.Collections.Generic;

internal class ContainerEntity : Element2
{
    // List of children entities
    private List<ContainerEntity> children;

    public ContainerEntity()
        : base()
    {
        children = new List<ContainerEntity>();
    }

    /// <summary>
    /// Children start as an empty list here, so the query methods below return their defaults
    /// on an entity that never received a child.
    /// </summary>
    internal ContainerEntity(ConfigRecord record, System.Collections.Hashtable table) : base (record.ffa, record.fez, string.Empty, table)
    {
        children = new List<ContainerEntity>();
    }

    /// <summary>
    /// The as cast stores null for a child that is not a ContainerEntity. Such a child stays in the
    /// list but matches none of the type tests below.
    /// </summary>
    internal override void AddChild(Element2 child)
    {
        children.Add(child as ContainerEntity);
    }

    /// <summary>
    /// Stops at the first TextItem among the direct children, or at the first UnitScaleReader whose
    /// own ContainsTextChild returns true. Returns false for an empty list. ContainsEdgeChild
    /// follows the same pattern with EdgeEntity.
    /// </summary>
    internal virtual bool ContainsTextChild()
    {
        bool found = false;
        TextItem text = null;
        UnitScaleReader reader = null;
        foreach (var child in children)
        {
            text = child as TextItem;
            reader = child as UnitScaleReader;
            if (text != null)
            {
                found = true;
                break;
            }
            else if (reader != null && reader.ContainsTextChild())
            {
                found = true;
                break;
            }
        }
        return found;
    }

    internal virtual bool ContainsEdgeChild()
    {
        bool found = false;
        EdgeEntity edge = null;
        UnitScaleReader reader = null;
        foreach (var child in children)
        {
            edge = child as EdgeEntity;
            reader = child as UnitScaleReader;
            if (edge != null)
            {
                found = true;
                break;
            }
            else if (reader != null && reader.ContainsEdgeChild())
            {
                found = true;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// The loop leaves entry or reader set for the first child of either type; when no child
    /// matches, the last iteration's casts leave both null. The ref scale is written only on a
    /// matching branch, so the caller's value survives when nothing matches. Example: a ReportEntry
    /// whose Label equals the 966212739 lookup and whose Unit equals the 966212789 lookup gives
    /// scale 10 and Centimeters.
    /// </summary>
    internal linearUnitsType ResolveLinearUnits(ref double scale)
    {
        string units;
        linearUnitsType result = linearUnitsType.Millimeters;

        ReportEntry entry = null;
        UnitScaleReader reader = null;
        foreach (var child in children)
        {
            entry = child as ReportEntry;
            reader = child as UnitScaleReader;
            if (entry != null)
            {
                break;
            }
            else if (reader != null)
            {
                break;
            }
        }
        if (entry != null)
        {
            if (entry.Label == StringResolver.Lookup(966212775) && entry.Unit == StringResolver.Lookup(966212789))
            {
                units = StringResolver.Lookup(966214326);
                scale = 1;
                result = linearUnitsType.Millimeters;
            }
            else if (entry.Label == StringResolver.Lookup(966212739) && entry.Unit == StringResolver.Lookup(966212789))
            {
                units = StringResolver.Lookup(966214287);
                scale = 10;
                result = linearUnitsType.Centimeters;
            }
            else if (entry.Unit == StringResolver.Lookup(966212789))
            {
                units = StringResolver.Lookup(966214296);
                scale = 1000;
                result = linearUnitsType.Meters;
            }
        }
        else if (reader != null)
        {
            // A reader's scale always comes from GetLinearScale, even when its label matches none
            // of the names below and the result stays Millimeters.
            units = reader.Label.ToUpper();
            scale = reader.GetLinearScale();
            if (units == StringResolver.Lookup(966214290))
            {
                result = linearUnitsType.Millimeters;
            }
            else if (units == StringResolver.Lookup(966214243))
            {
                result = linearUnitsType.Meters;
            }
            else if (units == StringResolver.Lookup(966214271) || units == StringResolver.Lookup(966214218) || units == StringResolver.Lookup(966214215))
            {
                result = linearUnitsType.Inches;
            }
            else if (units == StringResolver.Lookup(966214178) || units == StringResolver.Lookup(966214205))
            {
                result = linearUnitsType.Feet;
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same child selection and string mapping as ResolveLinearUnits but produces no
    /// scale. The inch names are checked first here.
    /// </summary>
    public linearUnitsType GetLinearUnits()
    {
        linearUnitsType result = linearUnitsType.Millimeters;
        string units = string.Empty;
        ReportEntry entry = null;
        UnitScaleReader reader = null;
        foreach (var child in children)
        {
            entry = child as ReportEntry;
            reader = child as UnitScaleReader;
            if (entry != null)
            {
                break;
            }
            else if (reader != null)
            {
                break;
            }
        }

        if (entry != null)
        {
            if (entry.Label == StringResolver.Lookup(966212775) && entry.Unit == StringResolver.Lookup(966212789))
            {
                units = StringResolver.Lookup(966214326);
                result = linearUnitsType.Millimeters;
            }
            else if (entry.Label == StringResolver.Lookup(966212739) && entry.Unit == StringResolver.Lookup(966212789))
            {
                units = StringResolver.Lookup(966214287);
                result = linearUnitsType.Centimeters;
            }
            else if (entry.Unit == StringResolver.Lookup(966212789))
            {
                units = StringResolver.Lookup(966214296);
                result = linearUnitsType.Meters;
            }
        }
        else if (reader != null)
        {
            units = reader.Label.ToUpper();
            reader.GetLinearScale();
            if (units == StringResolver.Lookup(966214271) || units == StringResolver.Lookup(966214218) || units == StringResolver.Lookup(966214215))
            {
                result = linearUnitsType.Inches;
                units = StringResolver.Lookup(966214271);
            }
            else if (units == StringResolver.Lookup(966214290))
            {
                result = linearUnitsType.Millimeters;
            }
            else if (units == StringResolver.Lookup(966214243))
            {
                result = linearUnitsType.Meters;
            }
            else if (units == StringResolver.Lookup(966214178) || units == StringResolver.Lookup(966214205))
            {
                result = linearUnitsType.Feet;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first ReportEntry child, or null when there is none, because entry is
    /// overwritten on every iteration.
    /// </summary>
    internal ReportEntry FindUnitsEntity()
    {
        ReportEntry entry = null;
        foreach (var child in children)
        {
            entry = child as ReportEntry;
            if (entry != null)
            {
                break;
            }
        }
        return entry;
    }

    /// <summary>
    /// A ReportEntry changes the outcome only when its Unit matches, giving scale 1 and Degrees.
    /// Otherwise scale is left as the caller passed it.
    /// </summary>
    internal angularUnitsType ResolveAngularUnits(ref double scale)
    {
        angularUnitsType result = angularUnitsType.Degrees;
        ReportEntry entry = null;
        UnitScaleReader reader = null;
        foreach (var child in children)
        {
            entry = child as ReportEntry;
            reader = child as UnitScaleReader;
            if (entry != null)
            {
                break;
            }
            else if (reader != null)
            {
                break;
            }
        }

        string units = string.Empty;
        if (entry != null)
        {
            if (entry.Unit == StringResolver.Lookup(966212753))
            {
                units = StringResolver.Lookup(966214152);
                scale = 1;
                result = angularUnitsType.Degrees;
            }
        }
        else if (reader != null)
        {
            units = reader.Label.ToUpper();
            scale = reader.GetAngularScale();
            // Any scale other than exactly 1 gives Radians regardless of the label. For example, a
            // reader returning 0.5 gives Radians, while one returning 1 gives Radians only if its
            // label matches one of the two names.
            if (scale != 1)
            {
                result = angularUnitsType.Radians;
            }
            else if (units == StringResolver.Lookup(966189675) || units == StringResolver.Lookup(966214146))
            {
                result = angularUnitsType.Radians;
            }
        }

        return result;
    }
}
