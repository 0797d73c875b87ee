/*
 * Describes two parametric beam cross-sections for finite-element materials. The square section
 * takes one side length, and the T section takes height, width, flange and web thickness; each
 * derives the section area, the second moments Iv and Iw, the torsion constant TorsionK and the
 * extreme-fibre distance anyu. The T section also has a drawing path. ComputeBeamVertices stores
 * an eight-point T outline on the element's beamVerts. DrawBeam later takes such an outline,
 * extrudes it along the beam direction by the beam length, and appends end-cap triangles and eight
 * side faces to parallel point, normal, colour and texture-coordinate lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Serialization;

namespace devDept.Eyeshot.Fem
{
#region MaterialBeamSquare

    /// <summary>
    /// Square parametrical section.
    /// </summary>
    /// <remarks>
    /// <see cref="MaterialBeamSquare.SectionArea"/>, <see cref="MaterialBeamSquare.Iv"/>, <see cref="MaterialBeamSquare.Iw"/>, <see cref="MaterialBeamSquare.TorsionK"/>, <see cref="anyu"/> are calculated so that <see cref="MaterialBeamSquare.Side"/> is assigned to the square side.
    /// </remarks>
    [Serializable]
    public class MaterialBeamSquare : MaterialBeam
    {
        /// <summary>
        /// Square side length. The copy and deserialization constructors restore it without calling
        /// setSquare, so there the section values come only from the base constructor.
        /// </summary>
        public double Side;

        public MaterialBeamSquare(string name, Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double sideLen)
          : base(name, diffuse, young, poisson, yield, density, coeffOfThermExp)
        {
            Side = sideLen;
            // Runs after the base constructor, so these derived values replace whatever the base
            // assigned to the same members.
            setSquare(sideLen);
        }

        public MaterialBeamSquare(Material mat, double sideLen)
          : base(mat.Name, mat.Diffuse, mat.Young, mat.Poisson, mat.YieldStrength, mat.Density, mat.CoeffOfThermalExp)
        {
            Side = sideLen;
            setSquare(sideLen);
        }

        protected MaterialBeamSquare(MaterialBeamSquare another)
          : base(another)
        {
            Side = another.Side;
        }

        protected MaterialBeamSquare(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // The key "Side" must match the one written in GetObjectData, or deserialization fails
            // to find the value.
            Side = info.GetDouble("Side");
        }

        /// <summary>
        /// Derives every section value from the side alone. For example, side 2 gives area 4, side⁴
        /// = 16, Iv = Iw = 16/12 ≈ 1.333, TorsionK = 2.25 and anyu = 1.
        /// </summary>
        void setSquare(double side)
        {
            double a = side * side;
            double b = a * a;
            SectionArea = a;

            // Both second moments are equal because the square's two axes are interchangeable.
            Iv = Iw = b / 12.0;
            TorsionK = 0.140625 * b;

            // Distance from the centroid to the farthest edge.
            anyu = side / 2.0;
        }

        public override object Clone()
        {
            return new MaterialBeamSquare(this);
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The base data is written first, and the square then adds only its side length on top
            // of it.
            base.GetObjectData(info, context);
            info.AddValue("Side", Side);
        }

        public override MaterialSurrogate ConvertToSurrogate()
        {
            return new FemMaterialBeamSquareSurrogate(this);
        }

    }
#endregion

#region MaterialBeamT
    /// <summary>
    /// "T" shaped parametric section.
    /// </summary>
    /// <remarks>
    /// <see cref="MaterialBeamT.SectionArea"/>, <see cref="MaterialBeamT.Iv"/>, <see cref="MaterialBeamT.Iw"/>, <see cref="MaterialBeamT.TorsionK"/>, <see cref="anyu"/> are calculated so that <see cref="MaterialBeamT.Width"/>, <see cref="MaterialBeamT.Height"/>, <see cref="MaterialBeamT.Flange"/>, <see cref="MaterialBeamT.Web"/> are assigned with the width, height, flange, and web thickness respectively.
    /// </remarks>
    [System.Serializable()]
    public class MaterialBeamT : MaterialBeamI
    {

        /// <summary>
        /// Every T constructor forwards its arguments to MaterialBeamI, so this class adds no
        /// fields of its own. It changes only how the section values and the drawing geometry are
        /// produced.
        /// </summary>
        public MaterialBeamT(string name, Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double width, double height, double flange, double web)
          : base(name, diffuse, young, poisson, yield, density, coeffOfThermExp, width, height, flange, web)
        {
        }

        public MaterialBeamT(Material mat, double width, double height, double flange, double web)
          : base(mat, width, height, flange, web)
        {
        }

        protected MaterialBeamT(MaterialBeamT another)
          : base(another)
        {
        }

        protected MaterialBeamT(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Reads values in the order height, width, flange, web: h, w, f, s. Sets SectionArea, Iv,
        /// Iw, TorsionK and anyu.
        /// </summary>
        internal override void ComputeTSectionProperties(double[] values)
        {
            // The values array must hold at least four entries in this order; a shorter array
            // throws IndexOutOfRangeException.
            double h = values[0], w = values[1], f = values[2], s = values[3];
            double a, b, numerator, hw, hy, tf;

            // The section is treated as two rectangles: a strip of length h and thickness f, plus
            // a web part of length a = w − f and thickness s.
            a = w - f;
            b = h;
            this.SectionArea = b * f + a * s;

            hw = a * a;
            tf = f / 2.0;
            // First moment of area about the web's free end. The strip's centroid lies at a + f/2
            // and the web's at a/2, so hy is the centroid's distance from that end. Example: h =
            // 10, w = 10, f = 2, s = 1 gives a = 8, area 28, numerator 180 + 32 = 212 and hy ≈
            // 7.571.
            numerator = ((a + tf) * f * b) + (hw * s / 2.0);
            hy = numerator / this.SectionArea;
            var bb = b * b * b;
            var aa = hw * (a);
            var s3 = s * s * s;
            var f3 = f * f * f;
            // Each rectangle's own moment about the other axis, with no transfer terms. With the
            // example values this is (8 + 2000) / 12 ≈ 167.33.
            Iv = (s3 * a + bb * f) / 12;
            // Parallel-axis sum: each rectangle's own moment plus its area times its squared
            // centroid offset from hy. The example gives 42.667 + 6.667 + 40.816 + 102.04 ≈
            // 192.19.
            Iw = (aa * s) / 12 + (f3 * b) / 12 + f * b * (a + tf - hy) * (a + tf - hy) + s * a * (hy - a / 2) * (hy - a / 2);
            // Thin-walled open-section sum of length × thickness³ / 3 over both rectangles. The
            // example gives (80 + 8) / 3 ≈ 29.33.
            TorsionK = (b * f3 + a * s3) / 3;
            // Largest of the two distances from the centroid to the ends along w, and half the
            // height. The example picks hy ≈ 7.571 over 2.429 and 5.
            var max = Math.Max((w) - hy, hy);
            anyu = Math.Max(max, h / 2);
        }

        public override object Clone()
        {
            return new MaterialBeamT(this);
        }

        public override MaterialSurrogate ConvertToSurrogate()
        {
            return new FemMaterialBeamTSurrogate(this);
        }

        #region ComputeBeamVertices override
        /// <summary>
        /// Updates beamVerts and beamVertsColors arrays. Overrides Material.ComputeBeamVertices base implementation for MaterialBeam.
        /// </summary>
        /// <param name="el">Beam element.</param>
        /// <param name="v">Beam direction.</param>
        /// <param name="w">First local y axis.</param>
        public override void ComputeBeamVertices(Element el, Vector3D v, Vector3D w, Node no1, double deviation)
        {
            // Outline order: 0 and 1 are the top corners of the flange, 7 and 2 its lower corners,
            // 6 and 3 where the web meets the flange, and 5 and 4 the web's foot.
            Point3D[] newBeamVerts = new Point3D[8];

            // Dimensions are read from the element's material rather than this instance. A
            // material that is not a MaterialBeamT throws InvalidCastException.
            MaterialBeamT mat = (MaterialBeamT)el.Material;
            double thickflange = mat.Flange;
            // Web depth below the flange, so the flange plus the web fill the full Height.
            double thicknessWeb = mat.Height - thickflange;
            double width = mat.Width;

            double hw2, hy, tf;
            double c, ai, aj;

            ai = thicknessWeb * mat.Web;
            aj = width * thickflange;
            double distFloorFromFlange = thickflange / 2;
            hw2 = thicknessWeb * thicknessWeb;
            c = mat.Web / 2.0;
            double hwHalf = width / 2.0;


            // Centroid height above the web foot, found as first moments over area. Height 10,
            // Width 10, Flange 2, Web 1 gives web depth 8, numerator 212, area 28 and hy ≈ 7.571.
            double numerator = ((thicknessWeb + distFloorFromFlange) * thickflange * width) + (hw2 * c);
            hy = numerator / (ai + aj);
            // Moves the web foot down by hy so that the section's centroid sits on the first node.
            Point3D no1Transformed = (Point3D)no1 - v * hy;

            Point3D p0 = no1Transformed;

            Point3D p1 = p0 - w * hwHalf;

            // The top of the flange lies a full Height above the web foot.
            newBeamVerts[0] = p1 + v * mat.Height;
            newBeamVerts[1] = newBeamVerts[0] + w * width;


            // The flange's lower corners are one flange thickness below its top corners.
            newBeamVerts[7] = newBeamVerts[0] - v * thickflange;
            newBeamVerts[2] = newBeamVerts[1] - v * thickflange;

            double tWeb = mat.Web;
            // The web foot is centred on the shifted point, at half the web thickness to either
            // side along w.
            newBeamVerts[5] = no1Transformed - w * (tWeb / 2);
            newBeamVerts[4] = no1Transformed + w * (tWeb / 2);

            // The web tops rise by the web depth, which puts them level with the flange underside
            // at points 7 and 2.
            newBeamVerts[6] = (newBeamVerts[5] + (v * thicknessWeb));
            newBeamVerts[3] = (newBeamVerts[4] + (v * thicknessWeb));
            // The element must be a Beam or a Beam2D. Any other type throws on the cast in the
            // else branch.
            if (el is Beam)
                ((Beam)el).beamVerts = newBeamVerts;
            else
                ((Beam2D)el).beamVerts = newBeamVerts;
        }
        #endregion
        #region DrawBeam override
        /// <summary>
        /// Draws beam body. Overrides MaterialBeam.DrawBeam base implementation.
        /// </summary>
        /// <param name="context">Rendering context that provides drawing methods.</param>
        /// <param name="beamVerts">Array of points in local coordinate system.</param>
        /// <param name="no1New">First node's new location.</param>
        /// <param name="wNew">First local y axis transformed.</param>
        /// <param name="beamLen">Beam element length.</param>
        /// <param name="uNew">Beam direction transformed.</param>
        /// <param name="plotValue0">Value for mapping instrmentation color to node1's location.</param>
        /// <param name="plotValue1">Value for mapping instrmentation color to node2's location.</param>
        /// <param name="solved"><b>true</b> if results are available for color plotting, <b>false</b> otherwise.</param>
        /// <param name="colorTable">Instrumentation color interpolation table.</param>
        public override void DrawBeam(RenderContextBase context, Point3D[] beamVerts, Point3D no1New, Vector3D wNew, double beamLen,
            Vector3D uNew, Transformation al, double min, double max, double plotValue0, double plotValue1, bool solved,
            Color[] colorTable, bool drawStartSection, bool drawEndSection, List<Point3D> pts, List<Vector3D> normals, List<Color> colors, List<float> texCoords, bool withColors)
        {
            // Completes the transformed local frame. It supplies the normals for faces that point
            // up or down the section height.
            Vector3D vNew = Vector3D.Cross(wNew, uNew);

            Point3D p0, p1, p2, p3, p4, p5, p6, p7, p0New, p1New, p2New, p3New, p4New, p5New, p6New, p7New;


            // The points are cloned so that the optional transformation below works on these
            // copies and not on the beamVerts entries.
            p0 = (Point3D)beamVerts[0].Clone(); p1 = (Point3D)beamVerts[1].Clone();
            p7 = (Point3D)beamVerts[7].Clone(); p2 = (Point3D)beamVerts[2].Clone();
            p5 = (Point3D)beamVerts[5].Clone(); p4 = (Point3D)beamVerts[4].Clone();
            p6 = (Point3D)beamVerts[6].Clone(); p3 = (Point3D)beamVerts[3].Clone();


            // With a null al, the outline is used as stored.
            if (al != null)
            {
                p0.TransformBy(al); p1.TransformBy(al);
                p7.TransformBy(al); p2.TransformBy(al);
                p5.TransformBy(al); p6.TransformBy(al);
                p3.TransformBy(al); p4.TransformBy(al);
            }


            if (withColors)
                context.SetColorWireframe(this.Diffuse, false);

            // Start cap: 6 triangles, giving 18 vertices, coloured from plotValue0.
            if (drawStartSection)
            {
                if (withColors)
                {
                    addFaceColors(solved, 6 * 3, min, max, plotValue0, colors, texCoords);
                }

                // One normal is added per cap vertex, which keeps normals aligned index for index
                // with pts.
                Vector3D n = -1 * uNew;
                for (int i = 0; i < 6 * 3; i++)
                    normals.Add(n);

                // Two triangles cover the web rectangle, and a fan from p0 over 7, 6, 3, 2 and 1
                // covers the flange and the web top.
                pts.AddRange(new Point3D[]{p5, p4, p3,
                                              p5, p3, p6,
                                              p0, p7, p6,
                                              p0, p6, p3,
                                              p0, p3, p2,
                                              p0, p2, p1});
            }


            // The far section is the same outline pushed beamLen along uNew.
            Vector3D endingVector = uNew * beamLen;

            p0New = p0 + endingVector; p1New = p1 + endingVector;
            p7New = p7 + endingVector; p2New = p2 + endingVector;
            p5New = p5 + endingVector; p6New = p6 + endingVector;
            p3New = p3 + endingVector; p4New = p4 + endingVector;

            // End cap, coloured from plotValue1 with normal +uNew.
            if (drawEndSection)
            {
                if (withColors)
                {
                    addFaceColors(solved, 6 * 3, min, max, plotValue1, colors, texCoords);
                }

                Vector3D n = uNew;
                for (int i = 0; i < 6 * 3; i++)
                    normals.Add(n);

                // Same triangles as the start cap with the last two points of each swapped. The
                // reversed winding matches the opposite normal.
                pts.AddRange(new Point3D[]{p5New, p3New, p4New,
                                              p5New, p6New, p3New,
                                              p0New, p6New, p7New,
                                              p0New, p3New, p6New,
                                              p0New, p2New, p3New,
                                              p0New, p1New, p2New});
            }


            // Each AddFaceData call adds one side quad as two triangles between the near and far
            // outlines, one call for each of the eight outline edges. This one is the flange top,
            // from p0 to p1, facing +vNew.
            AddFaceData(min,
                       max,
                       plotValue0,
                       plotValue1,
                       solved,
                       colorTable,
                       pts,
                       normals,
                       colors,
                       texCoords,
                       vNew, new[] { p1New, p0New, p0, p0, p1, p1New },
                       withColors);
            // Right side of the web, from p4 to p3.
            AddFaceData(min,
                       max,
                       plotValue0,
                       plotValue1,
                       solved,
                       colorTable,
                       pts,
                       normals,
                       colors,
                       texCoords,
                       wNew, new[] { p4New, p3New, p4, p3, p4, p3New },
                       withColors);
            // Left side of the web, from p5 to p6.
            AddFaceData(min,
                       max,
                       plotValue0,
                       plotValue1,
                       solved,
                       colorTable,
                       pts,
                       normals,
                       colors,
                       texCoords,
                       -1 * wNew, new[] { p6New, p5New, p5, p5, p6, p6New },
                       withColors);
            // Underside of the flange to the right of the web, from p2 to p3.
            AddFaceData(min,
                       max,
                       plotValue0,
                       plotValue1,
                       solved,
                       colorTable,
                       pts,
                       normals,
                       colors,
                       texCoords,
                       -1 * vNew, new[] { p3New, p2New, p2, p2, p3, p3New },
                       withColors);

            // Right end of the flange, from p1 to p2.
            AddFaceData(min,
                        max,
                        plotValue0,
                        plotValue1,
                        solved,
                        colorTable,
                        pts,
                        normals,
                        colors,
                        texCoords,
                        wNew, new[] { p2New, p1New, p2, p1, p2, p1New },
                        withColors);
            // Left end of the flange, from p7 to p0.
            AddFaceData(min,
                       max,
                       plotValue0,
                       plotValue1,
                       solved,
                       colorTable,
                       pts,
                       normals,
                       colors,
                       texCoords,
                       -1 * wNew, new[] { p0New, p7New, p7, p7, p0, p0New },
                       withColors);

            // Underside of the flange to the left of the web, from p7 to p6.
            AddFaceData(min,
                       max,
                       plotValue0,
                       plotValue1,
                       solved,
                       colorTable,
                       pts,
                       normals,
                       colors,
                       texCoords,
                       -1 * vNew, new[] { p7New, p6New, p7, p6, p7, p6New },
                       withColors);
            // Web foot, from p5 to p4.
            AddFaceData(min,
                       max,
                       plotValue0,
                       plotValue1,
                       solved,
                       colorTable,
                       pts,
                       normals,
                       colors,
                       texCoords,
                       -1 * vNew, new[] { p5New, p4New, p5, p4, p5, p4New },
                       withColors);

        }
        #endregion
    }
#endregion
}
