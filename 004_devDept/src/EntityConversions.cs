using System;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.Translators;
using Teigha.Core;
using Teigha.TD;
using DbWriteContext = devDept.Eyeshot.Translators.WriteDatabase.WriteContext;

/// <summary>
/// Conversions between the library's values and the CAD-file toolkit's, shared by the reader and the
/// entity writers.
/// </summary>
internal static class EntityConversions
{
    // The line weights a CAD file can hold, in hundredths of millimetre.
    static readonly int[] lineWeights = { 0, 5, 9, 13, 15, 18, 20, 25, 30, 35, 40, 50, 53, 60, 70, 80, 90, 100, 106, 120, 140, 158, 200, 211 };

    #region Matrices

    /// <summary>
    /// The matrix taking the XY plane to the given plane.
    /// </summary>
    internal static OdGeMatrix3d ToOdGeMatrix3d(Plane plane)
    {
        OdGeMatrix3d m = new OdGeMatrix3d();
        m.setCoordSystem(EntityExporter.ToOdPoint3d(plane.Origin), ToOdVector3d(plane.AxisX), ToOdVector3d(plane.AxisY), ToOdVector3d(plane.AxisZ));
        return m;
    }

    /// <summary>
    /// The matrix of an affine transformation: its columns are the images of the axes and the origin.
    /// </summary>
    internal static OdGeMatrix3d ToOdGeMatrix3d(Transformation t)
    {
        OdGeMatrix3d m = new OdGeMatrix3d();
        m.setCoordSystem(new OdGePoint3d(t[0, 3], t[1, 3], t[2, 3]),
                         new OdGeVector3d(t[0, 0], t[1, 0], t[2, 0]),
                         new OdGeVector3d(t[0, 1], t[1, 1], t[2, 1]),
                         new OdGeVector3d(t[0, 2], t[1, 2], t[2, 2]));
        return m;
    }

    internal static OdGeMatrix3d ToOdGeMatrix3d(Circle e)
    {
        return ToOdGeMatrix3d(e.Plane);
    }

    internal static OdGeMatrix3d ToOdGeMatrix3d(Ellipse e)
    {
        return ToOdGeMatrix3d(e.Plane);
    }

    internal static OdGeMatrix3d ToOdGeMatrix3d(Text e)
    {
        return ToOdGeMatrix3d(e.Plane);
    }

    internal static OdGeMatrix3d ToOdGeMatrix3d(Region e)
    {
        return ToOdGeMatrix3d(e.Plane);
    }

    internal static OdGeMatrix3d ToOdGeMatrix3d(Leader e)
    {
        return ToOdGeMatrix3d(e.Plane);
    }

    internal static OdGeMatrix3d ToOdGeMatrix3d(Table e)
    {
        return ToOdGeMatrix3d(e.Plane);
    }

    #endregion

    #region Dimension styles

    /// <summary>
    /// The style values a dimension is drawn with: its dimension style record with the
    /// dimension's own overrides applied. The caller disposes the record.
    /// </summary>
    internal static OdDbDimStyleTableRecord GetBlockTableRecordDimStyle(Dimension e, OdDbDimension dim)
    {
        OdDbDimStyleTableRecord style = OdDbDimStyleTableRecord.createObject();
        dim.getDimstyleData(style);
        return style;
    }

    /// <summary>
    /// Writes the dimension's own style values as overrides of the written dimension: text
    /// height and style, arrowhead size and linear scale.
    /// </summary>
    internal static void SetDimStyle(Dimension e, OdDbDimension dim, DbWriteContext data)
    {
        dim.setDimtxt(e.Height);
        dim.setDimasz(e.ArrowheadSize);
        dim.setDimlfac(e.LinearScale);

        OdDbObjectId textStyleId;
        if (data.TextStyles.TryGetValue(string.IsNullOrEmpty(e.StyleName) ? "Standard" : e.StyleName, out textStyleId))
            dim.setDimtxsty(textStyleId);
    }

    /// <summary>
    /// Sets the arrowheads of the dimension line: one block for both ends when they are the same,
    /// separate blocks otherwise.
    /// </summary>
    internal static void WriteLinearDimArrowhead(OdDbDimension dim, arrowheadType left, arrowheadType right)
    {
        if (left == right)
        {
            dim.setDimsah(false);
            dim.setDimblk(ReadAutodesk.GetArrowheadBlockId(left));
        }
        else
        {
            dim.setDimsah(true);
            dim.setDimblk1(ReadAutodesk.GetArrowheadBlockId(left));
            dim.setDimblk2(ReadAutodesk.GetArrowheadBlockId(right));
        }
    }

    static OdGeVector3d ToOdVector3d(Vector3D v)
    {
        return new OdGeVector3d(v.X, v.Y, v.Z);
    }

    #endregion

    #region Colors and entity properties

    /// <summary>
    /// A true color, or the nearest indexed color when indexed is true.
    /// </summary>
    internal static OdCmEntityColor ToOdCmEntityColor(byte r, byte g, byte b, bool indexed)
    {
        OdCmEntityColor color = new OdCmEntityColor();
        if (indexed)
            color.setColorIndex(OdCmEntityColor.lookUpACI(r, g, b));
        else
            color.setRGB(r, g, b);
        return color;
    }

    /// <summary>
    /// Copies layer, color, line type, line weight and visibility of e to the written entity.
    /// </summary>
    internal static void WriteEntityAttributes(Entity e, OdDbEntity dwgEntity, DbWriteContext data)
    {
        if (!string.IsNullOrEmpty(e.LayerName))
            dwgEntity.setLayer(e.LayerName);

        switch (e.ColorMethod)
        {
            case colorMethodType.byLayer:
                dwgEntity.setColorIndex((ushort)256);
                break;
            case colorMethodType.byParent:
                dwgEntity.setColorIndex((ushort)0);
                break;
            default:
                dwgEntity.setColor(ToOdCmEntityColor(e.Color.R, e.Color.G, e.Color.B, data.ColorMethod));
                if (e.Color.A < 255)
                    dwgEntity.setTransparency(new OdCmTransparency(e.Color.A));
                break;
        }

        if (e.LineTypeMethod == colorMethodType.byLayer)
            dwgEntity.setLinetype("ByLayer");
        else if (e.LineTypeMethod == colorMethodType.byParent)
            dwgEntity.setLinetype("ByBlock");
        else if (!string.IsNullOrEmpty(e.LineTypeName))
            dwgEntity.setLinetype(e.LineTypeName);

        dwgEntity.setLinetypeScale((double)e.LineTypeScale);

        if (e.LineWeightMethod == colorMethodType.byLayer)
            dwgEntity.setLineWeight(LineWeight.kLnWtByLayer);
        else if (e.LineWeightMethod == colorMethodType.byParent)
            dwgEntity.setLineWeight(LineWeight.kLnWtByBlock);
        else
            dwgEntity.setLineWeight(ToLineWeight(e.LineWeight));

        dwgEntity.setVisibility(e.Visible ? Visibility.kVisible : Visibility.kInvisible);
    }

    /// <summary>
    /// The nearest line weight a CAD file can hold to a width in millimetres.
    /// </summary>
    internal static LineWeight ToLineWeight(double millimetres)
    {
        int hundredths = (int)Math.Round(millimetres * 100);
        int best = lineWeights[0];
        foreach (int w in lineWeights)
        {
            if (Math.Abs(w - hundredths) < Math.Abs(best - hundredths))
                best = w;
        }
        return (LineWeight)best;
    }

    internal static attributeReferenceVisibilityType ConvertAttributeRefVisibility(int attmode)
    {
        switch (attmode)
        {
            case 0: return attributeReferenceVisibilityType.Off;
            case 2: return attributeReferenceVisibilityType.On;
            default: return attributeReferenceVisibilityType.Normal;
        }
    }

    #endregion

    #region Result buffers

    /// <summary>
    /// The value of an extended-data item by its group code: text, point, real or integer.
    /// </summary>
    internal static object GetResBufValue(OdResBuf rb, int groupCode)
    {
        if (groupCode == 1004 || (groupCode >= 310 && groupCode <= 319))
            return rb.getBinaryChunk();
        if ((groupCode >= 1010 && groupCode <= 1013) || (groupCode >= 10 && groupCode <= 39))
        {
            OdGePoint3d p = rb.getPoint3d();
            return new Point3D(p.x, p.y, p.z);
        }
        if ((groupCode >= 1040 && groupCode <= 1042) || (groupCode >= 40 && groupCode <= 59) || (groupCode >= 140 && groupCode <= 149) || (groupCode >= 210 && groupCode <= 239))
            return (double)rb.getDouble();
        if (groupCode == 1070 || (groupCode >= 60 && groupCode <= 79) || (groupCode >= 170 && groupCode <= 179) || (groupCode >= 270 && groupCode <= 289))
            return (short)rb.getInt16();
        if (groupCode == 1071 || (groupCode >= 90 && groupCode <= 99))
            return (int)rb.getInt32();
        return (string)rb.getString();
    }

    /// <summary>
    /// The value of a typed item (a dynamic block property) by its value type: real, angle, point,
    /// short, long or text.
    /// </summary>
    internal static object FromTypedValue(OdResBuf value, int valueType)
    {
        switch (valueType)
        {
            case 5001: // real
            case 5004: // angle
                return (double)value.getDouble();
            case 5002: // 2D point
            case 5009: // 3D point
                OdGePoint3d p = value.getPoint3d();
                return new Point3D(p.x, p.y, p.z);
            case 5003: // short
                return (short)value.getInt16();
            case 5010: // long
                return (int)value.getInt32();
            default:
                return (string)value.getString();
        }
    }

    #endregion
}
