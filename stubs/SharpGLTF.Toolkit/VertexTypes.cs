// Stand-in for SharpGLTF.Toolkit: the vertex attribute types the CAD library builds meshes from.
using System.Numerics;

namespace SharpGLTF.Geometry.VertexTypes
{
    /// <summary>Position (and maybe normal) of a vertex.</summary>
    public interface IVertexGeometry
    {
        Vector3 GetPosition();

        bool TryGetNormal(out Vector3 normal);
    }

    /// <summary>Colors and texture coordinates of a vertex.</summary>
    public interface IVertexMaterial
    {
        int MaxColors { get; }

        int MaxTextCoords { get; }

        Vector4 GetColor(int index);

        Vector2 GetTexCoord(int index);
    }

    public struct VertexPosition : IVertexGeometry
    {
        public Vector3 Position;

        public VertexPosition(float px, float py, float pz)
        {
            Position = new Vector3(px, py, pz);
        }

        public Vector3 GetPosition() => Position;

        public bool TryGetNormal(out Vector3 normal)
        {
            normal = default(Vector3);
            return false;
        }
    }

    public struct VertexPositionNormal : IVertexGeometry
    {
        public Vector3 Position;
        public Vector3 Normal;

        public VertexPositionNormal(float px, float py, float pz, float nx, float ny, float nz)
        {
            Position = new Vector3(px, py, pz);
            Normal = new Vector3(nx, ny, nz);
        }

        public Vector3 GetPosition() => Position;

        public bool TryGetNormal(out Vector3 normal)
        {
            normal = Normal;
            return true;
        }
    }

    public struct VertexColor1 : IVertexMaterial
    {
        public Vector4 Color;

        public VertexColor1(Vector4 color)
        {
            Color = color;
        }

        public int MaxColors => 1;

        public int MaxTextCoords => 0;

        public Vector4 GetColor(int index) => Color;

        public Vector2 GetTexCoord(int index) => default(Vector2);
    }

    public struct VertexTexture1 : IVertexMaterial
    {
        public Vector2 TexCoord;

        public VertexTexture1(Vector2 uv)
        {
            TexCoord = uv;
        }

        public int MaxColors => 0;

        public int MaxTextCoords => 1;

        public Vector4 GetColor(int index) => Vector4.One;

        public Vector2 GetTexCoord(int index) => TexCoord;
    }

    public struct VertexColor1Texture1 : IVertexMaterial
    {
        public Vector4 Color;
        public Vector2 TexCoord;

        public VertexColor1Texture1(Vector4 color, Vector2 tex)
        {
            Color = color;
            TexCoord = tex;
        }

        public int MaxColors => 1;

        public int MaxTextCoords => 1;

        public Vector4 GetColor(int index) => Color;

        public Vector2 GetTexCoord(int index) => TexCoord;
    }

    /// <summary>No skinning (and, used as material, no colors or coordinates).</summary>
    public struct VertexEmpty : IVertexMaterial
    {
        public int MaxColors => 0;

        public int MaxTextCoords => 0;

        public Vector4 GetColor(int index) => Vector4.One;

        public Vector2 GetTexCoord(int index) => default(Vector2);
    }
}
