/*
 * Converts Teigha drawing entities (polygon meshes, block references with their dynamic properties
 * and attributes, linear, ordinate, radial, diametric and angular dimensions, and leaders) into
 * Eyeshot entities for the ReadAutodesk reader. Each converter casts the incoming entity, reads
 * its points through ToCoordinates3d, builds the matching Eyeshot object, copies values from its
 * dimension style, and ends with ApplyEntityProperties. The dimension converters first call
 * TryExplodeDimension, and when ExplodeDimensions is set they return an exploded block reference
 * instead. Several of them call RecomputeDimBlockIfDefault before reading the text position. A
 * converter returns null when it cannot resolve a block name or finds a degenerate radius or
 * coincident extension points, and the dimension cases log this to errorLog.
 */
using System;
using System.Collections.Generic;
using Teigha.TD;
using Teigha.Core;
using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Translator object designed for .dwg/.dxf loading.
    /// </summary>
    public partial class ReadAutodesk : ReadFileAsyncWithDrawings
    {
        /// <summary>
        /// Triangulates an M by N polygon mesh. Vertices are read in iterator order and stored
        /// row-major, so grid vertex (i, j) has index j + n * i, and each grid quad becomes two
        /// triangles. Example: an open mesh with m=3 and n=4 gives (3-1)*(4-1)*2 = 12 triangles;
        /// closing N makes rN=5 and gives 2*4*2 = 16.
        /// </summary>
        devDept.Eyeshot.Entities.Entity ConvertPolygonMesh(OdDbEntity e, ReadEntityData context)
        {
            var polyMesh = e as OdDbPolygonMesh;

            var m = polyMesh.mSize();
            var n = polyMesh.nSize();

            var resMesh = new devDept.Eyeshot.Entities.Mesh();

            var rM = m;
            var rN = n;
            // A closed direction adds one extra strip of quads that joins the last row or column
            // back to the first.
            if (polyMesh.isMClosed()) rM++;
            if (polyMesh.isNClosed()) rN++;

            // The array is sized exactly for the double loop below, which writes two triangles per
            // quad, so t ends at the array length.
            resMesh.Triangles = new IndexTriangle[(rM - 1) * (rN - 1) * 2];

            var vertices = new List<Point3D>();
            var vertexIter = polyMesh.vertexIterator();
            vertexIter.start();
            while (!vertexIter.done())
            {
                // Each vertex object is opened only long enough to read its position and is
                // disposed right after.
                using (var vertex = (OdDbPolygonMeshVertex)vertexIter.objectId().openObject())
                {
                    vertices.Add(new Point3D(ToCoordinates3d(vertex.position())));
                }
                vertexIter.step();
            }

            resMesh.Vertices = vertices.ToArray();

            var t = 0;
            for (int i = 0; i < rM - 1; i++)
            {
                for (int j = 0; j < rN - 1; j++)
                {
                    // The modulo only changes the value on the extra strip of a closed direction.
                    // Example: n=4 closed, j=3 gives j1 = 4 % 4 = 0, the first column. In an open
                    // direction i+1 stays below m.
                    var i1 = (i + 1) % m;
                    var j1 = (j + 1) % n;
                    // Both triangles share the diagonal from (i, j) to (i1, j1).
                    resMesh.Triangles[t++] = new IndexTriangle(j + n * i, j1 + n * i, j1 + n * i1);
                    resMesh.Triangles[t++] = new IndexTriangle(j + n * i, j1 + n * i1, j + n * i1);
                }
            }

            ApplyEntityProperties(resMesh, polyMesh, context);

            return resMesh;
        }

        /// <summary>
        /// Resolves the referenced block name, adding the xref prefix and remapping it through the
        /// duplicated-names table. It then builds a BlockReferenceEx from position, scale factors
        /// and rotation, copies dynamic block properties, tilts the result when the normal is not
        /// +Z, and adds the attribute references.
        /// </summary>
        devDept.Eyeshot.Entities.Entity ConvertBlockReference(OdDbEntity e, ReadEntityData context)
        {
            var bRef = e as OdDbBlockReference;

            string blockRefName;

            // Any exception while resolving the block name makes the whole reference be skipped,
            // and null is returned.
            try
            {
                var name = GetObjectName(bRef.blockTableRecord());
                blockRefName = context.xrefPrefix + StripBlockMarker(name);

                // Remapping points the reference at the block's new name when its name collided
                // with another block and was renamed.
                if (context.duplicatedBlockNamesConversionTable.ContainsKey(blockRefName))
                    blockRefName = context.duplicatedBlockNamesConversionTable[blockRefName];
            }
            catch (Exception)
            {
                return null;
            }

            var insPt = ToCoordinates3d(bRef.position());

            var ins = new BlockReferenceEx(insPt[0], insPt[1], insPt[2], blockRefName, bRef.scaleFactors().sx, bRef.scaleFactors().sy, bRef.scaleFactors().sz, bRef.rotation());

            var dynBlockRef = new OdDbDynBlockReference(bRef.objectId());
            // CustomProperties is only created for dynamic blocks; other references keep whatever
            // the constructor set.
            if (dynBlockRef.isDynamicBlock())
            {
                ins.CustomProperties = new List<KeyValuePair<string, object>>();

                var properties = new OdDbDynBlockReferencePropertyArray();
                dynBlockRef.getBlockProperties(properties);
                foreach (OdDbDynBlockReferenceProperty v in properties)
                    ins.CustomProperties.Add(new KeyValuePair<string, object>(v.propertyName(), EntityConversions.FromTypedValue(v.value(), (int)v.propertyType())));
            }

            var normal = VectorToCoordinates(bRef.normal());

            // This is an exact comparison, so any normal whose Z is not exactly 1.0 gets the tilt.
            // The transform moves the insertion point to the origin, rotates the XY frame onto the
            // OCS frame of the normal, and moves back, so the insertion point stays fixed.
            if (normal[2] != 1.0)
            {
                var from = Plane.XY;
                var to = CreateOcsPlane(normal);

                var translateOrigin = new Transformation();
                translateOrigin.Translation(-insPt[0], -insPt[1], -insPt[2]);

                var rotateNormal = new Transformation();
                rotateNormal.Rotation(from.AxisX, from.AxisY, from.AxisZ, to.AxisX, to.AxisY, to.AxisZ);

                var backTranslateOrigin = new Transformation();
                backTranslateOrigin.Translation(insPt[0], insPt[1], insPt[2]);

                ins.TransformBy(backTranslateOrigin * rotateNormal * translateOrigin);
            }

            ApplyEntityProperties(ins, bRef, context);

            // add any Attribute
            var bRefIt = bRef.attributeIterator();

            for (bRefIt.start(); !bRefIt.done(); bRefIt.step())
            {
                using (var currAttr = (OdDbAttribute)bRefIt.entity())
                {
                    var attRef = CreateAttributeReference(currAttr, context);

                    // Example: sx=2 and sy=4 double the attribute's width factor and divide its
                    // height by 4.
                    attRef.WidthFactor *= Math.Abs(bRef.scaleFactors().sy / bRef.scaleFactors().sx);
                    attRef.Height /= Math.Abs(bRef.scaleFactors().sy);

                    var tag = currAttr.tag();
                    // A repeated tag is renamed through MakeUniqueAttributeTag instead of
                    // replacing the attribute already stored under it.
                    if (ins.Attributes.ContainsKey(currAttr.tag())) tag = MakeUniqueAttributeTag(ins.Attributes, tag);

                    ins.Attributes.Add(tag, attRef);
                }
            }

            return ins;
        }

        /// <summary>
        /// Appends ".R" and the lowest positive integer that is not yet a key. Example: tag "A"
        /// with "A.R1" already present returns "A.R2".
        /// </summary>
        string MakeUniqueAttributeTag(AttributeReferenceDictionary attributes, string tag)
        {
            int i = 1;
            var path = tag + ".R";
            while (attributes.ContainsKey(path + i)) i++;
            return path + i;
        }

        /// <summary>
        /// Reads the two extension-line points and the dimension-line point, and builds the OCS
        /// plane of the normal. RotatePlaneToDirection receives that plane before
        /// CreateLinearDimension uses it, and rotate180 is passed as false.
        /// </summary>
        Entity ConvertAlignedDimension(OdDbEntity e, ReadEntityData context)
        {
            var dim = e as OdDbAlignedDimension;

            Point3D from;
            Point3D to;
            Point3D dimLinePoint;
            Plane dimPlane;

            if (TryExplodeDimension(context, out Entity cmp, dim)) return cmp;
            from = new Point3D(ToCoordinates3d(dim.xLine1Point()));
            to = new Point3D(ToCoordinates3d(dim.xLine2Point()));
            dimLinePoint = new Point3D(ToCoordinates3d(dim.dimLinePoint()));
            dimPlane = CreateOcsPlane(VectorToCoordinates(dim.normal()));

            RotatePlaneToDirection(dimPlane, from, to, dimLinePoint);

            return CreateLinearDimension(dim, dimPlane, from, to, dimLinePoint, context, false);
        }

        Entity ConvertRotatedDimension(OdDbEntity e, ReadEntityData context)
        {
            var dim = e as OdDbRotatedDimension;

            if (TryExplodeDimension(context, out Entity cmp, dim)) return cmp;

            var from = new Point3D(ToCoordinates3d(dim.xLine1Point()));
            var to = new Point3D(ToCoordinates3d(dim.xLine2Point()));
            var dimLinePoint = new Point3D(ToCoordinates3d(dim.dimLinePoint()));

            var normal = CreateOcsPlane(VectorToCoordinates(dim.normal()));

            var angle = dim.rotation();

            var rotate180 = false;

            // When Utility.AreEqual, with these arguments, reports the rotation unequal to PI, the
            // OCS plane is turned by the rotation about its own Z axis at the world origin and
            // rotate180 is set. Otherwise the unturned plane is used.
            if (!Utility.AreEqual(angle, Math.PI, Utility.TwoPI))
            {
                normal.Rotate(angle, normal.AxisZ, Point3D.Origin);
                rotate180 = true;
            }

            return CreateLinearDimension(dim, normal, from, to, dimLinePoint, context, rotate180);
        }

        /// <summary>
        /// When ExplodeDimensions is set, cmp receives the block reference built from the entity's
        /// explode geometry and true is returned, even if that cast result is null; callers then
        /// return cmp directly. Otherwise cmp is null and the caller goes on converting.
        /// </summary>
        private bool TryExplodeDimension(ReadEntityData context, out Entity cmp, OdDbEntity e)
        {
            if (ExplodeDimensions)
            {
                cmp = (Entity)ExplodeToBlockReference(context, e, ExplodeText.Dimension, e.explodeGeometry, false);

                return true;
            }

            cmp = null;
            return false;
        }

        /// <summary>
        /// Shared by the aligned and rotated converters. The dimension block is recomputed first so
        /// that textPosition is meaningful, and the text point is then moved into the dimension
        /// line's position on the plane.
        /// </summary>
        Entity CreateLinearDimension(OdDbDimension dim, Plane dimPlane, Point3D from, Point3D to, Point3D dimLinePoint, ReadEntityData context, bool rotate180)
        {
            RecomputeDimBlockIfDefault(dim);

            var textPos = new Point3D(ToCoordinates3d(dim.textPosition()));

            // The arguments are passed positionally: `to` becomes the method's xLine parameter and
            // dimLinePoint becomes its `to` parameter.
            var textPosInPlane = ComputeDimensionLinePoint(dimPlane, to, dimLinePoint, textPos);

            var res = new LinearDim(dimPlane, from, to, textPosInPlane, dim.dimtxt());

            using (var dimStyle = EntityConversions.GetBlockTableRecordDimStyle(res, dim))
            {
                res.Precision = (int)dimStyle.dimdec();
                res.ExtLineOffset = dimStyle.dimexo();
                res.ExtLineExt = dimStyle.dimexe();
                // dimse1 and dimse2 suppress the extension lines, so they are negated to get the
                // show flags.
                res.ShowExtLine1 = !dimStyle.dimse1();
                res.ShowExtLine2 = !dimStyle.dimse2();

                // With separate arrowheads, dimblk1 sets the left arrow and dimblk2 the right;
                // otherwise both come from dimblk.
                if (dim.dimsah())
                {
                    res.LeftArrowhead = ParseArrowheadType(GetObjectName(dimStyle.dimblk1()));
                    res.RightArrowhead = ParseArrowheadType(GetObjectName(dimStyle.dimblk2()));
                }
                else
                {
                    res.LeftArrowhead = res.RightArrowhead = ParseArrowheadType(GetObjectName(dimStyle.dimblk()));
                }

                res.LinearScale = dimStyle.dimlfac();
            }

            ApplyDimensionText(res, dim.dimensionText(), dim.dimpost());

            ApplyEntityProperties(res, dim, context);

            return res;
        }

        /// <summary>
        /// Takes the plane from the entity, turns it by the negated horizontal rotation about its Z
        /// axis through the defining point, and then moves its origin to the ordinate origin.
        /// isUsingXAxis selects which coordinate is measured.
        /// </summary>
        Entity ConvertOrdinateDimension(OdDbEntity e, ReadEntityData context)
        {
            var dim = e as OdDbOrdinateDimension;

            if (TryExplodeDimension(context, out Entity cmp, dim)) return cmp;

            var origin = new Point3D(ToCoordinates3d(dim.origin()));
            var definingPoint = new Point3D(ToCoordinates3d(dim.definingPoint()));
            var leaderEndPoint = new Point3D(ToCoordinates3d(dim.leaderEndPoint()));

            // This must run before textPosition is read below, because it may rebuild a text
            // position left at zero.
            RecomputeDimBlockIfDefault(dim);

            var textPos = new Point3D(ToCoordinates3d(dim.textPosition()));
            var plane = new OdGePlane();
            dim.getPlane(plane, out Planarity p);
            var normal = ToPlane(plane);

            if (dim.horizontalRotation() != 0.0) normal.Rotate(-dim.horizontalRotation(), normal.AxisZ, definingPoint);
            normal.Origin = origin;

            var res = new OrdinateDim(normal, definingPoint, textPos, dim.isUsingXAxis(), dim.dimtxt());

            using (var dimStyle = EntityConversions.GetBlockTableRecordDimStyle(res, dim))
            {
                res.Precision = (int)dimStyle.dimdec();

                res.ExtLineOffset = dimStyle.dimexo();

                res.LinearScale = dimStyle.dimlfac();
            }

            ApplyDimensionText(res, dim.dimensionText(), dim.dimpost());

            ApplyEntityProperties(res, dim, context);

            return res;
        }

        /// <summary>
        /// Always explodes the entity into a block reference, whatever ExplodeDimensions is set to.
        /// </summary>
        Entity ExplodeEntityGeometry(OdDbEntity e, ReadEntityData context)
        {
            return (Entity)ExplodeToBlockReference(context, e, ExplodeText.Dimension, e.explodeGeometry, false);
        }

        /// <summary>
        /// Has the same body as ExplodeEntityGeometry and also always explodes.
        /// </summary>
        Entity ExplodeEntityGeometryAlt(OdDbEntity e, ReadEntityData context)
        {
            return (Entity)ExplodeToBlockReference(context, e, ExplodeText.Dimension, e.explodeGeometry, false);
        }

        Entity ConvertLeader(OdDbEntity e, ReadEntityData context)
        {
            var leader = e as OdDbLeader;

            if (ExplodeDimensions && TryExplodeDimension(context, out Entity cmp, leader)) return cmp;

            var plane = new OdGePlane();

            leader.getPlane(plane, out Planarity planarity);

            // When the leader annotates an MText or a block reference, that object's plane
            // replaces the leader's own plane. Any other annotation type leaves the leader's plane
            // in place.
            if (!leader.annotationObjId().isNull())
            {
                using (var entBeingAnnotated = leader.annotationObjId().openObject())
                {
                    if (entBeingAnnotated is OdDbMText)
                    {
                        ((OdDbMText)entBeingAnnotated).getPlane(plane, out planarity);
                    }
                    else
                    if (entBeingAnnotated is OdDbBlockReference)
                    {
                        ((OdDbBlockReference)entBeingAnnotated).getPlane(plane, out planarity);
                    }
                }
            }

            var normal = ToPlane(plane);

            var points = new List<Point3D>();

            var numVertices = leader.numVertices();

            // A leader with fewer than two vertices throws instead of returning null, so the
            // exception reaches the caller.
            if (numVertices < 2) throw new Exception("A leader must have at least 2 points.");

            for (int i = 0; i < numVertices; i++)
                points.Add(new Point3D(ToCoordinates3d(leader.vertexAt(i))));

            // A fresh dimension style record is filled with the leader's dimension style data so
            // its leader arrow block can be read.
            var i2 = OdDbDimStyleTableRecord.createObject();
            leader.getDimstyleData(i2);

            var arrowType = ParseArrowheadType(GetObjectName(i2.dimldrblk()));

            var spline = leader.isSplined();

            var res = new Leader(normal, points.ToArray(), leader.hasHookLine(), leader.isHookLineOnXDir(), arrowType, leader.dimasz(), leader.dimscale())
            {
                ShowArrowHead = leader.hasArrowHead()
            };

            ApplyEntityProperties(res, leader, context);

            return res;
        }

        /// <summary>
        /// Opens the object and returns its name. Symbol table records, mline styles and materials
        /// give their own names, and a placeholder is looked up by id in the plot style name
        /// dictionary. Any other object gives its class name, and a null open result gives an empty
        /// string. ParseArrowheadType maps an empty string to Default.
        /// </summary>
        static string GetObjectName(OdDbObjectId o)
        {
            using (var symbRec = o.openObject())
            {
                if (symbRec == null) return string.Empty;

                // Symbol table record
                if (symbRec is OdDbSymbolTableRecord) return ((OdDbSymbolTableRecord)symbRec).getName();

                if (symbRec is OdDbMlineStyle) return ((OdDbMlineStyle)symbRec).name();

                // handle case for plot style, which is stored in a dictionary
                if (symbRec is OdDbPlaceHolder)
                    return ((OdDbDictionary)o.database().getPlotStyleNameDictionaryId().openObject()).nameAt(o);

                if (symbRec is OdDbMaterial) return ((OdDbMaterial)symbRec).name();

                return symbRec.isA().name();
            }
        }

        /// <summary>
        /// Every coordinate converter below passes each component through ClampCoordinate.
        /// </summary>
        static double[] ToCoordinates2d(OdGePoint2d e)
        {
            return new[] { ClampCoordinate(e.x), ClampCoordinate(e.y) };
        }

        static double[] VectorToCoordinates(OdGeVector3d e)
        {
            return new[] { ClampCoordinate(e.x), ClampCoordinate(e.y), ClampCoordinate(e.z) };
        }

        static Vector3D VectorToVector3D(OdGeVector3d e)
        {
            return new Vector3D(VectorToCoordinates(e));
        }

        internal static double[] ToCoordinates3d(OdGePoint3d e)
        {
            return new[] { ClampCoordinate(e.x), ClampCoordinate(e.y), ClampCoordinate(e.z) };
        }

        internal static Point3D ToPoint3D(OdGePoint3d e)
        {
            return new Point3D(ToCoordinates3d(e));
        }

        /// <summary>
        /// Reads the origin and the two in-plane axes from the Teigha plane's coordinate system,
        /// all clamped, and builds the Eyeshot plane from them.
        /// </summary>
        internal static Plane ToPlane(OdGePlane t)
        {
            var center = new OdGePoint3d();
            var axis1 = new OdGeVector3d();
            var axis2 = new OdGeVector3d();
            t.getCoordSystem(center, axis1, axis2);
            return new Plane(new Point3D(ToCoordinates3d(center)), new Vector3D(VectorToCoordinates(axis1)), new Vector3D(VectorToCoordinates(axis2)));
        }

        /// <summary>
        /// Magnitudes strictly above 1e12 become 0.0. Example: 2e12 gives 0, -5 stays -5, and
        /// exactly 1e12 is kept. NaN fails the comparison and is returned unchanged.
        /// </summary>
        static double ClampCoordinate(double a)
        {
            if (Math.Abs(a) > 1e+012) return 0.0;
            return a;
        }

        /// <summary>
        /// Matching ignores case through ToUpper. Any other name, including the empty string, gives
        /// Default.
        /// </summary>
        private static arrowheadType ParseArrowheadType(string v)
        {
            switch (v.ToUpper())
            {
                case "_DOTSMALL": return arrowheadType.Dot;
                case "_NONE": return arrowheadType.None;
                case "_CLOSEDFILLED": return arrowheadType.ClosedFilled;
            }
            return arrowheadType.Default;
        }

        /// <summary>
        /// Reverse of ParseArrowheadType for the three named types. Default and any other value
        /// give an empty string.
        /// </summary>
        internal static string ArrowheadTypeName(arrowheadType v)
        {
            var res = string.Empty;
            switch (v)
            {
                case arrowheadType.None:
                    res = "_NONE";
                    break;
                case arrowheadType.Dot:
                    res = "_DOTSMALL";
                    break;
                case arrowheadType.ClosedFilled:
                    res = "_CLOSEDFILLED";
                    break;
                default:
                    res = string.Empty;
                    break;
            }
            return res;
        }

        /// <summary>
        /// The name of the arrowhead block a dimension style takes for the arrowhead; the style
        /// resolves it to the block of the drawing. Default gives an empty name, the style's own.
        /// </summary>
        internal static string GetArrowheadBlockId(arrowheadType v)
        {
            return ArrowheadTypeName(v);
        }

        /// <summary>
        /// Moves textPos along the plane's AxisY by the AxisY component of the gap between `to` and
        /// textPos projected on the segment from xLine to xLine + AxisY. Example: AxisY (0,1,0),
        /// xLine at the origin, to (5,3,0) and textPos (2,1,0) give projection (0,1,0), gap
        /// (5,2,0), component 2 and result (2,3,0).
        /// </summary>
        static Point3D ComputeDimensionLinePoint(Plane dimplane, Point3D xLine, Point3D to, Point3D textPos)
        {
            var horizontalOnDimPlane = new Segment3D(xLine, xLine + dimplane.AxisY);
            var projectedTextPos = textPos.ProjectTo(horizontalOnDimPlane);
            return textPos + Vector3D.Dot(Vector3D.Subtract(to, projectedTextPos), dimplane.AxisY) * dimplane.AxisY;
        }

        /// <summary>
        /// Recomputes only when the dimension uses its default text position and all three clamped
        /// coordinates are exactly zero. Coordinates beyond 1e12 count as zero because they are
        /// clamped.
        /// </summary>
        void RecomputeDimBlockIfDefault(OdDbDimension dim)
        {
            var textPos = ToCoordinates3d(dim.textPosition());

            if (dim.isUsingDefaultTextPosition())
            {
                if (Array.TrueForAll((double[])textPos, x => x == 0.0))
                {
                    dim.recomputeDimBlock(true);
                }
            }
        }

        /// <summary>
        /// The radius is the distance from the center to the chord point, and a radius below 1e-12
        /// is logged and the dimension is dropped. The arrowhead comes from dimblk2.
        /// </summary>
        Entity ConvertRadialDimension(OdDbEntity e, ReadEntityData context)
        {
            var dim = e as OdDbRadialDimension;

            if (TryExplodeDimension(context, out Entity cmp, dim)) return cmp;

            var center = new Point3D(ToCoordinates3d(dim.center()));
            var chord = new Point3D(ToCoordinates3d(dim.chordPoint()));

            RecomputeDimBlockIfDefault(dim);

            var textPos = new Point3D(ToCoordinates3d(dim.textPosition()));

            var dimplane = CreateOcsPlane(VectorToCoordinates(dim.normal()));

            var radius = Point3D.Distance(center, chord);

            if (radius < 1e-12)
            {
                errorLog.AppendLine(string.Format("{0}: Radius too small to store. Dimension has been discarded.", GetHandleString(e)));
                return null;
            }

            var circle = new Circle(dimplane, center, radius);

            var res = new RadialDim(circle, textPos, dim.dimtxt());

            using (var dimStyle = EntityConversions.GetBlockTableRecordDimStyle(res, dim))
            {
                res.Precision = (int)dimStyle.dimdec();

                res.Arrowhead = ParseArrowheadType(GetObjectName(dimStyle.dimblk2()));

                res.LinearScale = dimStyle.dimlfac();
            }

            // A nonzero dimcen shows the center mark, and its absolute value is the mark size, so
            // the sign only affects whether the mark is shown.
            res.ShowCenterMark = dim.dimcen() != 0.0;
            res.CenterMarkSize = Math.Abs(dim.dimcen());

            // The leader is trimmed for every dimtmove value except 2.
            res.TrimLeader = (dim.dimtmove() != 2);

            ApplyDimensionText(res, dim.dimensionText(), dim.dimpost());

            ApplyEntityProperties(res, dim, context);

            return res;
        }

        /// <summary>
        /// The center is the midpoint of the chord point and the far chord point. Example: (0,0,0)
        /// and (10,0,0) give center (5,0,0) and radius 5. dimblk2 sets the left arrow and dimblk1
        /// the right.
        /// </summary>
        Entity ConvertDiametricDimension(OdDbEntity e, ReadEntityData context)
        {
            var dim = e as OdDbDiametricDimension;

            if (TryExplodeDimension(context, out Entity cmp, dim)) return cmp;

            var chord = new Point3D(ToCoordinates3d(dim.chordPoint()));
            var farChordPoint = new Point3D(ToCoordinates3d(dim.farChordPoint()));
            var textPos = new Point3D(ToCoordinates3d(dim.textPosition()));

            var center = ((chord + farChordPoint) / 2.0);
            var dimplane = CreateOcsPlane(VectorToCoordinates(dim.normal()));

            var radius = Point3D.Distance(center, chord);

            if (radius < 1e-12)
            {
                errorLog.AppendLine(string.Format("{0}: Radius too small to store. Dimension has been discarded.", GetHandleString(e)));
                return null;
            }

            var circle = new Circle(dimplane, center, radius);

            var res = new DiametricDim(circle, textPos, dim.dimtxt());

            using (var dimStyle = EntityConversions.GetBlockTableRecordDimStyle(res, dim))
            {
                res.Precision = (int)dimStyle.dimdec();

                res.LeftArrowhead = ParseArrowheadType(GetObjectName(dimStyle.dimblk2()));
                res.RightArrowhead = ParseArrowheadType(GetObjectName(dimStyle.dimblk1()));

                res.LinearScale = dimStyle.dimlfac();
            }

            res.ShowCenterMark = dim.dimcen() != 0.0;
            res.CenterMarkSize = Math.Abs(dim.dimcen());

            ApplyDimensionText(res, dim.dimensionText(), dim.dimpost());

            ApplyEntityProperties(res, dim, context);

            return res;
        }

        /// <summary>
        /// Builds an angular dimension from a center and two extension-line points on the plane the
        /// entity reports. Precision comes from dimadec, which holds angular decimals, and not from
        /// dimdec.
        /// </summary>
        Entity ConvertAngularDimension3Point(OdDbEntity e, ReadEntityData context)
        {
            var dim = e as OdDb3PointAngularDimension;

            if (TryExplodeDimension(context, out Entity cmp, dim)) return cmp;

            var center = new Point3D(ToCoordinates3d(dim.centerPoint()));
            var xLine1 = new Point3D(ToCoordinates3d(dim.xLine1Point()));
            var xLine2 = new Point3D(ToCoordinates3d(dim.xLine2Point()));
            var radius = center.DistanceTo(xLine1);

            // Extension points that coincide within 1e-12 cause the dimension to be discarded.
            if (Point3D.AreEqual(xLine1, xLine2, 1e-12))
            {
                errorLog.AppendLine(string.Format("{0}: Minimum radius criteria not met. Dimension has been discarded.", GetHandleString(e)));
                return null;
            }

            var textPos = new Point3D(ToCoordinates3d(dim.textPosition()));

            var dimplane = new OdGePlane();
            dim.getPlane(dimplane, out Planarity p);

            var res = new AngularDim(ToPlane(dimplane), center, xLine1, xLine2, textPos, dim.dimtxt());

            using (var dimStyle = EntityConversions.GetBlockTableRecordDimStyle(res, dim))
            {
                res.Precision = (int)dimStyle.dimadec();
                res.LinearScale = dimStyle.dimlfac();
            }

            ApplyDimensionText(res, dim.dimensionText(), dim.dimpost());

            ApplyEntityProperties(res, dim, context);

            return res;
        }

        /// <summary>
        /// Builds Eyeshot lines from the two extension-line start and end points and passes them
        /// with the arc point, which places the dimension arc, on the entity's own plane.
        /// </summary>
        Entity ConvertAngularDimension2Line(OdDbEntity e, ReadEntityData context)
        {
            var dim = e as OdDb2LineAngularDimension;

            if (TryExplodeDimension(context, out Entity cmp, dim)) return cmp;

            var arcPoint = new Point3D(ToCoordinates3d(dim.arcPoint()));
            var xLine1Start = new Point3D(ToCoordinates3d(dim.xLine1Start()));
            var xLine1End = new Point3D(ToCoordinates3d(dim.xLine1End()));
            var xLine2Start = new Point3D(ToCoordinates3d(dim.xLine2Start()));
            var xLine2End = new Point3D(ToCoordinates3d(dim.xLine2End()));

            RecomputeDimBlockIfDefault(dim);

            var textPos = new Point3D(ToCoordinates3d(dim.textPosition()));

            var dimPlane = new OdGePlane();
            dim.getPlane(dimPlane, out Planarity p);

            var dimPlane2 = ToPlane(dimPlane);

            var line1 = new Line(xLine1Start, xLine1End);
            var line2 = new Line(xLine2Start, xLine2End);

            var res = new AngularDim(dimPlane2, line1, line2, arcPoint, textPos, dim.dimtxt());

            using (var dimStyle = EntityConversions.GetBlockTableRecordDimStyle(res, dim))
            {
                res.Precision = (int)dimStyle.dimadec();
                res.LinearScale = dimStyle.dimlfac();
            }

            ApplyDimensionText(res, dim.dimensionText(), dim.dimpost());

            ApplyEntityProperties(res, dim, context);

            return res;
        }

        /// <summary>
        /// Wraps the Teigha entity in EntityProperties and hands it to the overload that takes that
        /// wrapper, so every converter shares one path for copying properties.
        /// </summary>
        internal void ApplyEntityProperties(devDept.Eyeshot.Entities.Entity e, OdDbEntity attDef, ReadEntityData context)
        {
            var asAtt = new EntityProperties(attDef);

            ApplyEntityProperties(e, asAtt, context);
        }
    }
}
