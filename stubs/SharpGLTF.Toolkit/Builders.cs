// Stand-in for SharpGLTF.Toolkit: mesh, material, node and scene builders, written out as a glTF model through SharpGLTF.Core.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using SharpGLTF.Geometry.VertexTypes;
using SharpGLTF.Materials;
using SharpGLTF.Memory;
using SharpGLTF.Schema2;

namespace SharpGLTF.Materials
{
    public class MaterialBuilder
    {
        public MaterialBuilder(string name = null)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}

namespace SharpGLTF.Geometry
{
    /// <summary>One vertex: its geometry and material attributes.</summary>
    public interface IVertexBuilder
    {
        IVertexGeometry GetGeometry();

        IVertexMaterial GetMaterial();
    }

    public struct VertexBuilder<TvG, TvM, TvS> : IVertexBuilder
        where TvG : struct, IVertexGeometry
        where TvM : struct, IVertexMaterial
        where TvS : struct
    {
        public TvG Geometry;
        public TvM Material;
        public TvS Skinning;

        public VertexBuilder(TvG g, TvM m)
        {
            Geometry = g;
            Material = m;
            Skinning = default(TvS);
        }

        public IVertexGeometry GetGeometry() => Geometry;

        public IVertexMaterial GetMaterial() => Material;
    }

    /// <summary>The triangles of one material in a mesh.</summary>
    public interface IPrimitiveBuilder
    {
        void AddTriangle(IVertexBuilder a, IVertexBuilder b, IVertexBuilder c);
    }

    public interface IMeshBuilder<TMaterial>
    {
        string Name { get; set; }

        IPrimitiveBuilder UsePrimitive(TMaterial material, int primitiveVertexCount = 3);

        /// <summary>The primitives, each with its material, vertices (shared ones merged) and triangle indices.</summary>
        IEnumerable<PrimitiveBuilder<TMaterial>> Primitives { get; }
    }

    public class PrimitiveBuilder<TMaterial> : IPrimitiveBuilder
    {
        readonly Dictionary<(Vector3, Vector3, Vector4, Vector2), int> index = new Dictionary<(Vector3, Vector3, Vector4, Vector2), int>();

        internal PrimitiveBuilder(TMaterial material)
        {
            Material = material;
        }

        public TMaterial Material { get; }

        public List<IVertexBuilder> Vertices { get; } = new List<IVertexBuilder>();

        public List<int> Indices { get; } = new List<int>();

        public void AddTriangle(IVertexBuilder a, IVertexBuilder b, IVertexBuilder c)
        {
            Indices.Add(Use(a));
            Indices.Add(Use(b));
            Indices.Add(Use(c));
        }

        int Use(IVertexBuilder v)
        {
            IVertexGeometry g = v.GetGeometry();
            IVertexMaterial m = v.GetMaterial();
            g.TryGetNormal(out Vector3 normal);
            var key = (g.GetPosition(), normal, m.MaxColors > 0 ? m.GetColor(0) : Vector4.Zero, m.MaxTextCoords > 0 ? m.GetTexCoord(0) : Vector2.Zero);
            if (!index.TryGetValue(key, out int i))
            {
                i = Vertices.Count;
                Vertices.Add(v);
                index.Add(key, i);
            }
            return i;
        }
    }

    public class MeshBuilder<TvG, TvM, TvS> : IMeshBuilder<MaterialBuilder>
        where TvG : struct, IVertexGeometry
        where TvM : struct, IVertexMaterial
        where TvS : struct
    {
        readonly List<PrimitiveBuilder<MaterialBuilder>> primitives = new List<PrimitiveBuilder<MaterialBuilder>>();

        public MeshBuilder(string name = null)
        {
            Name = name;
        }

        public string Name { get; set; }

        public IEnumerable<PrimitiveBuilder<MaterialBuilder>> Primitives => primitives;

        public IPrimitiveBuilder UsePrimitive(MaterialBuilder material, int primitiveVertexCount = 3)
        {
            if (primitiveVertexCount != 3)
                throw new NotSupportedException("Only triangle primitives are built.");
            PrimitiveBuilder<MaterialBuilder> primitive = primitives.FirstOrDefault(p => ReferenceEquals(p.Material, material));
            if (primitive == null)
            {
                primitive = new PrimitiveBuilder<MaterialBuilder>(material);
                primitives.Add(primitive);
            }
            return primitive;
        }
    }
}

namespace SharpGLTF.Scenes
{
    using SharpGLTF.Geometry;

    public class NodeBuilder
    {
        readonly List<NodeBuilder> children = new List<NodeBuilder>();

        public NodeBuilder(string name = null)
        {
            Name = name;
        }

        public string Name { get; set; }

        public NodeBuilder Parent { get; private set; }

        public IReadOnlyList<NodeBuilder> VisualChildren => children;

        public Matrix4x4 LocalMatrix { get; set; } = Matrix4x4.Identity;

        /// <summary>The node's matrix in the scene: its local matrix followed by its parents'.</summary>
        public Matrix4x4 WorldMatrix
        {
            get => Parent == null ? LocalMatrix : LocalMatrix * Parent.WorldMatrix;
            set
            {
                if (Parent == null || !Matrix4x4.Invert(Parent.WorldMatrix, out Matrix4x4 inverse))
                    LocalMatrix = value;
                else
                    LocalMatrix = value * inverse;
            }
        }

        public NodeBuilder AddNode(NodeBuilder node)
        {
            if (node.Parent != null)
                node.Parent.children.Remove(node);
            node.Parent = this;
            children.Add(node);
            return node;
        }

        internal NodeBuilder Root => Parent == null ? this : Parent.Root;
    }

    public struct SceneBuilderSchema2Settings
    {
        public bool CompactVertexWeights { get; set; }

        public bool UseStridedBuffers { get; set; }
    }

    public class SceneBuilder
    {
        readonly List<(IMeshBuilder<MaterialBuilder> Mesh, NodeBuilder Node)> instances = new List<(IMeshBuilder<MaterialBuilder>, NodeBuilder)>();

        public string Name { get; set; }

        /// <summary>Places a mesh at a node; the node's whole tree goes into the scene.</summary>
        public void AddRigidMesh(IMeshBuilder<MaterialBuilder> mesh, NodeBuilder node)
        {
            instances.Add((mesh, node));
        }

        public ModelRoot ToGltf2(SceneBuilderSchema2Settings settings = default(SceneBuilderSchema2Settings))
        {
            ModelRoot model = ModelRoot.CreateModel();
            Scene scene = model.UseScene(Name ?? "Scene");
            var nodes = new Dictionary<NodeBuilder, Node>();
            foreach (NodeBuilder root in instances.Select(i => i.Node.Root).Distinct())
                AddNode(root, scene.CreateNode(root.Name), nodes);

            var meshes = new Dictionary<IMeshBuilder<MaterialBuilder>, Mesh>();
            var materials = new Dictionary<MaterialBuilder, Material>();
            foreach (var instance in instances)
            {
                if (!meshes.TryGetValue(instance.Mesh, out Mesh mesh))
                {
                    mesh = WriteMesh(model, instance.Mesh, materials);
                    meshes.Add(instance.Mesh, mesh);
                }
                Node node = nodes[instance.Node];
                // A glTF node holds one mesh: further meshes at the same node go on child nodes.
                if (node.Mesh == null)
                    node.Mesh = mesh;
                else
                    node.CreateNode(instance.Mesh.Name).Mesh = mesh;
            }
            return model;
        }

        static void AddNode(NodeBuilder builder, Node node, Dictionary<NodeBuilder, Node> nodes)
        {
            node.LocalMatrix = builder.LocalMatrix;
            nodes[builder] = node;
            foreach (NodeBuilder child in builder.VisualChildren)
                AddNode(child, node.CreateNode(child.Name), nodes);
        }

        static Mesh WriteMesh(ModelRoot model, IMeshBuilder<MaterialBuilder> builder, Dictionary<MaterialBuilder, Material> materials)
        {
            Mesh mesh = model.CreateMesh(builder.Name);
            foreach (PrimitiveBuilder<MaterialBuilder> source in builder.Primitives)
            {
                if (source.Indices.Count == 0)
                    continue;
                MeshPrimitive primitive = mesh.CreatePrimitive();
                primitive.DrawPrimitiveType = PrimitiveType.TRIANGLES;
                List<IVertexBuilder> vertices = source.Vertices;
                primitive.SetVertexAccessor("POSITION", Floats(model, vertices.Select(v => v.GetGeometry().GetPosition()).SelectMany(p => new[] { p.X, p.Y, p.Z }), vertices.Count, DimensionType.VEC3));
                if (vertices[0].GetGeometry().TryGetNormal(out _))
                    primitive.SetVertexAccessor("NORMAL", Floats(model, vertices.Select(v => { v.GetGeometry().TryGetNormal(out Vector3 n); return n; }).SelectMany(n => new[] { n.X, n.Y, n.Z }), vertices.Count, DimensionType.VEC3));
                if (vertices[0].GetMaterial().MaxColors > 0)
                    primitive.SetVertexAccessor("COLOR_0", Floats(model, vertices.Select(v => v.GetMaterial().GetColor(0)).SelectMany(c => new[] { c.X, c.Y, c.Z, c.W }), vertices.Count, DimensionType.VEC4));
                if (vertices[0].GetMaterial().MaxTextCoords > 0)
                    primitive.SetVertexAccessor("TEXCOORD_0", Floats(model, vertices.Select(v => v.GetMaterial().GetTexCoord(0)).SelectMany(t => new[] { t.X, t.Y }), vertices.Count, DimensionType.VEC2));

                byte[] indexBytes = new byte[source.Indices.Count * 4];
                for (int i = 0; i < source.Indices.Count; i++)
                    BitConverter.GetBytes((uint)source.Indices[i]).CopyTo(indexBytes, i * 4);
                Accessor indices = model.CreateAccessor();
                indices.SetIndexData(model.UseBufferView(indexBytes, 0, null, 0, BufferMode.ELEMENT_ARRAY_BUFFER), 0, source.Indices.Count, IndexEncodingType.UNSIGNED_INT);
                primitive.SetIndexAccessor(indices);

                if (source.Material != null)
                {
                    if (!materials.TryGetValue(source.Material, out Material material))
                    {
                        material = model.CreateMaterial(source.Material.Name);
                        material.InitializePBRMetallicRoughness();
                        materials.Add(source.Material, material);
                    }
                    primitive.Material = material;
                }
            }
            return mesh;
        }

        static Accessor Floats(ModelRoot model, IEnumerable<float> values, int count, DimensionType dimensions)
        {
            float[] data = values.ToArray();
            byte[] bytes = new byte[data.Length * 4];
            System.Buffer.BlockCopy(data, 0, bytes, 0, bytes.Length);
            Accessor accessor = model.CreateAccessor();
            accessor.SetVertexData(model.UseBufferView(bytes, 0, null, 0, BufferMode.ARRAY_BUFFER), 0, count, new AttributeFormat(dimensions, EncodingType.FLOAT, false));
            accessor.UpdateBounds();
            return accessor;
        }
    }
}
