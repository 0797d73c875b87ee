/*
 * Converts triangle meshes between glTF primitives read through SharpGLTF and Eyeshot Mesh
 * entities, in both directions. On import, GetMeshNature looks at which vertex attributes a
 * primitive carries and names the Eyeshot mesh nature that fits. Each of the three To… methods
 * then copies positions, optional normals, optional colours or texture coordinates, and triangle
 * indices into a new Mesh of one of those natures. On export, each Append… method builds a new
 * SharpGLTF mesh builder with one primitive bound to the supplied material builder and writes
 * three vertices per Eyeshot triangle. The export methods differ in which triangle class they cast
 * to, where the vertex colour comes from, and whether normals are looked up per face or per
 * corner.
 */
using System.Drawing;
using System.Linq;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using SharpGLTF.Geometry;
using SharpGLTF.Geometry.VertexTypes;
using SharpGLTF.Materials;
using SharpGLTF.Schema2;
using Mesh = devDept.Eyeshot.Entities.Mesh;


/// <summary>
/// Stateless helpers: each method reads only its arguments and returns a newly built mesh or mesh
/// builder, so calls can be made in any order.
/// </summary>
internal static class MeshConverter
{
        #region GetNatureType

        /// <summary>
        /// Picks the richest nature the primitive's attributes support: texture coordinates win
        /// over colours, and colours win over plain smooth shading. A primitive with both
        /// TEXCOORD_0 and COLOR_0 gets RichSmooth, and ToRichSmoothMesh does not read COLOR_0, so
        /// those colours are not carried into the Eyeshot mesh.
        /// </summary>
        public static Mesh.natureType GetMeshNature(MeshPrimitive meshPrimitive)
        {
            // A missing accessor makes the null-conditional give a null count. The lifted
            // comparisons below treat null > 0 as false, so an absent attribute behaves like an
            // empty one and the primitive falls through to Smooth.
            var colorCount = meshPrimitive.GetVertexAccessor("COLOR_0")?.Count;
            var textureCoordCount = meshPrimitive.GetVertexAccessor("TEXCOORD_0")?.Count;

            if (textureCoordCount > 0)
                return Mesh.natureType.RichSmooth;
            if (colorCount > 0)
                return Mesh.natureType.MulticolorSmooth;
            return Mesh.natureType.Smooth;
        }

        #endregion GetNatureType

        #region ToDevDept

        /// <summary>
        /// Builds a Smooth-nature Eyeshot mesh from POSITION, an optional NORMAL and the
        /// primitive's triangle list. Vertices and normals share one index space, so each triangle
        /// reuses its three vertex indices as its normal indices.
        /// </summary>
        public static Mesh ToSmoothMesh(MeshPrimitive meshPrimitive)
        {
            // ToArray materialises each accessor once so the loops below index plain arrays. glTF
            // requires all attributes of a primitive to have the same element count, which is what
            // lets normals[i] be read for every position index.
            var positions = meshPrimitive.GetVertexAccessor("POSITION")?.AsVector3Array().ToArray();
            var normals = meshPrimitive.GetVertexAccessor("NORMAL")?.AsVector3Array().ToArray();

            // GetTriangleIndices yields one (A, B, C) index triple per triangle, and the array
            // length becomes the triangle count of the new mesh.
            var triangleIndices = meshPrimitive.GetTriangleIndices().ToArray();
            // Normals is allocated only when a NORMAL accessor exists. The loops below and every
            // export method test Normals for null to decide whether normals exist.
            var devDeptMesh =
                new Mesh(
                    positions.Length,
                    triangleIndices.Length,
                    Mesh.natureType.Smooth)
                {
                    Normals =
                        normals != null ? new Vector3D[normals.Length] : null
                };

            // Vertices and normals are copied index for index, turning each System.Numerics vector
            // into an Eyeshot Point3D or Vector3D.
            for (var i = 0; i < positions.Length; i++)
            {
                var position = positions[i];
                devDeptMesh.Vertices[i] = new Point3D(position.X, position.Y, position.Z);
                if (normals != null)
                    devDeptMesh.Normals[i] = new Vector3D(normals[i].X, normals[i].Y, normals[i].Z);
            }

            for (var i = 0; i < triangleIndices.Length; i++)
            {
                var triangleIndex = triangleIndices[i];
                // Without normals, the three-index constructor is used. With normals, the same A,
                // B, C are passed again as normal indices, which matches the one-to-one copy
                // above. For example, triangle (4, 5, 6) uses normals 4, 5 and 6.
                if (normals == null)
                    devDeptMesh.Triangles[i] = new SmoothTriangle(triangleIndex.A, triangleIndex.B, triangleIndex.C);
                else
                    devDeptMesh.Triangles[i] = new SmoothTriangle(triangleIndex.A, triangleIndex.B, triangleIndex.C,
                        triangleIndex.A, triangleIndex.B, triangleIndex.C);
            }

            // A primitive without a material leaves MaterialName null.
            devDeptMesh.MaterialName = meshPrimitive.Material?.Name;
            return devDeptMesh;
        }

        /// <summary>
        /// Works like ToSmoothMesh but stores each vertex as a PointRGB that carries its COLOR_0
        /// value. It expects COLOR_0 to be present with one entry per position; GetMeshNature
        /// returns MulticolorSmooth only when COLOR_0 has entries.
        /// </summary>
        public static Mesh ToMulticolorSmoothMesh(MeshPrimitive meshPrimitive)
        {
            var positions = meshPrimitive.GetVertexAccessor("POSITION")?.AsVector3Array().ToArray();
            // AsColorArray yields four-component vectors: X, Y and Z are red, green and blue, W is
            // alpha, and each is nominally between 0 and 1.
            var vertexColor = meshPrimitive.GetVertexAccessor("COLOR_0")?.AsColorArray().ToArray();
            var normals = meshPrimitive.GetVertexAccessor("NORMAL")?.AsVector3Array().ToArray();

            var triangleIndices = meshPrimitive.GetTriangleIndices().ToArray();
            var devDeptMesh =
                new Mesh(
                    positions.Length,
                    triangleIndices.Length,
                    Mesh.natureType.MulticolorSmooth)
                {
                    Normals =
                        normals != null ? new Vector3D[normals.Length] : null
                };

            for (var i = 0; i < positions.Length; i++)
            {
                var position = positions[i];
                // Each component is scaled to 0–255 and truncated, with W supplying alpha. For
                // example, (0.5, 1, 0, 0.8) becomes R 127, G 255, B 0, A 204. A component above 1
                // or below 0 gives a value outside 0–255, which Color.FromArgb rejects with an
                // ArgumentException.
                var pointColor = Color.FromArgb(
                    (int)(vertexColor[i].W * 255),
                    (int)(vertexColor[i].X * 255),
                    (int)(vertexColor[i].Y * 255),
                    (int)(vertexColor[i].Z * 255));
                // The colour travels with the point. The export methods with vertex colours read
                // it back by casting vertices to PointRGB.
                devDeptMesh.Vertices[i] = new PointRGB(position.X, position.Y, position.Z, pointColor);
                if (normals != null)
                    devDeptMesh.Normals[i] = new Vector3D(normals[i].X, normals[i].Y, normals[i].Z);
            }


            // Triangle indexing is the same as in ToSmoothMesh: normals, when present, share the
            // vertex indices.
            for (var i = 0; i < triangleIndices.Length; i++)
            {
                var triangleIndex = triangleIndices[i];
                if (normals == null)
                    devDeptMesh.Triangles[i] = new SmoothTriangle(triangleIndex.A, triangleIndex.B, triangleIndex.C);
                else
                    devDeptMesh.Triangles[i] = new SmoothTriangle(triangleIndex.A, triangleIndex.B, triangleIndex.C,
                        triangleIndex.A, triangleIndex.B, triangleIndex.C);
            }

            devDeptMesh.MaterialName = meshPrimitive.Material?.Name;
            return devDeptMesh;
        }

        /// <summary>
        /// Builds a RichSmooth mesh with per-vertex texture coordinates from TEXCOORD_0, where
        /// vertex, normal and texture indices all share one index space. TEXCOORD_0 must be present
        /// with one entry per position, because uvs is read for every position index.
        /// </summary>
        public static Mesh ToRichSmoothMesh(MeshPrimitive meshPrimitive)
        {
            var positions = meshPrimitive.GetVertexAccessor("POSITION")?.AsVector3Array().ToArray();
            var normals = meshPrimitive.GetVertexAccessor("NORMAL")?.AsVector3Array().ToArray();
            var uvs = meshPrimitive.GetVertexAccessor("TEXCOORD_0")?.AsVector2Array().ToArray();

            var triangleIndices = meshPrimitive.GetTriangleIndices().ToArray();
            var devDeptMesh =
                new Mesh(
                    positions.Length,
                    triangleIndices.Length,
                    Mesh.natureType.RichSmooth)
                {
                    Normals =
                        normals != null ? new Vector3D[normals.Length] : null
                };
            // TextureCoords is sized from the UV count, separately from the vertex array, and is
            // filled in the vertex loop below.
            devDeptMesh.TextureCoords = new PointF[uvs.Length];

            for (var i = 0; i < positions.Length; i++)
            {
                var position = positions[i];
                devDeptMesh.Vertices[i] = new Point3D(position.X, position.Y, position.Z);
                // The vertical texture coordinate is flipped (v becomes 1 − v) because glTF puts
                // the texture origin at the top-left of the image. For example, a UV of (0.3,
                // 0.25) is stored as (0.3, 0.75).
                devDeptMesh.TextureCoords[i] = new PointF(uvs[i].X, 1 - uvs[i].Y);
                if (normals != null)
                    devDeptMesh.Normals[i] = new Vector3D(normals[i].X, normals[i].Y, normals[i].Z);
            }

            for (var i = 0; i < triangleIndices.Length; i++)
            {
                var triangleIndex = triangleIndices[i];
                // RichSmoothTriangle takes vertex indices, then normal indices, then texture
                // indices, and all three triples here are A, B, C. For example, triangle (0, 1, 2)
                // uses vertices, normals and UVs 0, 1 and 2.
                if (normals == null)
                    devDeptMesh.Triangles[i] = new RichSmoothTriangle(triangleIndex.A, triangleIndex.B, triangleIndex.C);
                else
                    devDeptMesh.Triangles[i] = new RichSmoothTriangle(triangleIndex.A, triangleIndex.B, triangleIndex.C,
                        triangleIndex.A, triangleIndex.B, triangleIndex.C,
                        triangleIndex.A, triangleIndex.B, triangleIndex.C);
            }

            devDeptMesh.MaterialName = meshPrimitive.Material?.Name;
            return devDeptMesh;
        }

        #endregion ToDevDept

        #region ToGltf

        // ColorTriangle
        public static IMeshBuilder<MaterialBuilder> AppendColoredTriangles(
            Mesh mesh,
            MaterialBuilder materialBuilder,
            Color color,
            devDept.Eyeshot.Material material)
        {
            // Exports ColorTriangle faces, giving all three corners of a face that face's RGB with
            // alpha from the color argument, so each face comes out flat-coloured. The vertex type
            // gains a normal only when mesh.Normals is non-null. The material channel holds a
            // single colour, and no skinning data is written.
            IMeshBuilder<MaterialBuilder> gltfMesh;
            if (mesh.Normals == null)
                gltfMesh = new MeshBuilder<VertexPosition, VertexColor1, VertexEmpty>();
            else
                gltfMesh = new MeshBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>();

            // UsePrimitive returns the primitive for this material on the new builder, and every
            // triangle below is added to that one primitive.
            var primitive = gltfMesh.UsePrimitive(materialBuilder);
            for (var i = 0; i < mesh.Triangles.Length; i++)
            {
                var triangle = mesh.Triangles[i];
                // The cast throws InvalidCastException if a triangle is not a ColorTriangle or a
                // type derived from it.
                var colorTriangle = (ColorTriangle)triangle;
                var materialColor =
                    VertexFactory.CreateColor(Color.FromArgb(color.A, colorTriangle.R, colorTriangle.G, colorTriangle.B));
                IVertexBuilder vertex1;
                IVertexBuilder vertex2;
                IVertexBuilder vertex3;
                if (mesh.Normals == null)
                {
                    var position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V1]);
                    vertex1 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V2]);
                    vertex2 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V3]);
                    vertex3 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                }
                else
                {
                    // Normals are indexed by the face position i, not by the face's vertices, so
                    // mesh.Normals holds one normal per face that all three corners share. It must
                    // have at least as many entries as there are triangles.
                    var position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V1], mesh.Normals[i]);
                    vertex1 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V2], mesh.Normals[i]);
                    vertex2 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V3], mesh.Normals[i]);
                    vertex3 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                }

                // Corners are added in V1, V2, V3 order, so each face keeps the winding of its
                // Eyeshot triangle.
                primitive.AddTriangle(vertex1, vertex2, vertex3);
            }

            return gltfMesh;
        }

        // Triangle
        public static IMeshBuilder<MaterialBuilder> AppendSolidTriangles(
            Mesh mesh,
            MaterialBuilder materialBuilder,
            Color color,
            devDept.Eyeshot.Material material)
        {
            // Exports triangles in one uniform colour: the material's diffuse colour when a
            // material is given, otherwise the color argument. Faces are not cast, so any triangle
            // type is accepted. Normals are looked up per face, as in AppendColoredTriangles.
            IMeshBuilder<MaterialBuilder> gltfMesh;
            if (mesh.Normals == null)
                gltfMesh = new MeshBuilder<VertexPosition, VertexColor1, VertexEmpty>();
            else
                gltfMesh = new MeshBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>();

            var primitive = gltfMesh.UsePrimitive(materialBuilder);
            for (var i = 0; i < mesh.Triangles.Length; i++)
            {
                var triangle = mesh.Triangles[i];
                IVertexBuilder vertex1;
                IVertexBuilder vertex2;
                IVertexBuilder vertex3;
                // The colour depends only on the arguments, so every vertex of every face gets the
                // same value. When a material is given, the color argument, including its alpha,
                // does not affect the colour.
                var materialColor = material == null ? VertexFactory.CreateColor(color) : VertexFactory.CreateColor(material.Diffuse);
                if (mesh.Normals == null)
                {
                    var position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V1]);
                    vertex1 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V2]);
                    vertex2 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V3]);
                    vertex3 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                }
                else
                {
                    // mesh.Normals[i] is the normal of face i, shared by its three corners.
                    var position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V1], mesh.Normals[i]);
                    vertex1 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V2], mesh.Normals[i]);
                    vertex2 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V3], mesh.Normals[i]);
                    vertex3 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                }

                primitive.AddTriangle(vertex1, vertex2, vertex3);
            }

            return gltfMesh;
        }

        // Triangle with vertex colors
        public static IMeshBuilder<MaterialBuilder> AppendVertexColorTriangles(
            Mesh mesh,
            MaterialBuilder materialBuilder,
            Color color,
            devDept.Eyeshot.Material material)
        {
            // Exports triangles whose colour comes from each corner's own vertex, so the colour
            // can vary across a face. Every vertex a face refers to must be a PointRGB, and
            // normals are per face, read by the face's index.
            IMeshBuilder<MaterialBuilder> gltfMesh;
            if (mesh.Normals == null)
                gltfMesh = new MeshBuilder<VertexPosition, VertexColor1, VertexEmpty>();
            else
                gltfMesh = new MeshBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>();

            var primitive = gltfMesh.UsePrimitive(materialBuilder);
            for (var i = 0; i < mesh.Triangles.Length; i++)
            {
                var triangle = mesh.Triangles[i];
                // Each corner's colour is read from its own PointRGB and paired with the color
                // argument's alpha. For example, a face on vertices 3, 8 and 9 takes up to three
                // different colours, which are interpolated across the face when rendered.
                var materialColor1 = VertexFactory.CreateColor((PointRGB)mesh.Vertices[triangle.V1], color.A);
                var materialColor2 = VertexFactory.CreateColor((PointRGB)mesh.Vertices[triangle.V2], color.A);
                var materialColor3 = VertexFactory.CreateColor((PointRGB)mesh.Vertices[triangle.V3], color.A);
                IVertexBuilder vertex1;
                IVertexBuilder vertex2;
                IVertexBuilder vertex3;
                if (mesh.Normals == null)
                {
                    var position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V1]);
                    vertex1 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor1);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V2]);
                    vertex2 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor2);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V3]);
                    vertex3 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor3);
                }
                else
                {
                    // Per-face normals: all three corners of face i take mesh.Normals[i], while
                    // each corner keeps its own colour.
                    var position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V1], mesh.Normals[i]);
                    vertex1 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor1);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V2], mesh.Normals[i]);
                    vertex2 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor2);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V3], mesh.Normals[i]);
                    vertex3 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor3);
                }

                primitive.AddTriangle(vertex1, vertex2, vertex3);
            }

            return gltfMesh;
        }

        // ColorSmoothTriangle
        public static IMeshBuilder<MaterialBuilder> AppendColorSmoothTriangles(
            Mesh mesh,
            MaterialBuilder materialBuilder,
            Color color,
            devDept.Eyeshot.Material material)
        {
            // Exports ColorSmoothTriangle faces: one flat colour per face, made from the
            // triangle's RGB and the color argument's alpha, with per-corner normals looked up
            // through N1, N2 and N3. The foreach needs no face index because no per-face normal
            // lookup is done here.
            IMeshBuilder<MaterialBuilder> gltfMesh;
            if (mesh.Normals == null)
                gltfMesh = new MeshBuilder<VertexPosition, VertexColor1, VertexEmpty>();
            else
                gltfMesh = new MeshBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>();

            var primitive = gltfMesh.UsePrimitive(materialBuilder);
            foreach (var t in mesh.Triangles)
            {
                // Throws InvalidCastException for any face that is not a ColorSmoothTriangle.
                var triangle = (ColorSmoothTriangle)t;
                var materialColor =
                    VertexFactory.CreateColor(Color.FromArgb(color.A, triangle.R, triangle.G, triangle.B));
                IVertexBuilder vertex1;
                IVertexBuilder vertex2;
                IVertexBuilder vertex3;
                if (mesh.Normals == null)
                {
                    var position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V1]);
                    vertex1 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V2]);
                    vertex2 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V3]);
                    vertex3 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                }
                else
                {
                    // Each corner uses its own normal index, so the length mesh.Normals needs
                    // depends on those indices, not on the triangle count. For example, a face
                    // with N1 = 0, N2 = 7, N3 = 7 reads normals 0, 7 and 7.
                    var position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V1], mesh.Normals[triangle.N1]);
                    vertex1 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V2], mesh.Normals[triangle.N2]);
                    vertex2 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V3], mesh.Normals[triangle.N3]);
                    vertex3 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                }

                primitive.AddTriangle(vertex1, vertex2, vertex3);
            }

            return gltfMesh;
        }

        // SmoothTriangle
        public static IMeshBuilder<MaterialBuilder> AppendSmoothTriangles(
            Mesh mesh,
            MaterialBuilder materialBuilder,
            Color color,
            devDept.Eyeshot.Material material)
        {
            // Exports SmoothTriangle faces in one uniform colour, chosen as in
            // AppendSolidTriangles, with per-corner normals taken through N1, N2 and N3. Meshes
            // from ToSmoothMesh hold SmoothTriangle faces whose normal indices equal their vertex
            // indices, so there each corner gets its own vertex's normal.
            IMeshBuilder<MaterialBuilder> gltfMesh;
            if (mesh.Normals == null)
                gltfMesh = new MeshBuilder<VertexPosition, VertexColor1, VertexEmpty>();
            else
                gltfMesh = new MeshBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>();

            var primitive = gltfMesh.UsePrimitive(materialBuilder);
            for (var i = 0; i < mesh.Triangles.Length; i++)
            {
                // Every face must be a SmoothTriangle or a type derived from it; otherwise the
                // cast throws.
                var triangle = (SmoothTriangle)mesh.Triangles[i];
                IVertexBuilder vertex1;
                IVertexBuilder vertex2;
                IVertexBuilder vertex3;
                // The material's diffuse colour takes precedence over the color argument, and the
                // result is the same for every face.
                var materialColor = material == null ? VertexFactory.CreateColor(color) : VertexFactory.CreateColor(material.Diffuse);
                if (mesh.Normals == null)
                {
                    var position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V1]);
                    vertex1 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V2]);
                    vertex2 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V3]);
                    vertex3 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor);
                }
                else
                {
                    var position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V1], mesh.Normals[triangle.N1]);
                    vertex1 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V2], mesh.Normals[triangle.N2]);
                    vertex2 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V3], mesh.Normals[triangle.N3]);
                    vertex3 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor);
                }

                primitive.AddTriangle(vertex1, vertex2, vertex3);
            }

            return gltfMesh;
        }

        // SmoothTriangle with vertex colors
        public static IMeshBuilder<MaterialBuilder> AppendSmoothVertexColorTriangles(
            Mesh mesh,
            MaterialBuilder materialBuilder,
            Color color,
            devDept.Eyeshot.Material material)
        {
            // Combines per-corner normals with per-vertex colours from PointRGB vertices. This is
            // the layout ToMulticolorSmoothMesh produces: SmoothTriangle faces on PointRGB
            // vertices, with normal indices equal to vertex indices.
            IMeshBuilder<MaterialBuilder> gltfMesh;
            if (mesh.Normals == null)
                gltfMesh = new MeshBuilder<VertexPosition, VertexColor1, VertexEmpty>();
            else
                gltfMesh = new MeshBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>();

            var primitive = gltfMesh.UsePrimitive(materialBuilder);
            foreach (var t in mesh.Triangles)
            {
                var triangle = (SmoothTriangle)t;
                // Colour is read per corner from its PointRGB vertex and paired with the color
                // argument's alpha. A vertex that is not a PointRGB makes the cast throw.
                var materialColor1 = VertexFactory.CreateColor((PointRGB)mesh.Vertices[triangle.V1], color.A);
                var materialColor2 = VertexFactory.CreateColor((PointRGB)mesh.Vertices[triangle.V2], color.A);
                var materialColor3 = VertexFactory.CreateColor((PointRGB)mesh.Vertices[triangle.V3], color.A);
                IVertexBuilder vertex1;
                IVertexBuilder vertex2;
                IVertexBuilder vertex3;
                if (mesh.Normals == null)
                {
                    var position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V1]);
                    vertex1 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor1);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V2]);
                    vertex2 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor2);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V3]);
                    vertex3 = new VertexBuilder<VertexPosition, VertexColor1, VertexEmpty>(position, materialColor3);
                }
                else
                {
                    // Normals follow the face's own normal indices, unlike the per-face lookup in
                    // AppendVertexColorTriangles.
                    var position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V1], mesh.Normals[triangle.N1]);
                    vertex1 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor1);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V2], mesh.Normals[triangle.N2]);
                    vertex2 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor2);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V3], mesh.Normals[triangle.N3]);
                    vertex3 = new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(position, materialColor3);
                }

                primitive.AddTriangle(vertex1, vertex2, vertex3);
            }

            return gltfMesh;
        }

        // RichTriangle
        public static IMeshBuilder<MaterialBuilder> AppendTexturedTriangles(
            Mesh mesh,
            MaterialBuilder materialBuilder,
            Color color,
            devDept.Eyeshot.Material material)
        {
            // Exports RichTriangle faces using a vertex channel that holds both a colour and a
            // texture coordinate. Texture coordinates are fetched through each face's T1–T3
            // indices, while normals are per face, indexed by the face's position.
            IMeshBuilder<MaterialBuilder> gltfMesh;
            if (mesh.Normals == null)
                gltfMesh = new MeshBuilder<VertexPosition, VertexColor1Texture1, VertexEmpty>();
            else
                gltfMesh = new MeshBuilder<VertexPositionNormal, VertexColor1Texture1, VertexEmpty>();

            var primitive = gltfMesh.UsePrimitive(materialBuilder);
            for (var i = 0; i < mesh.Triangles.Length; i++)
            {
                // Every face must be a RichTriangle or a type derived from it; otherwise the cast
                // throws.
                var triangle = (RichTriangle)mesh.Triangles[i];
                // Every vertex colour is white with the alpha taken from the color argument. Only
                // the texture coordinates carry per-vertex data here.
                var vertexColor = Color.FromArgb(color.A, Color.White);
                // T1, T2 and T3 index mesh.TextureCoords, which is separate from the vertex array,
                // so a corner's UV index need not equal its vertex index.
                var materialColor1 = VertexFactory.CreateColorTexture(vertexColor, mesh.TextureCoords[triangle.T1]);
                var materialColor2 = VertexFactory.CreateColorTexture(vertexColor, mesh.TextureCoords[triangle.T2]);
                var materialColor3 = VertexFactory.CreateColorTexture(vertexColor, mesh.TextureCoords[triangle.T3]);
                IVertexBuilder vertex1;
                IVertexBuilder vertex2;
                IVertexBuilder vertex3;
                if (mesh.Normals == null)
                {
                    var position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V1]);
                    vertex1 = new VertexBuilder<VertexPosition, VertexColor1Texture1, VertexEmpty>(position, materialColor1);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V2]);
                    vertex2 = new VertexBuilder<VertexPosition, VertexColor1Texture1, VertexEmpty>(position, materialColor2);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V3]);
                    vertex3 = new VertexBuilder<VertexPosition, VertexColor1Texture1, VertexEmpty>(position, materialColor3);
                }
                else
                {
                    // As in the other per-face exporters, mesh.Normals[i] is the normal of face i
                    // for all three corners.
                    var position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V1], mesh.Normals[i]);
                    vertex1 = new VertexBuilder<VertexPositionNormal, VertexColor1Texture1, VertexEmpty>(position, materialColor1);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V2], mesh.Normals[i]);
                    vertex2 = new VertexBuilder<VertexPositionNormal, VertexColor1Texture1, VertexEmpty>(position, materialColor2);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V3], mesh.Normals[i]);
                    vertex3 = new VertexBuilder<VertexPositionNormal, VertexColor1Texture1, VertexEmpty>(position, materialColor3);
                }

                primitive.AddTriangle(vertex1, vertex2, vertex3);
            }

            return gltfMesh;
        }

        // RichSmoothTriangle
        public static IMeshBuilder<MaterialBuilder> AppendRichSmoothTriangles(
            Mesh mesh,
            MaterialBuilder materialBuilder,
            Color color,
            devDept.Eyeshot.Material material)
        {
            // Exports RichSmoothTriangle faces with per-corner normals and texture coordinates.
            // This matches what ToRichSmoothMesh builds: there the vertex, normal and texture
            // triples are the same, so each corner gets its own vertex's normal and UV.
            IMeshBuilder<MaterialBuilder> gltfMesh;
            if (mesh.Normals == null)
                gltfMesh = new MeshBuilder<VertexPosition, VertexColor1Texture1, VertexEmpty>();
            else
                gltfMesh = new MeshBuilder<VertexPositionNormal, VertexColor1Texture1, VertexEmpty>();

            var primitive = gltfMesh.UsePrimitive(materialBuilder);
            foreach (var t in mesh.Triangles)
            {
                // Throws InvalidCastException for any face that is not a RichSmoothTriangle.
                var triangle = (RichSmoothTriangle)t;
                // Every vertex colour is white with the alpha taken from the color argument. The
                // texture coordinates supply the per-corner data.
                var vertexColor = Color.FromArgb(color.A, Color.White);
                var materialColor1 = VertexFactory.CreateColorTexture(vertexColor, mesh.TextureCoords[triangle.T1]);
                var materialColor2 = VertexFactory.CreateColorTexture(vertexColor, mesh.TextureCoords[triangle.T2]);
                var materialColor3 = VertexFactory.CreateColorTexture(vertexColor, mesh.TextureCoords[triangle.T3]);
                IVertexBuilder vertex1;
                IVertexBuilder vertex2;
                IVertexBuilder vertex3;
                if (mesh.Normals == null)
                {
                    var position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V1]);
                    vertex1 = new VertexBuilder<VertexPosition, VertexColor1Texture1, VertexEmpty>(position, materialColor1);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V2]);
                    vertex2 = new VertexBuilder<VertexPosition, VertexColor1Texture1, VertexEmpty>(position, materialColor2);
                    position = VertexFactory.CreatePosition(mesh.Vertices[triangle.V3]);
                    vertex3 = new VertexBuilder<VertexPosition, VertexColor1Texture1, VertexEmpty>(position, materialColor3);
                }
                else
                {
                    // Normals are looked up per corner through N1–N3, and texture coordinates
                    // through T1–T3, so each can be indexed independently of the vertices.
                    var position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V1], mesh.Normals[triangle.N1]);
                    vertex1 = new VertexBuilder<VertexPositionNormal, VertexColor1Texture1, VertexEmpty>(position, materialColor1);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V2], mesh.Normals[triangle.N2]);
                    vertex2 = new VertexBuilder<VertexPositionNormal, VertexColor1Texture1, VertexEmpty>(position, materialColor2);
                    position = VertexFactory.CreatePositionNormal(mesh.Vertices[triangle.V3], mesh.Normals[triangle.N3]);
                    vertex3 = new VertexBuilder<VertexPositionNormal, VertexColor1Texture1, VertexEmpty>(position, materialColor3);
                }

                primitive.AddTriangle(vertex1, vertex2, vertex3);
            }

            // The builder is returned through the IMeshBuilder interface, so callers can treat the
            // two vertex layouts chosen at the top of the method alike.
            return gltfMesh;
        }

        #endregion ToGltf
}
