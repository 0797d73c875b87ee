using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace devDept.Graphics
{
    /// <summary>
    /// Base of the textures a render context creates: its size in texels, the size of the bitmap it
    /// was loaded from, and binding to a texture unit.
    /// </summary>
    [Serializable]
    public abstract class TextureBase : IDisposable, ISerializable
    {
        /// <summary>
        /// Texture units a texture is bound to.
        /// </summary>
        public enum textureUnitType
        {
            unit0,
            unit1
        }

        protected TextureBase()
        {
        }

        protected TextureBase(SerializationInfo info, StreamingContext context)
        {
            Size = (Size)info.GetValue("Size", typeof(Size));
            BitmapSize = (Size)info.GetValue("BitmapSize", typeof(Size));
        }

        /// <summary>
        /// Size of the texture in texels (a power of two where the context needs it).
        /// </summary>
        public Size Size { get; protected internal set; }

        /// <summary>
        /// Size of the bitmap the texture was loaded from.
        /// </summary>
        public Size BitmapSize { get; protected set; }

        public abstract void Load(RenderContextBase renderContext, Bitmap bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.Linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false);

        public abstract void Load(RenderContextBase renderContext, IDisposable bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.Linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false);

        public abstract void AllocateMemory(RenderContextBase context, bool renderTarget, int width, int height, textureFilteringFunctionType minFilter, textureFilteringFunctionType magFilter, bool repeatS, bool repeatT, IntPtr pixels, bool multisample);

        /// <summary>
        /// Binds the texture to the given unit.
        /// </summary>
        public void SetTexture(RenderContextBase renderContext, textureUnitType textureUnit)
        {
            EnableTexture(renderContext, textureUnit);
        }

        protected abstract void EnableTexture(RenderContextBase renderContext, textureUnitType textureUnit);

        public abstract void Unbind();

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Releases the graphics memory of the texture.
        /// </summary>
        public virtual void FreeResources()
        {
            Dispose();
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Size", Size);
            info.AddValue("BitmapSize", BitmapSize);
        }
    }
}
