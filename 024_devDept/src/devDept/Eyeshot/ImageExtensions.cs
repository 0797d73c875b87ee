using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Turning images into bytes for pictures, labels and thumbnails.
    /// </summary>
    internal static class ImageExtensions
    {
        /// <summary>
        /// Gets the image encoded as PNG, which keeps transparency.
        /// </summary>
        internal static byte[] ToByteArray(this Image image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
