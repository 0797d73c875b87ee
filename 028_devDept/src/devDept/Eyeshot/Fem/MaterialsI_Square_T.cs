using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing;
using devDept.Graphics;
using devDept.Geometry;

namespace devDept.Eyeshot.Fem
{
    /// <summary>
    /// Stores information about an 'I' shaped beam section
    /// </summary>
    public class MaterialBeamI : MaterialBeamRect
    {
        #region Public fields
        public double Flange;
        /// <summary>
        /// Web thickness, found at index 3 of the dimension array.
        /// </summary>
        public double Web;
        #endregion

        /// <summary>
        /// The base gets the four dimensions in the order width, height, flange, web, which is the
        /// order ComputeSectionProperties indexes. Flange and Web are set only after the base
        /// constructor returns.
        /// </summary>
        public MaterialBeamI(string name, Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double width, double height, double flange, double web) :
        base(name, diffuse, young, poisson, yield, density, coeffOfThermExp, new double[]{width, height, flange, web})
        {
            Flange = flange;
            Web = web;
        }

        /// <summary>
        /// Each call takes the next value of MaterialBeam.defaultNameCounter, so every generated name gets a new
        /// number.
        /// </summary>
        [Obsolete("Use the constructor that accepts the name as first parameter instead.")]
        public MaterialBeamI(Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double width, double height, double flange, double web) :
            this(String.Format(@"Material_{0}", MaterialBeam.defaultNameCounter++), diffuse, young, poisson, yield, density, coeffOfThermExp, width, height, flange, web) { }

        /// <summary>
        /// Takes the material values from mat through the base constructor and passes the same
        /// four-dimension array as the named constructor.
        /// </summary>
        public MaterialBeamI(Material mat, double width, double height, double flange, double web) : 
            base(mat, new double[] { width, height, flange, web })
        {            
            Flange = flange;
            Web = web;
        }

        #region CLONE METHODS

        /// <summary>
        /// Width and Height are assigned again here after the base copy constructor, together with
        /// the two fields this class adds.
        /// </summary>
        protected MaterialBeamI(MaterialBeamI another) : base(another)
        {
            Width = another.Width;
            Height = another.Height;
            Flange = another.Flange;
            Web = another.Web;
        }

        #endregion

        /// <summary>
        /// Example with w=100, h=200, f=10, s=6: hi=180 is the clear web height between the
        /// flanges, and SectionArea = 2*100*10 + 180*6 = 3080. The array needs at least four
        /// values, or indexing throws IndexOutOfRangeException.
        /// </summary>
        internal override void ComputeSectionProperties(double[] dimensions)
        {
            double w = dimensions[0];
            double h = dimensions[1];
            double f = dimensions[2];
            double s = dimensions[3];

            // wi is the full width, so each flange spans the whole section width.
            double hi = h - 2 * f;
            double wi = w;

            SectionArea = 2 * wi * f + hi * s;

            // Iv adds the web (s^3*hi/12) and both flanges (w^3*f/12 each). Iw adds each flange's
            // own term plus, by the parallel axis theorem, its area times the square of (hi+f)/2,
            // the distance of the flange centroid from mid-height. With the example Iv ≈ 1,669,907
            // and Iw ≈ 2,916,000 + 2*(8,333 + 9,025,000) ≈ 20,982,667.
            double wi3 = wi * wi * wi ;
            double hi3 = hi * hi * hi;
            double f3 = f * f * f;
            double s3 = s * s * s;


            // Principal axis of a cross-section
            // the axis passing through centroid of the cross-section, and about which the area moment of inertia is a maximum, and product of inertia is zero.

            // v principal axis
            Iv = (s3 * hi + 2 * wi3 * f) / 12;
            // w principal axis
            Iw = hi3 * s / 12 + 2 * (f3 * wi / 12 + f * wi * (hi + f) * (hi + f) / 4);

            // Sum of length times thickness cubed over three, for the two flanges and the web:
            // (2*100*1000 + 216*180)/3 ≈ 79,627 for the example.
            TorsionK = (2 * wi * f3 + s3 * hi) / 3;

            // anyu takes the larger of half the width and half the height, which is 100 in the
            // example.
            anyu = anyu = Math.Max(w / 2, h / 2);
        }

        /// <summary>
        /// Built by the protected copy constructor.
        /// </summary>
        public override object Clone()
        {
            return new MaterialBeamI(this);
        }

        // Convert to Surrogate
        public override Serialization.MaterialSurrogate ConvertToSurrogate()
        {
            return new Serialization.FemMaterialBeamISurrogate(this);
        }

        /// <summary>
        /// Reads the dimensions from el.Material, cast to MaterialBeamI, rather than from this
        /// instance. v is the height direction of the section and w the width direction.
        /// </summary>
        public override void ComputeBeamVertices(Element el, Vector3D v, Vector3D w, Node no1, double deviation)
        {
            MaterialBeamI mat = (MaterialBeamI)el.Material;

            // Here f is half the full height, not a flange thickness, and w_ is half the width.
            double f = mat.Height / 2;
            double w_ = mat.Width / 2;

            // hi is the clear web height and hmed is half of it; hw is half the web thickness.
            double hi = mat.Height - 2 * mat.Flange;
            double hmed = hi / 2;

            double hw = mat.Web / 2;

            // The twelve points trace the outline in order. b0 and b5 are the outer corners on the
            // -w side, b6 and b11 those on the +w side, b1, b4, b7 and b10 are the inner flange
            // corners, and b2, b3, b8 and b9 are the web corners. Consecutive indices, wrapping
            // from 11 to 0, are the two ends of one edge.
            Point3D[] b = new Point3D[12];

            // Both points lie on the node's v line: centroid is half the full height below no1 and
            // cmed is half the web height below it, so no1 sits at mid-height of the section.
            Point3D centroid = (Point3D)no1 - v * f; // Baricentro
            Point3D cmed = (Point3D)no1 - v * hmed;

            // Outer rectangle, going up the -w side, across the top and down the +w side.
            b[0] = centroid - w * w_;
            b[5] = b[0] + v * (2 * f);
            b[6] = b[5] + w * (2 * w_);
            b[11] = b[6] - v * (2 * f);

            // Inner flange corners, placed at the two ends of the web height.
            b[1] = cmed - w * w_;
            b[4] = b[1] + v * hi;
            b[7] = b[4] + w * (2 * w_);
            b[10] = b[7] - v * hi;

            // Web corners, half the web thickness to either side of the v line.
            b[2] = cmed - w * hw;
            b[3] = b[2] + v * hi;
            b[8] = b[3] + w * (2 * hw);
            b[9] = b[8] - v * hi;
            

            // el must be a Beam or a Beam2D; any other type fails at the Beam2D cast.
            if(el is Beam)
                ((Beam)el).beamVerts = b;
            else
                ((Beam2D)el).beamVerts = b;
        }

        /// <summary>
        /// beamVerts must hold the twelve points in the order ComputeBeamVertices builds them. Each
        /// cap appends 30 points and 30 normals.
        /// </summary>
        public override void DrawBeam(RenderContextBase context, Point3D[] beamVerts, Point3D no1New, Vector3D wNew, double beamLen, Vector3D uNew, Align3D al, double min, double max, double plotValue0, double plotValue1, bool solved, Color[] colorTable, bool drawStartSection, bool drawEndSection, List<Point3D> pts, List<Vector3D> normals, List<Color> colors, List<float> texCoords, bool withColors)
        {
            // The alignment below is applied to these Clone results, not to the entries of
            // beamVerts.
            Point3D b0 = (Point3D)((ICloneable)beamVerts[0]).Clone();
            Point3D b1 = (Point3D)((ICloneable)beamVerts[1]).Clone();
            Point3D b2 = (Point3D)((ICloneable)beamVerts[2]).Clone();
            Point3D b3 = (Point3D)((ICloneable)beamVerts[3]).Clone();
            Point3D b4 = (Point3D)((ICloneable)beamVerts[4]).Clone();
            Point3D b5 = (Point3D)((ICloneable)beamVerts[5]).Clone();
            Point3D b6 = (Point3D)((ICloneable)beamVerts[6]).Clone();
            Point3D b7 = (Point3D)((ICloneable)beamVerts[7]).Clone();
            Point3D b8 = (Point3D)((ICloneable)beamVerts[8]).Clone();
            Point3D b9 = (Point3D)((ICloneable)beamVerts[9]).Clone();
            Point3D b10 = (Point3D)((ICloneable)beamVerts[10]).Clone();
            Point3D b11 = (Point3D)((ICloneable)beamVerts[11]).Clone();

            // When al is null, the points are used as given.
            if (al != null)
            {
                b0.TransformBy(al);
                b1.TransformBy(al);
                b2.TransformBy(al);
                b3.TransformBy(al);
                b4.TransformBy(al);
                b5.TransformBy(al);
                b6.TransformBy(al);
                b7.TransformBy(al);
                b8.TransformBy(al);
                b9.TransformBy(al);
                b10.TransformBy(al);
                b11.TransformBy(al);
            }

            Point3D c0, c1, c2, c3, c4, c5, c6, c7, c8, c9, c10, c11;
            Vector3D n;

            // +nn is the normal for the top face and the upper faces of the bottom flange, and -nn
            // for the bottom face and the undersides of the top flange. ±wNew serve the faces that
            // look across the width.
            Vector3D nn = Vector3D.Cross(wNew, uNew);

            //drawing  wire frame
            if (withColors)
                context.SetColorWireframe(Diffuse, false);

            // Start cap: aisa gets 30, the number of cap points appended below.
            if (drawStartSection)
            {
                if (withColors)
                    aisa(solved, 30, min, max, plotValue0, colorTable, colors, texCoords);

                // The cap faces backwards along the beam, against uNew.
                n = -1 * uNew;
                //normales para tapas
                normals.AddRange(new Vector3D[] { n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n });

                // Ten triangles: four fanned from b0 cover the bottom flange, two cover the web
                // rectangle b2-b3-b8-b9, and four fanned from b5 cover the top flange.
                pts.AddRange(new Point3D[] {b0, b2, b1, b0, b9, b2, b0, b10, b9, b0, b11, b10,
                                            b2, b9, b8, b2, b8, b3, b5, b4, b3, b5, b3, b8, b5, b8, b7, b5, b7, b6});
            }

            // The far-end points c0 to c11 are the start points moved beamLen along uNew.
            Vector3D aux = uNew * beamLen;

            c0 = b0 + aux;
            c1 = b1 + aux;
            c2 = b2 + aux;
            c3 = b3 + aux;
            c4 = b4 + aux;
            c5 = b5 + aux;
            c6 = b6 + aux;
            c7 = b7 + aux;
            c8 = b8 + aux;
            c9 = b9 + aux;
            c10 = b10 + aux;
            c11 = b11 + aux;


            // End cap, which is given plotValue1 instead of plotValue0.
            if (drawEndSection)
            {
                if (withColors)
                    aisa(solved, 30, min, max, plotValue1, colorTable, colors, texCoords);

                n = uNew;

                normals.AddRange(new Vector3D[] { n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n, n });

                // The same ten triangles as the start cap, with two vertices of each swapped, so
                // their winding is reversed to match the normal uNew.
                pts.AddRange(new Point3D[] { c0, c1, c2, c0, c2, c9, c0, c9, c10, c0, c10, c11,
                                             c2, c8, c9, c2, c3, c8, c5, c3, c4, c5, c8, c3, c5, c7, c8, c5, c6, c7 });
            }

            // Each AddFaceData call adds one side wall: two triangles joining an outline edge at
            // the start to the same edge at the far end, with one flat normal. The twelve calls
            // cover the twelve outline edges, and this first one is the top face b5-b6.
            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                    nn, new Point3D[] { c6, c5, b5, b5, b6, c6 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                    wNew, new Point3D[] { c11, c10, b10, b10, b11, c11 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   nn, new Point3D[] { c10, c9, b10, b9, b10, c9 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   -1 * wNew, new Point3D[] { c1, c0, b1, b0, b1, c0 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   nn, new Point3D[] { c2, c1, b1, b1, b2, c2 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   wNew, new Point3D[] { c9, c8, b9, b8, b9, c8 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   -1 * wNew, new Point3D[] { c3, c2, b2, b2, b3, c3 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   -1 * nn, new Point3D[] { c8, c7, b7, b7, b8, c8 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   wNew, new Point3D[] { c7, c6, b7, b6, b7, c6 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   -1 * wNew, new Point3D[] { c5, c4, b4, b4, b5, c5 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   -1 * nn, new Point3D[] { c4, c3, b4, b3, b4, c3 }, withColors);

            // Last wall, the bottom face along edge b11-b0, which closes the ring.
            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   -1 * nn, new Point3D[] { c0, c11, b0, b11, b0, c11 }, withColors);
        }

    }

    /// <summary>
    /// Stores information about a squared shaped beam section.
    /// </summary>
	public class MaterialBeamSquare : MaterialBeam
    {
        #region Public fields

        /// <summary>
        /// Side length of the solid square section.
        /// </summary>
        public double Side;
        #endregion

        public MaterialBeamSquare(string name, Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double sideLen) : 
        base(name, diffuse, young, poisson, yield, density, coeffOfThermExp){ Side = sideLen; ComputeSquareSection(sideLen); }

        /// <summary>
        /// Copies the name, colour and mechanical values from mat one by one, then computes the
        /// section from sideLen.
        /// </summary>
        public MaterialBeamSquare(Material mat, double sideLen) : 
        base(mat.Name, mat.Diffuse, mat.Young, mat.Poisson, mat.YieldStrength, mat.Density, mat.CoeffOfThermalExp) { Side = sideLen; ComputeSquareSection(sideLen); }

        #region CLONE METHODS

        protected MaterialBeamSquare(MaterialBeamSquare another) : base(another) { Side = another.Side; }

        #endregion

        /// <summary>
        /// Takes the next value of MaterialBeam.defaultNameCounter, the same counter the other beam
        /// types' obsolete constructors use.
        /// </summary>
        [Obsolete("Use the constructor that accepts the name as first parameter instead.")]
        public MaterialBeamSquare(Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double sideLen) : 
        this(String.Format(@"Material_{0}", MaterialBeam.defaultNameCounter++), diffuse, young, poisson, yield, density, coeffOfThermExp, sideLen) { }

        /// <summary>
        /// Example with a=2: area 4, a2 = 16, Iv = Iw = 16/12 ≈ 1.333, TorsionK = 0.140625*16 =
        /// 2.25, anyu = 1. Note that a2 is the side to the fourth power, not twice the area.
        /// </summary>
        private void ComputeSquareSection(double a)
        {
            double area = a * a;

            double a2 = area * area;

            SectionArea = area;
            Iv = Iw = a2 / 12; // Moment of Inertia

            // approximation
             TorsionK = 0.140625 * a2;

            anyu = a / 2;

        }

        public override object Clone()
        {
            return new MaterialBeamSquare(this);
        }

        // Convert to Surrogate
        public override Serialization.MaterialSurrogate ConvertToSurrogate()
        {
            return new Serialization.FemMaterialBeamSquareSurrogate(this);
        }

    }

    /// <summary>
    /// Stores information a 'T' shaped beam section
    /// </summary>
    public class MaterialBeamT : MaterialBeamI
    {

        /// <summary>
        /// Passes the four dimensions on unchanged, so ComputeSectionProperties receives {width,
        /// height, flange, web}.
        /// </summary>
        public MaterialBeamT(string name, Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double width, double height, double flange, double web) :
        base(name, diffuse, young, poisson, yield, density, coeffOfThermExp, width, height, flange, web) { }

        /// <summary>
        /// Name numbering shares MaterialBeam.defaultNameCounter with the other beam types.
        /// </summary>
        [Obsolete("Use the constructor that accepts the name as first parameter instead.")]
        public MaterialBeamT(Color diffuse, double young, double poisson, double yield, double density, double coeffOfThermExp, double width, double height, double flange, double web) :
            this(String.Format(@"Material_{0}", MaterialBeam.defaultNameCounter++), diffuse, young, poisson, yield, density, coeffOfThermExp, width, height, flange, web) { }



        /// <summary>
        /// Goes through MaterialBeamI's material-based constructor, which builds the same dimension
        /// array.
        /// </summary>
        public MaterialBeamT(Material mat, double width, double height, double flange, double web) : 
            base(mat, width, height, flange, web) { }
       
        #region CLONE METHODS

        protected MaterialBeamT(MaterialBeamT another) : base(another)
        {
            Width = another.Width;
            Height = another.Height;
            Flange = another.Flange;
            Web = another.Web;
        }

        #endregion

        /// <summary>
        /// Here s comes from index 2 (flange thickness) and f from index 3 (web thickness), the
        /// reverse of how these letters are used in MaterialBeamI. Example with w=100, h=120, s=20,
        /// f=10: hi = 100 is the stem height below the flange, and SectionArea = 100*20 + 100*10 =
        /// 3000.
        /// </summary>
        internal override void ComputeSectionProperties(double[] dimensions)
        {
            double w = dimensions[0];
            double h = dimensions[1];
            double s = dimensions[2];
            double f = dimensions[3];

            double hi = h - s;
            double wi = w;

            SectionArea = wi * s + hi * f;


            double hi2 = hi * hi;

            // xg is the height of the centroid above the free end of the stem. It is the flange
            // area times its mid-height hi+s/2, plus the stem area times hi/2, divided by the
            // total area. For the example, (110*2000 + 100*1000/2)/3000 = 90.
            double xg = ((hi + s / 2) * s * wi + hi2 * f / 2) / SectionArea;

            // Iv sums the stem and the flange about their shared centre line, giving 1,675,000 for
            // the example. Iw adds each part's own term plus its area times the squared distance
            // from its centroid to xg: 833,333 + 66,667 + 2000*20^2 + 1000*40^2 = 3,300,000.
            double w3 = w * w * w;
            double hi3 = hi2 * hi;
            double f3 = f * f * f;
            double s3 = s * s * s;


            // Principal axis of a cross-section
            // the axis passing through centroid of the cross-section, and about which the area moment of inertia is a maximum, and product of inertia is zero.

            // v principal axis
            Iv = (f3 * hi + w3 * s) / 12;
            // w principal axis
            Iw = hi3 * f / 12 + s3 * w / 12 + s * w * (hi + s / 2 - xg) * (hi + s / 2 - xg)  + f * hi * (xg - hi / 2) * (xg - hi / 2) ;

            TorsionK = (w * s3 + hi * f3) / 3;

            // Takes the larger of the distances from the centroid to the flange top (h-xg = 30)
            // and to the stem end (xg = 90), then the larger of that and half the width (50),
            // which gives 90.
            double wmax = Math.Max(h - xg, xg);
            anyu = Math.Max(wmax, w / 2);
        }


        public override object Clone()
        {
            return new MaterialBeamT(this);
        }

        // Convert to Surrogate
        public override Serialization.MaterialSurrogate ConvertToSurrogate()
        {
            return new Serialization.FemMaterialBeamTSurrogate(this);
        }

        /// <summary>
        /// Reads the dimensions from el.Material, cast to MaterialBeamT. It recomputes xg with the
        /// same formula as ComputeSectionProperties so the ring can be placed with no1 at the
        /// centroid height.
        /// </summary>
        public override void ComputeBeamVertices(Element el, Vector3D v, Vector3D w, Node no1, double deviation)
        {
            MaterialBeamT mat = (MaterialBeamT)el.Material;

            // s is the flange thickness and hi is the stem height below the flange.
            double s = mat.Flange;
            double hi = mat.Height - s;
            double wi = mat.Width;

            // Centroid
            double a = wi * s + hi * mat.Web;
            double xg = ((hi + s / 2) * s * wi + hi * hi * mat.Web / 2) / a;

            double wv = mat.Web / 2;
            double w_ = mat.Width / 2;

            // Eight points trace the outline in order: b0 and b1 are the flange top corners, b2
            // and b7 its lower corners on the +w and -w sides, b3 and b6 the points where the stem
            // meets the flange, and b4 and b5 the stem end. Consecutive indices, wrapping from 7
            // to 0, share an edge.
            Point3D[] b = new Point3D[8];

            // This point is the middle of the stem's free end, xg below no1 along v, which puts
            // no1 at the section's centroid height. bojo is the same point moved half the width to
            // the -w side.
            Point3D centroid = (Point3D)no1 - v * xg; // Baricentro
            Point3D bojo = centroid - w * w_;

            // In the example, b0 lies Height - xg = 30 above no1 along v.
            b[0] = bojo + v * (mat.Height);
            b[1] = b[0] + w * wi;
            b[7] = b[0] - v * s;
            b[2] = b[1] - v * s;

            // Stem corners, half the web thickness to either side of the v line, running from the
            // free end up to the flange underside.
            b[5] = centroid - w * wv;
            b[4] = centroid + w * wv;
            b[6] = b[5] + v * hi;
            b[3] = b[4] + v * hi;

            if(el is Beam)
                ((Beam)el).beamVerts = b;
            else
                ((Beam2D)el).beamVerts = b;
        }

        /// <summary>
        /// beamVerts must hold the eight points in the order ComputeBeamVertices builds for the T
        /// section. Each cap appends 18 points and 18 normals.
        /// </summary>
        public override void DrawBeam(RenderContextBase context, Point3D[] beamVerts, Point3D no1New, Vector3D wNew, double beamLen, Vector3D uNew, Align3D al, double min, double max, double plotValue0, double plotValue1, bool solved, Color[] colorTable,
                                        bool drawStartSection, bool drawEndSection, List<Point3D> pts, List<Vector3D> normals, List<Color> colors, List<float> texCoords, bool withColors)
        {

            // The alignment is applied to these Clone results, not to the entries of beamVerts.
            Point3D b0 = (Point3D)((ICloneable)beamVerts[0]).Clone();
            Point3D b1 = (Point3D)((ICloneable)beamVerts[1]).Clone();
            Point3D b2 = (Point3D)((ICloneable)beamVerts[2]).Clone();
            Point3D b3 = (Point3D)((ICloneable)beamVerts[3]).Clone();
            Point3D b4 = (Point3D)((ICloneable)beamVerts[4]).Clone();
            Point3D b5 = (Point3D)((ICloneable)beamVerts[5]).Clone();
            Point3D b6 = (Point3D)((ICloneable)beamVerts[6]).Clone();
            Point3D b7 = (Point3D)((ICloneable)beamVerts[7]).Clone();

            if (al != null)
            {
                b0.TransformBy(al);
                b1.TransformBy(al);
                b2.TransformBy(al);
                b3.TransformBy(al);
                b4.TransformBy(al);
                b5.TransformBy(al);
                b6.TransformBy(al);
                b7.TransformBy(al);
            }

            Vector3D nn = Vector3D.Cross(wNew, uNew);

            //drawing  wire frame
            if (withColors)
                context.SetColorWireframe(Diffuse, false);

            Point3D c0, c1, c2, c3, c4, c5, c6, c7;
            Vector3D n;
            int i;

            // aisa gets 18, the number of cap points appended here.
            if (drawStartSection)
            {
                if (withColors)
                    aisa(solved, 18, min, max, plotValue0, colorTable, colors, texCoords);

                n = -1 * uNew;
                //normales para tapas

                for (i = 0; i < 18; i++)
                    normals.Add(n);

                // Six triangles: two for the stem rectangle b3-b4-b5-b6, and four fanned from b0
                // over the flange polygon b0-b1-b2-b3-b6-b7.
                pts.AddRange(new Point3D[] {b5, b4, b3,
                                                           b5, b3, b6,                                        
                                                           b0, b7, b6,
                                                           b0, b6, b3,
                                                           b0, b3, b2,
                                                           b0, b2, b1});
            }

            // The far-end points are the start points moved beamLen along uNew.
            Vector3D aux = uNew * beamLen;

            c0 = b0 + aux;
            c1 = b1 + aux;
            c2 = b2 + aux;
            c3 = b3 + aux;
            c4 = b4 + aux;
            c5 = b5 + aux;
            c6 = b6 + aux;
            c7 = b7 + aux;

           
            if (drawEndSection)
            {
                if (withColors)
                    aisa(solved, 18, min, max, plotValue1, colorTable, colors, texCoords);

                n = uNew;
                
                for (i = 0; i < 18; i++)
                    normals.Add(n);
     
                // The start-cap triangles with two vertices swapped, reversing the winding to
                // match the normal uNew.
                pts.AddRange(new Point3D[] { c5, c3, c4,
                                                              c5, c6, c3,
                                                              c0, c6, c7,
                                                              c0, c3, c6,
                                                              c0, c2, c3,
                                                              c0, c1, c2 });
            }

            // Eight side walls, one per outline edge, each made of two triangles between the start
            // and end copies of that edge; this first one is the flange top b0-b1.
            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   nn, new Point3D[] { c1, c0, b0, b0, b1, c1 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   wNew, new Point3D[] { c4, c3, b4, b3, b4, c3 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   -1 * wNew, new Point3D[] { c6, c5, b5, b5, b6, c6 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   -1 * nn, new Point3D[] { c3, c2, b2, b2, b3, c3 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   wNew, new Point3D[] { c2, c1, b2, b1, b2, c1 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   -1 * wNew, new Point3D[] { c0, c7, b7, b7, b0, c0 }, withColors);

            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   -1 * nn, new Point3D[] { c7, c6, b7, b6, b7, c6 }, withColors);

            // Last wall, the stem end b4-b5.
            AddFaceData(min, max, plotValue0, plotValue1, solved, colorTable, pts, normals, colors, texCoords,
                                   -1 * nn, new Point3D[] { c5, c4, b5, b4, b5, c4 }, withColors);

        }
    }
}
