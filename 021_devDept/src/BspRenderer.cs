/*
 * Collects shaded polygons as linked vertex rings, sorts them into binary space partitioning
 * trees, and draws them in an order chosen by the camera position. Callers add triangles or quads,
 * and AddPolygon routes each one to a color list, an alpha list or both. BuildTree then repeatedly
 * picks a splitting plane, cuts the polygons that straddle it and nests the pieces under split
 * nodes. Render walks a tree with an explicit stack, uses a SideTest to choose which child to
 * visit first, and passes each node's coplanar polygons to a drawer that sets shader, color, alpha
 * and environment state before emitting triangle fans. The tolerance is static, so every instance
 * uses the value set by the most recently constructed renderer.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Environment;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using Math = System.Math;

/// <summary>
/// Polygons accumulate in two appended lists until BuildTree consumes them; rendering state such as
/// the current color, alpha and environment is cached in fields across drawer calls.
/// </summary>
internal sealed class BspRenderer
{
    /// <summary>
    /// Only Split nodes carry a SplitPair; the two leaf kinds mark empty subtrees and have null
    /// Data.
    /// </summary>
    public enum NodeKind
    {
        Split = 0,
        FrontLeaf = 1,
        BackLeaf = 2
    }

    /// <summary>
    /// The values -1, 0 and 1 match the integer side codes that ClassifyEdge computes before it
    /// converts them.
    /// </summary>
    internal enum PlaneSide
    {
        Negative = -1,
        On = 0,
        Positive = 1
    }

    /// <summary>
    /// Holds one pending call of the iterative BuildTree. State 0 means the node is not built yet,
    /// 1 means the front subtree has returned, and 2 means the back subtree has returned. Here
    /// frontPolygons holds the pieces on the negative side of the chosen plane and backPolygons
    /// holds the pieces on the positive side.
    /// </summary>
    private struct SplitFrame
    {
        public BspRenderer.RenderPolygon polygon;

        public BspRenderer.RenderPolygon frontPolygons;

        public BspRenderer.RenderPolygon backPolygons;

        public BspRenderer.BspNode node;

        public int state;
    }

    public sealed class BspNode
    {
        public BspRenderer.NodeKind Kind;

        public SplitPair Data;

        /// <summary>
        /// For a Split node the two lists are the polygons lying in the node's plane: same-facing
        /// ones in frontPolygons and the rest in backPolygons. Leaf kinds ignore both arguments.
        /// </summary>
        public BspNode(BspRenderer.NodeKind kind, BspRenderer.RenderPolygon frontPolygons, BspRenderer.RenderPolygon backPolygons)
        {
            this.Kind = kind;
            if (this.Kind == BspRenderer.NodeKind.Split)
            {
                this.Data = new SplitPair(frontPolygons, backPolygons);
                return;
            }
            this.Data = null;
        }
    }

    /// <summary>
    /// Holds one pending step of the iterative Render. State 0 means the node has not been visited
    /// yet; states 1 and 2 record which child was drawn first, so the node's own polygons and then
    /// the other child follow.
    /// </summary>
    private struct TraversalFrame
    {
        public BspRenderer.BspNode node;

        public int state;
    }

    /// <summary>
    /// Assigned from outside through the public fields frontColorSetter and backColorSetter. Both
    /// fields must be set before Render runs, because ApplyColor and UpdateBackAlpha call them
    /// without checking for null.
    /// </summary>
    public delegate void ColorSetter(Color color, bool hasAlpha = false);

    /// <summary>
    /// IsAbovePlane and IsAbovePlaneVector match this signature. A true result makes Render draw
    /// the node's frontChild subtree first.
    /// </summary>
    internal delegate bool SideTest(BspRenderer.Plane2 plane, Point3D point, Vector3D direction);

    /// <summary>
    /// Receives a whole linked list of polygons (through next) together with the color that
    /// backfaces take their RGB from.
    /// </summary>
    private delegate void PolygonDrawer(BspRenderer.RenderPolygon polygons, Color defaultColor);

    /// <summary>
    /// Adds a texture coordinate that is carried through cloning and plane cuts, so pieces of a
    /// textured polygon keep interpolated UVs.
    /// </summary>
    public sealed class TexturedVertex : BspRenderer.Vertex2
    {
        public PointF textureCoord;

        public TexturedVertex(float x, float y, float z, float nx, float ny, float nz, PointF textureCoord) : base(x, y, z, nx, ny, nz)
        {
            this.textureCoord = textureCoord;
        }

        /// <summary>
        /// Overrides the base clone so that copies made during splitting keep the TexturedVertex
        /// type; MaterialPolygon.DrawFan casts every ring node to this type.
        /// </summary>
        public override BspRenderer.Vertex2 CloneVertex()
        {
            return new BspRenderer.TexturedVertex(this.x, this.y, this.z, this.nx, this.ny, this.nz, this.textureCoord);
        }

        /// <summary>
        /// Interpolates the texture coordinate with the same parameter t as the position. For
        /// example, UVs (0,0) to (1,0.5) at t=0.5 give (0.5,0.25). The normal starts as zero, and
        /// FindSplitEdge overwrites it afterwards. The other vertex must also be a TexturedVertex,
        /// or the cast throws.
        /// </summary>
        protected override BspRenderer.Vertex2 Intersect(float t, BspRenderer.Vertex2 other, float dx, float dy, float dz)
        {
            BspRenderer.TexturedVertex otherTextured = (BspRenderer.TexturedVertex)other;
            float du = otherTextured.textureCoord.X - this.textureCoord.X;
            float dv = otherTextured.textureCoord.Y - this.textureCoord.Y;
            return new BspRenderer.TexturedVertex(this.x + t * dx, this.y + t * dy, this.z + t * dz, 0f, 0f, 0f, new PointF(this.textureCoord.X + t * du, this.textureCoord.Y + t * dv));
        }
    }

    /// <summary>
    /// A node in a singly linked vertex ring. Each ring built here ends with a clone of its first
    /// vertex, and the last node has a null nextVertex, so loops that stop at nextVertex == null
    /// visit each distinct corner exactly once.
    /// </summary>
    public class Vertex2
    {
        public float x;

        public float y;

        public float z;

        public float nx;

        public float ny;

        public float nz;

        /// <summary>
        /// Links to the next corner of the same polygon. SplitPolygon rewires these links in place,
        /// which is why a ring must not be shared between two polygons that may be split.
        /// </summary>
        public Vertex2 nextVertex;

        /// <summary>
        /// The normal stays zero; Intersect creates cut points through this constructor, and
        /// FindSplitEdge fills in their normals later.
        /// </summary>
        public Vertex2(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vertex2(float x, float y, float z, float nx, float ny, float nz)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.nx = nx;
            this.ny = ny;
            this.nz = nz;
        }

        /// <summary>
        /// Formats the three coordinates with a format string that StringResolver supplies; the
        /// normal is left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format(StringResolver.Lookup(966227215), this.x, this.y, this.z);
        }

        public virtual BspRenderer.Vertex2 CloneVertex()
        {
            return new Vertex2(this.x, this.y, this.z, this.nx, this.ny, this.nz);
        }

        /// <summary>
        /// Classifies the edge from this vertex to other against the plane. It returns On when this
        /// vertex lies within tolerance of the plane, or when both ends are strictly on the same
        /// side; in those cases cut is null. When the ends lie on opposite sides, or other touches
        /// the plane, it returns the side of this vertex and a cut vertex. Example: distances -1
        /// and +1 give t=0.5 and the midpoint.
        /// </summary>
        internal BspRenderer.PlaneSide ClassifyEdge(Vertex2 other, Plane2 plane, out Vertex2 cut)
        {
            // This is the signed plane value; it equals the true distance only when (a,b,c) has
            // unit length.
            float distance = plane.a * this.x + plane.b * this.y + plane.c * this.z + plane.d;
            int side;
            if (distance < -BspRenderer.tolerance)
            {
                side = -1;
            }
            else
            {
                if (distance <= BspRenderer.tolerance)
                {
                    cut = null;
                    return PlaneSide.On;
                }
                side = 1;
            }
            float otherDistance = plane.a * other.x + plane.b * other.y + plane.c * other.z + plane.d;
            int otherSide;
            if (otherDistance < -BspRenderer.tolerance)
            {
                otherSide = -1;
            }
            else
            {
                // When other lies on the plane it becomes the cut point itself, cloned so that
                // later relinking does not touch the original node. SplitPolygon then detects the
                // duplicate with AreEqual and skips it.
                if (otherDistance <= BspRenderer.tolerance)
                {
                    cut = other.CloneVertex();
                    if (side == -1)
                    {
                        return PlaneSide.Negative;
                    }
                    return PlaneSide.Positive;
                }
                otherSide = 1;
            }
            // A negative product means the two ends are strictly on opposite sides. The
            // denominator is then non-zero, because the plane value changes by more than twice the
            // tolerance along the edge.
            if (side * otherSide < 0)
            {
                float dx = other.x - this.x;
                float dy = other.y - this.y;
                float dz = other.z - this.z;
                float denominator = plane.a * dx + plane.b * dy + plane.c * dz;
                // Solves dist(this) + t*denominator = 0. With distances -1 and +1 the denominator
                // is 2 and t = 1/2.
                float t = -(plane.a * this.x + plane.b * this.y + plane.c * this.z + plane.d) / denominator;
                cut = this.Intersect(t, other, dx, dy, dz);
                if (side == -1)
                {
                    return PlaneSide.Negative;
                }
                return PlaneSide.Positive;
            }
            cut = null;
            return PlaneSide.On;
        }

        /// <summary>
        /// The plain version keeps only position; TexturedVertex overrides it to also interpolate
        /// UVs.
        /// </summary>
        protected virtual BspRenderer.Vertex2 Intersect(float t, BspRenderer.Vertex2 other, float dx, float dy, float dz)
        {
            return new Vertex2(this.x + t * dx, this.y + t * dy, this.z + t * dz);
        }
    }

    /// <summary>
    /// A polygon in one of the renderer's singly linked lists, chained through next, and its vertex
    /// ring. Split nodes, split inputs and drawers all walk these chains.
    /// </summary>
    public class RenderPolygon : ICloneable
    {
        public Color color;

        public Entity entity;

        public bool isBackface;

        public BspRenderer.Vertex2 vertices;

        /// <summary>
        /// Used both as a candidate splitting plane in ChoosePlane and by the SideTest during
        /// rendering. For split pieces it stays the plane of the original polygon.
        /// </summary>
        public Plane2 plane;

        public BspRenderer.RenderPolygon next;

        public RenderPolygon(Color color, BspRenderer.Vertex2 vertices, Plane2 plane, Entity entity, bool isBackface)
        {
            this.color = color;
            this.vertices = vertices;
            this.plane = plane;
            this.entity = entity;
            this.isBackface = isBackface;
        }

        /// <summary>
        /// The clone shares the same vertex ring reference. SplitPolygon relies on this and then
        /// replaces the clone's vertices with the second half, so callers must not clone and keep
        /// both objects on one ring.
        /// </summary>
        public virtual object Clone()
        {
            return new BspRenderer.RenderPolygon(this.color, this.vertices, this.plane, this.entity, this.isBackface);
        }

        /// <summary>
        /// Draws the ring as a triangle fan around its first corner. The counting loop excludes the
        /// closing duplicate, so a triangle ring of 4 nodes gives count 3 and one triangle. A quad
        /// of 5 nodes gives (0,1,2) and (0,2,3). This works only for convex polygons, which plane
        /// cuts of triangles and planar quads remain.
        /// </summary>
        public virtual void DrawFan(RenderContextBase renderContext)
        {
            int count = 0;
            for (BspRenderer.Vertex2 vertex = this.vertices; vertex.nextVertex != null; vertex = vertex.nextVertex)
            {
                count++;
            }
            Point3D[] points = new Point3D[count];
            Vector3D[] normals = new Vector3D[count];
            BspRenderer.Vertex2 current = this.vertices;
            for (int i = 0; i < count; i++)
            {
                points[i] = new Point3D((double)current.x, (double)current.y, (double)current.z);
                normals[i] = new Vector3D((double)current.nx, (double)current.ny, (double)current.nz);
                current = current.nextVertex;
            }
            for (int j = 1; j < count - 1; j++)
            {
                renderContext.DrawTrianglesPartialWithMaterialColor(new Point3D[]
                {
                    points[0],
                    points[j],
                    points[j + 1]
                }, new Vector3D[]
                {
                    normals[0],
                    normals[j],
                    normals[j + 1]
                }, false);
            }
        }

        /// <summary>
        /// Plain polygons draw with the back shader and no texture. The current buffer is flushed
        /// and a new triangle batch started only when the shader differs or a texture is still
        /// bound, so runs of similar polygons share one batch.
        /// </summary>
        internal virtual void ApplyShader(RenderContextBase renderContext, shaderType backShader, shaderType frontShader)
        {
            if (renderContext.CurrentShader != backShader || renderContext.CurrentMaterial.Texture != null)
            {
                renderContext.DrawCurrentBuffer();
                if (renderContext.CurrentShader != backShader)
                {
                    renderContext.SetShader(backShader, null, false);
                }
                renderContext.CloseTexture(false);
                renderContext.GLBeginDrawTriangles();
            }
        }
    }

    /// <summary>
    /// A textured, possibly transparent polygon. It is created by AddPolygon only when the ring's
    /// head is a TexturedVertex.
    /// </summary>
    public sealed class MaterialPolygon : BspRenderer.AlphaPolygon
    {
        public Material material;

        public MaterialPolygon(Color color, BspRenderer.Vertex2 vertices, Plane2 plane, byte opacity, IEnvironment environmentMap, Entity entity, bool isBackface, Material material) : base(color, vertices, plane, opacity, environmentMap, entity, isBackface)
        {
            this.material = material;
        }

        /// <summary>
        /// Like the base clone, this shares the vertex ring and keeps the material, alpha and
        /// environment.
        /// </summary>
        public override object Clone()
        {
            return new BspRenderer.MaterialPolygon(this.color, this.vertices, this.plane, this.alpha, this.environment, this.entity, this.isBackface, this.material);
        }

        /// <summary>
        /// Switches to the front shader and the material's texture only when either differs from
        /// the render context's current state. An alpha map selects a shader variant through
        /// ResolveAlphaMapShader. Diffuse color and per-object constants are set before a new
        /// triangle batch begins, because DrawCurrentBuffer has just flushed the previous one.
        /// </summary>
        internal override void ApplyShader(RenderContextBase renderContext, shaderType backShader, shaderType frontShader)
        {
            if (renderContext.CurrentShader != frontShader || this.material.Texture != renderContext.CurrentMaterial.Texture)
            {
                renderContext.DrawCurrentBuffer();
                if (this.material.AlphaMapImage != null)
                {
                    frontShader = renderContext.ResolveAlphaMapShader(frontShader);
                }
                if (renderContext.CurrentShader != frontShader)
                {
                    renderContext.SetShader(frontShader, null, false);
                }
                this.material.SetTexture(renderContext);
                renderContext.SetMaterialFrontDiffuse(this.color, false);
                renderContext.UpdateConstantBufferPerObject();
                renderContext.GLBeginDrawTriangles();
            }
        }

        /// <summary>
        /// Uses the same fan layout as the base DrawFan but also passes UVs. Every ring node must
        /// be a TexturedVertex, which holds because TexturedVertex overrides both CloneVertex and
        /// Intersect.
        /// </summary>
        public override void DrawFan(RenderContextBase renderContext)
        {
            int count = 0;
            for (BspRenderer.Vertex2 vertex = this.vertices; vertex.nextVertex != null; vertex = vertex.nextVertex)
            {
                count++;
            }
            Point3D[] points = new Point3D[count];
            Vector3D[] normals = new Vector3D[count];
            PointF[] textureCoords = new PointF[count];
            BspRenderer.TexturedVertex current = (BspRenderer.TexturedVertex)this.vertices;
            for (int i = 0; i < count; i++)
            {
                points[i] = new Point3D((double)current.x, (double)current.y, (double)current.z);
                normals[i] = new Vector3D((double)current.nx, (double)current.ny, (double)current.nz);
                textureCoords[i] = current.textureCoord;
                current = (BspRenderer.TexturedVertex)current.nextVertex;
            }
            for (int j = 1; j < count - 1; j++)
            {
                renderContext.DrawTrianglesPartialWithTexture(new Point3D[]
                {
                    points[0],
                    points[j],
                    points[j + 1]
                }, new Vector3D[]
                {
                    normals[0],
                    normals[j],
                    normals[j + 1]
                }, new PointF[]
                {
                    textureCoords[0],
                    textureCoords[j],
                    textureCoords[j + 1]
                }, false);
            }
        }
    }

    /// <summary>
    /// A polygon placed on the alpha list, carrying an environment map and its intensity stored as
    /// a byte.
    /// </summary>
    public class AlphaPolygon : BspRenderer.RenderPolygon
    {
        /// <summary>
        /// This is the environment intensity scaled to 0..255, not the color's alpha. For example,
        /// 0.5f becomes (byte)127.5 = 127, and the drawers divide it by 255 again, giving about
        /// 0.498.
        /// </summary>
        public byte alpha;

        internal IEnvironment environment;

        public AlphaPolygon(Color color, BspRenderer.Vertex2 vertices, Plane2 plane, byte opacity, IEnvironment environmentMap, Entity entity, bool isBackface) : base(color, vertices, plane, entity, isBackface)
        {
            this.alpha = opacity;
            this.environment = environmentMap;
        }

        public override object Clone()
        {
            return new BspRenderer.AlphaPolygon(this.color, this.vertices, this.plane, this.alpha, this.environment, this.entity, this.isBackface);
        }
    }

    /// <summary>
    /// Holds the payload of a Split node. The two polygon lists lie in the node's plane; the
    /// children are the subtrees built from the negative-side pieces (frontChild) and the
    /// positive-side pieces (backChild).
    /// </summary>
    public sealed class SplitPair
    {
        public BspRenderer.RenderPolygon frontPolygons;

        public BspRenderer.RenderPolygon backPolygons;

        public BspRenderer.BspNode frontChild;

        public BspRenderer.BspNode backChild;

        public SplitPair(BspRenderer.RenderPolygon frontPolygons, BspRenderer.RenderPolygon backPolygons)
        {
            this.frontPolygons = frontPolygons;
            this.backPolygons = backPolygons;
            this.frontChild = null;
            this.backChild = null;
        }
    }

    /// <summary>
    /// Stores a plane as a*x + b*y + c*z + d, whose sign tells which side of the plane a point lies
    /// on.
    /// </summary>
    public struct Plane2
    {
        public float a;

        public float b;

        public float c;

        public float d;

        /// <summary>
        /// Sets d = -(n·p) so the point gives zero. Example: normal (0,0,1) through (0,0,5) gives d
        /// = -5, and a point with z = 7 evaluates to 2.
        /// </summary>
        public Plane2(Point3D point, Vector3D normal)
        {
            this.a = (float)normal.X;
            this.b = (float)normal.Y;
            this.c = (float)normal.Z;
            this.d = -(this.a * (float)point.X + this.b * (float)point.Y + this.c * (float)point.Z);
        }
    }

    private RenderContextBase renderContext;

    /// <summary>
    /// Shared by every instance and by all static helpers. It is the width of the band around a
    /// plane that still counts as on it, and it is also the per-axis tolerance for vertex equality.
    /// </summary>
    private static float tolerance;

    internal shaderType frontShaderType;

    public BspRenderer.ColorSetter frontColorSetter;

    public BspRenderer.ColorSetter backColorSetter;

    /// <summary>
    /// The color list, appended in insertion order. The tail is kept so that AppendPolygon adds in
    /// constant time.
    /// </summary>
    private BspRenderer.RenderPolygon polygonsHead;

    private BspRenderer.RenderPolygon polygonsTail;

    /// <summary>
    /// The alpha list. Every entry is an AlphaPolygon or a MaterialPolygon, which the environment
    /// drawers rely on when they cast.
    /// </summary>
    private BspRenderer.AlphaPolygon alphaPolygonsHead;

    private BspRenderer.AlphaPolygon alphaPolygonsTail;

    private BackfaceSettings backfaceSettings;

    /// <summary>
    /// The last color passed to frontColorSetter. ApplyColor and ApplyEnvironment compare ARGB
    /// against it to skip redundant calls.
    /// </summary>
    internal Color currentColor;

    /// <summary>
    /// The last alpha sent through backColorSetter. It is reset by SetDefaultColor and changed only
    /// in UpdateBackAlpha.
    /// </summary>
    private byte currentAlpha;

    internal float currentEnvironmentIntensity;

    private IEnvironment currentEnvironment;

    private Color defaultColor;

    /// <summary>
    /// Only its Environment value is written, in ApplyEnvironment, to track the current intensity.
    /// </summary>
    private Material environmentMaterial = new Material(StringResolver.Lookup(966227219));

    /// <summary>
    /// Limits how many leading polygons ChoosePlane tries as splitters. The cost of each node is
    /// then at most 48 times the list length instead of quadratic.
    /// </summary>
    internal static int maxSearchSteps = 48;

    /// <summary>
    /// When true, each node draws only the coplanar list on the camera-facing order's first side
    /// and skips the other.
    /// </summary>
    internal static bool singleFacePass = false;

    internal ShaderParameters shaderParameters;

    internal shaderType backShaderType;

    /// <summary>
    /// The tolerance scales with the model size. For example, size 1000 gives 0.1, and tiny sizes
    /// are clamped to 1e-8 so that the band never collapses to zero.
    /// </summary>
    public BspRenderer(RenderContextBase renderContext, double size)
    {
        this.renderContext = renderContext;
        BspRenderer.tolerance = (float)(size * 0.0001);
        if (BspRenderer.tolerance < 1E-08f)
        {
            BspRenderer.tolerance = 1E-08f;
        }
    }

    /// <summary>
    /// Applies the three-way tolerance split: values below -tolerance are Negative, values within
    /// ±tolerance are On, and values above are Positive.
    /// </summary>
    private static BspRenderer.PlaneSide Classify(float distance)
    {
        if (distance < -BspRenderer.tolerance)
        {
            return PlaneSide.Negative;
        }
        if (distance <= BspRenderer.tolerance)
        {
            return PlaneSide.On;
        }
        return PlaneSide.Positive;
    }

    /// <summary>
    /// The comparison is strict, so a difference exactly equal to the tolerance counts as unequal.
    /// </summary>
    private static bool AreEqual(float first, float second)
    {
        return Math.Abs(first - second) < BspRenderer.tolerance;
    }

    /// <summary>
    /// Compares positions axis by axis and ignores normals and UVs. SplitPolygon uses it to drop a
    /// cut point that coincides with an existing corner.
    /// </summary>
    private static bool AreEqual(BspRenderer.Vertex2 first, BspRenderer.Vertex2 second)
    {
        return BspRenderer.AreEqual(first.x, second.x) && BspRenderer.AreEqual(first.y, second.y) && BspRenderer.AreEqual(first.z, second.z);
    }

    /// <summary>
    /// Prepends, so lists built this way come out in reverse order of processing.
    /// </summary>
    private static void PushFront(ref BspRenderer.RenderPolygon polygon, ref BspRenderer.RenderPolygon list)
    {
        polygon.next = list;
        list = polygon;
    }

    /// <summary>
    /// Distributes every polygon in the list into four lists: negative side (frontPolygons),
    /// positive side (backPolygons), and in-plane with the same normal (coplanarFront) or otherwise
    /// (coplanarBack). A polygon is cut in two only when two edges cross the plane from opposite
    /// sides. Each node is relinked rather than copied, so the input list is emptied.
    /// </summary>
    private static void SplitPolygons(Plane2 plane, ref BspRenderer.RenderPolygon polygons, out BspRenderer.RenderPolygon frontPolygons, out BspRenderer.RenderPolygon backPolygons, out BspRenderer.RenderPolygon coplanarFront, out BspRenderer.RenderPolygon coplanarBack)
    {
        BspRenderer.RenderPolygon current = polygons;
        BspRenderer.RenderPolygon empty = null;
        backPolygons = null;
        coplanarFront = (coplanarBack = (frontPolygons = empty));
        while (current != null)
        {
            BspRenderer.RenderPolygon next = current.next;
            // Detaches the polygon before PushFront relinks it; otherwise it would still point
            // into the remaining input.
            current.next = null;
            BspRenderer.Vertex2 firstCut;
            BspRenderer.PlaneSide firstSide;
            BspRenderer.Vertex2 firstEdge = BspRenderer.FindSplitEdge(current.vertices, plane, out firstCut, out firstSide);
            BspRenderer.Vertex2 secondCut = null;
            BspRenderer.Vertex2 secondEdge = null;
            if (firstEdge != null)
            {
                BspRenderer.PlaneSide secondSide;
                // Starts the second search at the end vertex of the first crossing edge, so the
                // second crossing found is a different edge.
                secondEdge = BspRenderer.FindSplitEdge(firstEdge.nextVertex, plane, out secondCut, out secondSide);
                // Both crossings must start on opposite sides to form an entry and exit pair;
                // otherwise the polygon falls through to whole-polygon classification.
                if (secondEdge != null && firstSide == secondSide)
                {
                    secondEdge = null;
                }
            }
            if (firstEdge != null && secondEdge != null)
            {
                BspRenderer.RenderPolygon other = BspRenderer.SplitPolygon(current, firstEdge, firstCut, secondEdge, secondCut);
                // SplitPolygon keeps in current the part that contains the ring's start, which
                // lies on firstSide. The clone takes the other part, so the two pieces go to
                // opposite lists.
                if (firstSide == BspRenderer.PlaneSide.Negative)
                {
                    BspRenderer.PushFront(ref current, ref frontPolygons);
                    BspRenderer.PushFront(ref other, ref backPolygons);
                }
                else
                {
                    BspRenderer.PushFront(ref other, ref frontPolygons);
                    BspRenderer.PushFront(ref current, ref backPolygons);
                }
            }
            else
            {
                // Reached when the polygon does not cross cleanly. A polygon with vertices on both
                // sides is settled by a majority of its vertices, and a tie counts as On.
                BspRenderer.PlaneSide side = BspRenderer.ClassifyPolygon(current, plane);
                if (side == BspRenderer.PlaneSide.Negative)
                {
                    BspRenderer.PushFront(ref current, ref frontPolygons);
                }
                else
                {
                    if (side == BspRenderer.PlaneSide.Positive)
                    {
                        BspRenderer.PushFront(ref current, ref backPolygons);
                    }
                    else
                    {
                        // Compares normal components only, within tolerance. Parallel, same-facing
                        // normals go to coplanarFront; flipped normals, and any other On result,
                        // go to coplanarBack.
                        if (BspRenderer.AreEqual(current.plane.a, plane.a) && BspRenderer.AreEqual(current.plane.b, plane.b) && BspRenderer.AreEqual(current.plane.c, plane.c))
                        {
                            BspRenderer.PushFront(ref current, ref coplanarFront);
                        }
                        else
                        {
                            BspRenderer.PushFront(ref current, ref coplanarBack);
                        }
                    }
                }
            }
            current = next;
        }
        // Every node has been moved to an output list, so the caller's head is cleared to avoid
        // sharing nodes between lists.
        polygons = null;
    }

    /// <summary>
    /// Walks edges from start and returns the starting vertex of the first edge that ClassifyEdge
    /// does not report as On, together with its cut point and the side of that starting vertex. It
    /// returns null, with side On, when no edge crosses. The cut's normal is interpolated from the
    /// two endpoint normals at the cut position, replacing the zero or copied normal from
    /// ClassifyEdge.
    /// </summary>
    private static BspRenderer.Vertex2 FindSplitEdge(BspRenderer.Vertex2 start, Plane2 plane, out BspRenderer.Vertex2 cut, out BspRenderer.PlaneSide side)
    {
        for (BspRenderer.Vertex2 vertex = start; vertex.nextVertex != null; vertex = vertex.nextVertex)
        {
            side = vertex.ClassifyEdge(vertex.nextVertex, plane, out cut);
            if (side != BspRenderer.PlaneSide.On)
            {
                Vector3D normal = Utility.NormalInterpolation(new Point3D((double)vertex.x, (double)vertex.y, (double)vertex.z), new Vector3D((double)vertex.nx, (double)vertex.ny, (double)vertex.nz), new Point3D((double)vertex.nextVertex.x, (double)vertex.nextVertex.y, (double)vertex.nextVertex.z), new Vector3D((double)vertex.nextVertex.nx, (double)vertex.nextVertex.ny, (double)vertex.nextVertex.nz), new Point3D((double)cut.x, (double)cut.y, (double)cut.z));
                cut.nx = (float)normal.X;
                cut.ny = (float)normal.Y;
                cut.nz = (float)normal.Z;
                return vertex;
            }
        }
        cut = null;
        side = PlaneSide.On;
        return null;
    }

    /// <summary>
    /// Cuts one ring into two closed rings. Example: a square v0(0,0) v1(2,0) v2(2,2) v3(0,2) cut
    /// by x=1 gives c1=(1,0) on edge v0-v1 and c2=(1,2) on edge v2-v3. The original keeps
    /// v0,c1,c2,v3,v0' and the clone gets v2,c2,c1,v1,v2'. Each ring receives its own copies of the
    /// cut points, because nextVertex links cannot be shared.
    /// </summary>
    private static BspRenderer.RenderPolygon SplitPolygon(BspRenderer.RenderPolygon polygon, BspRenderer.Vertex2 firstEdge, BspRenderer.Vertex2 firstCut, BspRenderer.Vertex2 secondEdge, BspRenderer.Vertex2 secondCut)
    {
        // The clone initially shares the ring; its vertices are replaced at the end with the
        // second piece.
        BspRenderer.RenderPolygon other = (BspRenderer.RenderPolygon)polygon.Clone();
        BspRenderer.Vertex2 afterFirst = firstEdge.nextVertex;
        BspRenderer.Vertex2 firstCutCopy = firstCut.CloneVertex();
        BspRenderer.Vertex2 secondCutCopy = secondCut.CloneVertex();
        BspRenderer.Vertex2 firstCutOther = firstCut.CloneVertex();
        BspRenderer.Vertex2 secondCutOther = secondCut.CloneVertex();
        BspRenderer.Vertex2 secondEdgeCopy = secondEdge.CloneVertex();
        // The first piece runs from the ring start through firstEdge, then the cut points, then
        // resumes after secondEdge up to the original closing vertex.
        firstEdge.nextVertex = firstCutCopy;
        // When the second cut coincides with the vertex after secondEdge (that vertex lay on the
        // plane), linking it would duplicate a corner, so the first cut links straight to it.
        if (BspRenderer.AreEqual(secondCutCopy, secondEdge.nextVertex))
        {
            firstCutCopy.nextVertex = secondEdge.nextVertex;
        }
        else
        {
            secondCutCopy.nextVertex = secondEdge.nextVertex;
            firstCutCopy.nextVertex = secondCutCopy;
        }
        // The second piece starts at secondEdge, goes through both cut points in reverse, then
        // runs along the original vertices between the two edges.
        secondCutOther.nextVertex = firstCutOther;
        secondEdge.nextVertex = secondCutOther;
        // When the crossing edges are adjacent, no original vertices lie between them, and the
        // second piece is the triangle secondEdge, second cut, first cut, closed by a copy of
        // secondEdge.
        if (afterFirst == secondEdge)
        {
            firstCutOther.nextVertex = secondEdgeCopy;
        }
        else
        {
            if (BspRenderer.AreEqual(firstCutOther, afterFirst))
            {
                secondCutOther.nextVertex = afterFirst;
            }
            else
            {
                firstCutOther.nextVertex = afterFirst;
            }
            BspRenderer.Vertex2 last = afterFirst;
            // Follows the original links from afterFirst. These still reach secondEdge, because
            // only secondEdge's own nextVertex was changed. The node before secondEdge is
            // redirected to the copy that closes the second ring.
            while (last.nextVertex != secondEdge)
            {
                last = last.nextVertex;
            }
            last.nextVertex = secondEdgeCopy;
        }
        other.vertices = secondEdge;
        return other;
    }

    /// <summary>
    /// Reports Negative or Positive when every off-plane vertex lies on one side, and On when all
    /// lie within tolerance. When vertices fall on both sides, the side with more vertices wins;
    /// for example, 2 negative and 1 positive give Negative. The closing duplicate is excluded from
    /// the counts.
    /// </summary>
    private static BspRenderer.PlaneSide ClassifyPolygon(BspRenderer.RenderPolygon polygon, Plane2 plane)
    {
        bool hasNegative = false;
        bool hasPositive = false;
        for (BspRenderer.Vertex2 vertex = polygon.vertices; vertex.nextVertex != null; vertex = vertex.nextVertex)
        {
            float distance = plane.a * vertex.x + plane.b * vertex.y + plane.c * vertex.z + plane.d;
            if (distance < -BspRenderer.tolerance)
            {
                hasNegative = true;
            }
            else
            {
                if (distance > BspRenderer.tolerance)
                {
                    hasPositive = true;
                }
            }
            if (hasNegative && hasPositive)
            {
                break;
            }
        }
        if (!hasNegative || !hasPositive)
        {
            if (hasNegative)
            {
                return PlaneSide.Negative;
            }
            if (hasPositive)
            {
                return PlaneSide.Positive;
            }
            return PlaneSide.On;
        }
        else
        {
            int positiveCount = 0;
            int negativeCount = 0;
            for (BspRenderer.Vertex2 vertex = polygon.vertices; vertex.nextVertex != null; vertex = vertex.nextVertex)
            {
                float distance = plane.a * vertex.x + plane.b * vertex.y + plane.c * vertex.z + plane.d;
                if (distance < -BspRenderer.tolerance)
                {
                    negativeCount++;
                }
                else
                {
                    if (distance > BspRenderer.tolerance)
                    {
                        positiveCount++;
                    }
                }
            }
            if (negativeCount > positiveCount)
            {
                return PlaneSide.Negative;
            }
            if (positiveCount > negativeCount)
            {
                return PlaneSide.Positive;
            }
            return PlaneSide.On;
        }
    }

    /// <summary>
    /// Builds an untextured triangle with one shared normal for all corners and a plane through p1
    /// along that normal.
    /// </summary>
    public void AddTriangle(Point3D p1, Point3D p2, Point3D p3, Vector3D normal, MaterialGfxAttributes attributes, Entity entity, bool isBackface)
    {
        this.AddTriangle(new BspRenderer.Vertex2((float)p1.X, (float)p1.Y, (float)p1.Z, (float)normal.X, (float)normal.Y, (float)normal.Z), new BspRenderer.Vertex2((float)p2.X, (float)p2.Y, (float)p2.Z, (float)normal.X, (float)normal.Y, (float)normal.Z), new BspRenderer.Vertex2((float)p3.X, (float)p3.Y, (float)p3.Z, (float)normal.X, (float)normal.Y, (float)normal.Z), attributes, new Plane2(p1, normal), entity, isBackface);
    }

    /// <summary>
    /// The textured form of the single-normal triangle. TexturedVertex corners make AddPolygon
    /// create a MaterialPolygon on the alpha list.
    /// </summary>
    public void AddTriangle(Point3D p1, Point3D p2, Point3D p3, Vector3D normal, PointF t1, PointF t2, PointF t3, MaterialGfxAttributes attributes, Entity entity, bool isBackface)
    {
        this.AddTriangle(new BspRenderer.TexturedVertex((float)p1.X, (float)p1.Y, (float)p1.Z, (float)normal.X, (float)normal.Y, (float)normal.Z, t1), new BspRenderer.TexturedVertex((float)p2.X, (float)p2.Y, (float)p2.Z, (float)normal.X, (float)normal.Y, (float)normal.Z, t2), new BspRenderer.TexturedVertex((float)p3.X, (float)p3.Y, (float)p3.Z, (float)normal.X, (float)normal.Y, (float)normal.Z, t3), attributes, new Plane2(p1, normal), entity, isBackface);
    }

    /// <summary>
    /// Keeps a planar quad as a single four-corner polygon, but splits a quad whose p4 is off the
    /// plane of p1 and normal, as measured by dot products, into two triangles. The second triangle
    /// takes its normal from Quad.ozz applied to p1, p3 and p4.
    /// </summary>
    public void AddQuad(Point3D p1, Point3D p2, Point3D p3, Point3D p4, Vector3D normal, MaterialGfxAttributes attributes, Entity entity, bool isBackface)
    {
        if (Math.Abs(Vector3D.Dot(p1, normal) - Vector3D.Dot(p4, normal)) > BspRenderer.tolerance)
        {
            this.AddTriangle(p1, p2, p3, normal, attributes, entity, isBackface);
            this.AddTriangle(p1, p3, p4, Quad.ozz(p1, p3, p4), attributes, entity, isBackface);
            return;
        }
        BspRenderer.Vertex2 head = null;
        BspRenderer.Vertex2 tail = null;
        BspRenderer.Vertex2 first = new BspRenderer.Vertex2((float)p1.X, (float)p1.Y, (float)p1.Z, (float)normal.X, (float)normal.Y, (float)normal.Z);
        this.AppendVertex(ref head, ref tail, first);
        this.AppendVertex(ref head, ref tail, new BspRenderer.Vertex2((float)p2.X, (float)p2.Y, (float)p2.Z, (float)normal.X, (float)normal.Y, (float)normal.Z));
        this.AppendVertex(ref head, ref tail, new BspRenderer.Vertex2((float)p3.X, (float)p3.Y, (float)p3.Z, (float)normal.X, (float)normal.Y, (float)normal.Z));
        this.AppendVertex(ref head, ref tail, new BspRenderer.Vertex2((float)p4.X, (float)p4.Y, (float)p4.Z, (float)normal.X, (float)normal.Y, (float)normal.Z));
        // Closes the ring with a copy of the first corner; ring walkers stop before this node, so
        // it is not drawn twice.
        this.AppendVertex(ref head, ref tail, first.CloneVertex());
        Plane2 plane = new Plane2(p1, normal);
        this.AddPolygon(attributes, head, plane, entity, isBackface);
    }

    /// <summary>
    /// Closes the three vertices into a ring and adds it. The given vertex objects are linked in
    /// directly, so they become owned by the renderer and must not be reused for another triangle.
    /// </summary>
    public void AddTriangle(BspRenderer.Vertex2 v1, BspRenderer.Vertex2 v2, BspRenderer.Vertex2 v3, MaterialGfxAttributes attributes, Plane2 plane, Entity entity, bool isBackface)
    {
        BspRenderer.Vertex2 head = null;
        BspRenderer.Vertex2 tail = null;
        this.AppendVertex(ref head, ref tail, v1);
        this.AppendVertex(ref head, ref tail, v2);
        this.AppendVertex(ref head, ref tail, v3);
        this.AppendVertex(ref head, ref tail, v1.CloneVertex());
        this.AddPolygon(attributes, head, plane, entity, isBackface);
    }

    /// <summary>
    /// The plane comes from p1 and a Vector3D built from the three corners, not from the per-vertex
    /// normals, which are used only for shading.
    /// </summary>
    public void AddTriangle(Point3D p1, Point3D p2, Point3D p3, Vector3D n1, Vector3D n2, Vector3D n3, PointF t1, PointF t2, PointF t3, MaterialGfxAttributes attributes, Entity entity, bool isBackface)
    {
        this.AddTriangle(new BspRenderer.TexturedVertex((float)p1.X, (float)p1.Y, (float)p1.Z, (float)n1.X, (float)n1.Y, (float)n1.Z, t1), new BspRenderer.TexturedVertex((float)p2.X, (float)p2.Y, (float)p2.Z, (float)n2.X, (float)n2.Y, (float)n2.Z, t2), new BspRenderer.TexturedVertex((float)p3.X, (float)p3.Y, (float)p3.Z, (float)n3.X, (float)n3.Y, (float)n3.Z, t3), attributes, new Plane2(p1, new Vector3D(p1, p2, p3)), entity, isBackface);
    }

    public void AddTriangle(Point3D p1, Point3D p2, Point3D p3, Vector3D n1, Vector3D n2, Vector3D n3, MaterialGfxAttributes attributes, Entity entity, bool isBackface)
    {
        this.AddTriangle(new BspRenderer.Vertex2((float)p1.X, (float)p1.Y, (float)p1.Z, (float)n1.X, (float)n1.Y, (float)n1.Z), new BspRenderer.Vertex2((float)p2.X, (float)p2.Y, (float)p2.Z, (float)n2.X, (float)n2.Y, (float)n2.Z), new BspRenderer.Vertex2((float)p3.X, (float)p3.Y, (float)p3.Z, (float)n3.X, (float)n3.Y, (float)n3.Z), attributes, new Plane2(p1, new Vector3D(p1, p2, p3)), entity, isBackface);
    }

    /// <summary>
    /// Appends in constant time; tail must be the last node whenever head is non-null.
    /// </summary>
    private void AppendVertex(ref BspRenderer.Vertex2 head, ref BspRenderer.Vertex2 tail, BspRenderer.Vertex2 vertex)
    {
        if (head == null)
        {
            head = vertex;
        }
        else
        {
            tail.nextVertex = vertex;
        }
        tail = vertex;
    }

    /// <summary>
    /// A non-opaque attribute color puts a RenderPolygon on the color list. A non-opaque wire color
    /// or a transparent material also puts an AlphaPolygon, or a MaterialPolygon for textured
    /// rings, on the alpha list. When a polygon goes to both lists, the second gets a cloned ring,
    /// because splitting rewires vertex links in place.
    /// </summary>
    private void AddPolygon(MaterialGfxAttributes attributes, BspRenderer.Vertex2 vertices, Plane2 plane, Entity entity, bool isBackface)
    {
        bool added = false;
        Color color = attributes.GetColor();
        if (color.A != 255)
        {
            this.AppendPolygon<BspRenderer.RenderPolygon>(ref this.polygonsHead, ref this.polygonsTail, new BspRenderer.RenderPolygon(color, vertices, plane, entity, isBackface));
            added = true;
        }
        if (attributes.MaterialWireColor.A != 255 || attributes.HasTransparentMaterial())
        {
            BspRenderer.Vertex2 polygonVertices;
            if (added)
            {
                polygonVertices = this.CloneVertexList(vertices);
            }
            else
            {
                polygonVertices = vertices;
            }
            this.AppendPolygon<BspRenderer.AlphaPolygon>(ref this.alphaPolygonsHead, ref this.alphaPolygonsTail, (vertices is BspRenderer.TexturedVertex) ? new BspRenderer.MaterialPolygon(attributes.Material.Diffuse, polygonVertices, plane, (byte)(attributes.EnvironmentIntensity * 255f), attributes.EnvironmentMap, entity, isBackface, attributes.Material) : new BspRenderer.AlphaPolygon(attributes.MaterialWireColor, polygonVertices, plane, (byte)(attributes.EnvironmentIntensity * 255f), attributes.EnvironmentMap, entity, isBackface));
        }
    }

    /// <summary>
    /// Makes a deep copy of the ring, node by node, keeping each vertex's subclass through
    /// CloneVertex. The closing duplicate is copied as a separate node too.
    /// </summary>
    private BspRenderer.Vertex2 CloneVertexList(BspRenderer.Vertex2 vertices)
    {
        BspRenderer.Vertex2 head = vertices.CloneVertex();
        for (BspRenderer.Vertex2 tail = head, source = vertices.nextVertex; source != null; source = source.nextVertex)
        {
            tail.nextVertex = source.CloneVertex();
            tail = tail.nextVertex;
        }
        return head;
    }

    private void AppendPolygon<T>(ref T head, ref T tail, T polygon) where T : BspRenderer.RenderPolygon
    {
        if (head == null)
        {
            head = polygon;
        }
        else
        {
            tail.next = polygon;
        }
        tail = polygon;
    }

    /// <summary>
    /// The two lists are consumed by the build. SplitPolygons relinks their polygons into tree
    /// nodes, while the head and tail fields still point at nodes that now belong to the trees.
    /// </summary>
    public void BuildTree(out BspRenderer.BspNode colorTree, out BspRenderer.BspNode alphaTree)
    {
        colorTree = BspRenderer.BuildTree(this.polygonsHead);
        alphaTree = BspRenderer.BuildTree(this.alphaPolygonsHead);
    }

    /// <summary>
    /// Builds the tree without recursion. Each popped frame either builds a node (state 0) or
    /// attaches a finished subtree held in result (states 1 and 2), so result works as the return
    /// value of the emulated call. Empty input returns null, and a list of polygons that all share
    /// one plane yields one split node with two leaf children.
    /// </summary>
    public static BspRenderer.BspNode BuildTree(BspRenderer.RenderPolygon polygons)
    {
        if (polygons == null)
        {
            return null;
        }
        BspRenderer.BspNode result = null;
        Stack<SplitFrame> stack = new Stack<SplitFrame>();
        stack.Push(new SplitFrame
        {
            polygon = polygons,
            state = 0
        });
        while (stack.Count != 0)
        {
            SplitFrame frame = stack.Pop();
            switch (frame.state)
            {
            case 0:
                if (frame.polygon == null)
                {
                    result = null;
                }
                else
                {
                    BspRenderer.Plane2 plane;
                    BspRenderer.ChoosePlane(frame.polygon, out plane);
                    BspRenderer.RenderPolygon coplanarFront;
                    BspRenderer.RenderPolygon coplanarBack;
                    BspRenderer.SplitPolygons(plane, ref frame.polygon, out frame.frontPolygons, out frame.backPolygons, out coplanarFront, out coplanarBack);
                    frame.node = new BspRenderer.BspNode(BspRenderer.NodeKind.Split, coplanarFront, coplanarBack);
                    // Empty sides get explicit leaf nodes at once; only non-empty sides are
                    // deferred on the stack.
                    if (frame.frontPolygons == null)
                    {
                        frame.node.Data.frontChild = new BspRenderer.BspNode(BspRenderer.NodeKind.FrontLeaf, null, null);
                    }
                    if (frame.backPolygons == null)
                    {
                        frame.node.Data.backChild = new BspRenderer.BspNode(BspRenderer.NodeKind.BackLeaf, null, null);
                    }
                    if (frame.frontPolygons != null)
                    {
                        frame.state = 1;
                        // The frame is pushed back under its child so that it resumes after the
                        // child's subtree is finished and can attach it as frontChild.
                        stack.Push(frame);
                        stack.Push(new SplitFrame
                        {
                            polygon = frame.frontPolygons,
                            state = 0
                        });
                    }
                    else
                    {
                        if (frame.backPolygons != null)
                        {
                            frame.state = 2;
                            stack.Push(frame);
                            stack.Push(new SplitFrame
                            {
                                polygon = frame.backPolygons,
                                state = 0
                            });
                        }
                    }
                    // This becomes the final result only for a frame with no pending children;
                    // otherwise a later state 1 or 2 step overwrites it.
                    result = frame.node;
                }
                break;
            // The front subtree has finished; its root sits in result. The back side is processed
            // next, if it has polygons.
            case 1:
                frame.node.Data.frontChild = result;
                result = frame.node;
                if (frame.backPolygons != null)
                {
                    frame.state = 2;
                    stack.Push(frame);
                    stack.Push(new SplitFrame
                    {
                        polygon = frame.backPolygons,
                        state = 0
                    });
                }
                break;
            case 2:
                frame.node.Data.backChild = result;
                result = frame.node;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Stores the backface settings that the next call reads when choosing a drawer, then renders
    /// from the camera's location and view direction.
    /// </summary>
    internal void Render(Viewport viewport, BspRenderer.BspNode root, SideTest sideTest, IEnvironment environment, Color defaultColor, BackfaceSettings backfaceSettings)
    {
        this.backfaceSettings = backfaceSettings;
        Point3D location = viewport.Camera.Location;
        Vector3D viewNormal = viewport.Camera.ViewNormal;
        this.Render(viewport.uot, root, location, viewNormal, sideTest, environment, defaultColor);
    }

    /// <summary>
    /// Chooses one drawer for the whole pass. Without an environment, SingleColor backfaces also
    /// update back alpha, and other methods use DrawPolygons. With an environment, both variants
    /// apply environment intensity, and the list must hold AlphaPolygon instances, or the cast
    /// throws.
    /// </summary>
    private void Render(displayType displayMode, BspRenderer.BspNode root, Point3D location, Vector3D viewNormal, SideTest sideTest, IEnvironment environment, Color defaultColor)
    {
        BspRenderer.PolygonDrawer drawer;
        if (environment == null)
        {
            if (this.backfaceSettings.ColorMethod == backfaceColorMethodType.SingleColor)
            {
                drawer = delegate (BspRenderer.RenderPolygon polygons, Color color)
                {
                    BspRenderer.RenderPolygon polygon = polygons;
                    while (polygon != null)
                    {
                        polygon.ApplyShader(this.renderContext, this.backShaderType, this.frontShaderType);
                        this.ApplyColorWithAlpha(polygon.color, polygon.isBackface, color);
                        polygon.DrawFan(this.renderContext);
                        polygon = polygon.next;
                    }
                };
            }
            else
            {
                drawer = new BspRenderer.PolygonDrawer(this.DrawPolygons);
            }
        }
        else
        {
            if (this.backfaceSettings.ColorMethod == backfaceColorMethodType.SingleColor)
            {
                drawer = delegate (BspRenderer.RenderPolygon polygons, Color color)
                {
                    BspRenderer.AlphaPolygon polygon = (BspRenderer.AlphaPolygon)polygons;
                    while (polygon != null)
                    {
                        polygon.ApplyShader(this.renderContext, this.backShaderType, this.frontShaderType);
                        this.ApplyEnvironmentWithAlpha(polygon.color, polygon.isBackface, (float)polygon.alpha / 255f, polygon.environment, color);
                        polygon.DrawFan(this.renderContext);
                        polygon = (BspRenderer.AlphaPolygon)polygon.next;
                    }
                };
            }
            else
            {
                drawer = delegate (BspRenderer.RenderPolygon polygons, Color color)
                {
                    BspRenderer.AlphaPolygon polygon = (BspRenderer.AlphaPolygon)polygons;
                    while (polygon != null)
                    {
                        polygon.ApplyShader(this.renderContext, this.backShaderType, this.frontShaderType);
                        this.ApplyEnvironment(polygon.color, polygon.isBackface, (float)polygon.alpha / 255f, polygon.environment, color);
                        polygon.DrawFan(this.renderContext);
                        polygon = (BspRenderer.AlphaPolygon)polygon.next;
                    }
                };
            }
        }
        this.Render(root, location, viewNormal, sideTest, defaultColor, drawer);
    }

    /// <summary>
    /// Visits the tree in an order set by sideTest. For each split node, the child chosen first is
    /// drawn fully, then the node's coplanar lists, then the other child. With IsAbovePlane, a
    /// camera on the positive side of a node's plane gets the negative-side subtree first, so
    /// polygons on the camera's side are drawn last.
    /// </summary>
    private void Render(BspRenderer.BspNode root, Point3D location, Vector3D viewNormal, SideTest sideTest, Color defaultColor, BspRenderer.PolygonDrawer drawer)
    {
        Stack<BspRenderer.TraversalFrame> stack = new Stack<BspRenderer.TraversalFrame>();
        stack.Push(new BspRenderer.TraversalFrame
        {
            node = root,
            state = 0
        });
        while (stack.Count != 0)
        {
            BspRenderer.TraversalFrame frame = stack.Pop();
            int state = frame.state;
            if (state != 0)
            {
                if (state == 1)
                {
                    // The node's first coplanar list is drawn after the first subtree;
                    // singleFacePass suppresses the second list.
                    drawer(frame.node.Data.frontPolygons, defaultColor);
                    if (!BspRenderer.singleFacePass)
                    {
                        drawer(frame.node.Data.backPolygons, defaultColor);
                    }
                    stack.Push(new BspRenderer.TraversalFrame
                    {
                        node = frame.node.Data.backChild,
                        state = 0
                    });
                }
                else
                {
                    if (state == 2)
                    {
                        drawer(frame.node.Data.backPolygons, defaultColor);
                        if (!BspRenderer.singleFacePass)
                        {
                            drawer(frame.node.Data.frontPolygons, defaultColor);
                        }
                        stack.Push(new BspRenderer.TraversalFrame
                        {
                            node = frame.node.Data.frontChild,
                            state = 0
                        });
                    }
                }
            }
            else
            {
                // Leaf nodes and an empty tree are skipped. The side test uses the plane of the
                // node's first same-facing coplanar polygon.
                if (root != null && frame.node.Kind == BspRenderer.NodeKind.Split)
                {
                    if (sideTest(frame.node.Data.frontPolygons.plane, location, viewNormal))
                    {
                        frame.state = 1;
                        // The node is re-pushed beneath its first child, so the child's subtree is
                        // drawn completely before the node's polygons.
                        stack.Push(frame);
                        stack.Push(new BspRenderer.TraversalFrame
                        {
                            node = frame.node.Data.frontChild,
                            state = 0
                        });
                    }
                    else
                    {
                        frame.state = 2;
                        stack.Push(frame);
                        stack.Push(new BspRenderer.TraversalFrame
                        {
                            node = frame.node.Data.backChild,
                            state = 0
                        });
                    }
                }
            }
        }
    }

    internal Color GetDefaultColor()
    {
        return this.defaultColor;
    }

    /// <summary>
    /// Setting the default color also resets the back-alpha cache, so the next front face with a
    /// different alpha triggers UpdateBackAlpha.
    /// </summary>
    internal void SetDefaultColor(Color color)
    {
        this.defaultColor = color;
        this.currentAlpha = color.A;
    }

    /// <summary>
    /// The drawer for the non-SingleColor backface method without an environment. It sets shader
    /// and color per polygon but never changes the back material's alpha.
    /// </summary>
    private void DrawPolygons(BspRenderer.RenderPolygon polygons, Color defaultColor)
    {
        BspRenderer.RenderPolygon polygon = polygons;
        while (polygon != null)
        {
            polygon.ApplyShader(this.renderContext, this.backShaderType, this.frontShaderType);
            this.ApplyColor(polygon.color, polygon.isBackface, defaultColor);
            polygon.DrawFan(this.renderContext);
            polygon = polygon.next;
        }
    }

    /// <summary>
    /// Front faces also push their alpha onto the back color so that backfaces drawn afterwards
    /// match the front transparency.
    /// </summary>
    private void ApplyColorWithAlpha(Color color, bool isBackface, Color defaultColor)
    {
        this.ApplyColor(color, isBackface, defaultColor);
        if (!isBackface)
        {
            this.UpdateBackAlpha(color);
        }
    }

    /// <summary>
    /// Changes the back color only when the alpha differs from the cached one. The current batch is
    /// flushed first and a new batch begun afterwards, because the new color must not affect
    /// triangles already queued.
    /// </summary>
    private void UpdateBackAlpha(Color color)
    {
        if (color.A != this.currentAlpha)
        {
            this.renderContext.DrawCurrentBuffer();
            this.backColorSetter(Color.FromArgb((int)color.A, (int)this.GetDefaultColor().R, (int)this.GetDefaultColor().G, (int)this.GetDefaultColor().B), false);
            this.currentAlpha = color.A;
            this.renderContext.GLBeginDrawTriangles();
        }
    }

    /// <summary>
    /// Backfaces keep the polygon's alpha but take RGB from defaultColor; front faces use their own
    /// color. For example, polygon (128,255,0,0) drawn as a backface with gray default becomes
    /// (128,gray).
    /// </summary>
    private void ApplyColor(Color color, bool isBackface, Color defaultColor)
    {
        Color newColor;
        if (isBackface)
        {
            newColor = Color.FromArgb((int)color.A, defaultColor);
        }
        else
        {
            newColor = color;
        }
        // ARGB is compared as integers, so two colors that differ only in alpha still trigger the
        // setter.
        if (newColor.ToArgb() != this.currentColor.ToArgb())
        {
            this.frontColorSetter(newColor, false);
            this.currentColor = newColor;
        }
    }

    /// <summary>
    /// Matches the ColorSetter signature. After setting ambient and diffuse it begins a triangle
    /// batch, so it expects the previous batch to have been flushed.
    /// </summary>
    internal void SetFrontMaterial(Color color, bool hasAlpha)
    {
        this.renderContext.SetMaterialFrontAmbientAndDiffuse(color, hasAlpha);
        this.renderContext.GLBeginDrawTriangles();
    }

    /// <summary>
    /// The environment counterpart of ApplyColorWithAlpha: front faces also update the back color's
    /// alpha.
    /// </summary>
    private void ApplyEnvironmentWithAlpha(Color color, bool isBackface, float intensity, IEnvironment environment, Color defaultColor)
    {
        this.ApplyEnvironment(color, isBackface, intensity, environment, defaultColor);
        if (!isBackface)
        {
            this.UpdateBackAlpha(color);
        }
    }

    /// <summary>
    /// Backfaces always get zero environment intensity. Environment state is changed, with a buffer
    /// flush and a fresh batch, only when the intensity or the environment object differs from the
    /// cached values, so consecutive polygons with equal settings share a batch.
    /// </summary>
    private void ApplyEnvironment(Color color, bool isBackface, float intensity, IEnvironment environment, Color defaultColor)
    {
        Color newColor;
        float newIntensity;
        if (isBackface)
        {
            newColor = Color.FromArgb((int)color.A, defaultColor);
            newIntensity = 0f;
        }
        else
        {
            newColor = color;
            newIntensity = intensity;
        }
        if (newColor.ToArgb() != this.currentColor.ToArgb())
        {
            this.frontColorSetter(newColor, false);
            this.currentColor = newColor;
        }
        if (newIntensity != this.currentEnvironmentIntensity || environment != this.currentEnvironment)
        {
            this.renderContext.DrawCurrentBuffer();
            this.renderContext.SetEnvironment(environment, newIntensity);
            this.environmentMaterial.Environment = newIntensity;
            this.currentEnvironment = environment;
            if (this.renderContext.CurrentShaderTechnique != null)
            {
                ((IShader)this.renderContext.CurrentShaderTechnique).SetEnvironmentIntensity(newIntensity);
            }
            this.currentEnvironmentIntensity = newIntensity;
            this.renderContext.GLBeginDrawTriangles();
        }
    }

    /// <summary>
    /// Tests which side of the plane the camera position lies on, strictly; a camera exactly on the
    /// plane counts as not above. The view direction is ignored.
    /// </summary>
    internal static bool IsAbovePlane(BspRenderer.Plane2 plane, Point3D location, Vector3D viewNormal)
    {
        return (float)(plane.a * location.X + plane.b * location.Y + plane.c * location.Z + plane.d) > 0f;
    }

    /// <summary>
    /// Uses only the view direction: true when it points along the plane normal. The camera
    /// location is ignored.
    /// </summary>
    internal static bool IsAbovePlaneVector(BspRenderer.Plane2 plane, Point3D location, Vector3D viewNormal)
    {
        return viewNormal.X * (double)plane.a + viewNormal.Y * (double)plane.b + viewNormal.Z * (double)plane.c > 0.0;
    }

    /// <summary>
    /// Tries up to maxSearchSteps polygons from the head of the list and picks the one whose plane
    /// cuts the fewest other polygons, stopping early at zero. Ties keep the earlier candidate. For
    /// example, counts 3, 1, 1 select the second polygon.
    /// </summary>
    private static void ChoosePlane(BspRenderer.RenderPolygon polygons, out BspRenderer.Plane2 plane)
    {
        int fewestSplits = int.MaxValue;
        BspRenderer.RenderPolygon best = polygons;
        BspRenderer.RenderPolygon candidate = polygons;
        for (int steps = 0; candidate != null && steps < BspRenderer.maxSearchSteps; candidate = candidate.next, steps++)
        {
            int splits = 0;
            for (BspRenderer.RenderPolygon other = polygons; other != null; other = other.next)
            {
                if (other != candidate && BspRenderer.IsSplitBy(other, candidate.plane))
                {
                    splits++;
                }
            }
            if (splits < fewestSplits)
            {
                fewestSplits = splits;
                best = candidate;
            }
            if (splits == 0)
            {
                break;
            }
        }
        plane = best.plane;
    }

    /// <summary>
    /// Returns true as soon as one vertex lies beyond tolerance on each side; vertices inside the
    /// tolerance band never cause a split. The closing duplicate vertex is not tested.
    /// </summary>
    private static bool IsSplitBy(BspRenderer.RenderPolygon polygon, BspRenderer.Plane2 plane)
    {
        bool hasNegative = false;
        bool hasPositive = false;
        BspRenderer.Vertex2 vertex = polygon.vertices;
        while (vertex.nextVertex != null)
        {
            BspRenderer.PlaneSide side = BspRenderer.Classify(plane.a * vertex.x + plane.b * vertex.y + plane.c * vertex.z + plane.d);
            if (side == BspRenderer.PlaneSide.Negative)
            {
                hasNegative = true;
            }
            else
            {
                if (side == BspRenderer.PlaneSide.Positive)
                {
                    hasPositive = true;
                }
            }
            if (hasNegative && hasPositive)
            {
                return true;
            }
            vertex = vertex.nextVertex;
        }
        return false;
    }
}
