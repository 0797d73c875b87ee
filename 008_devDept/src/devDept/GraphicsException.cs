using System;

namespace devDept
{
    /// <summary>
    /// Thrown when the graphics layer cannot do what is asked (unsupported brush, image larger than a texture, ...).
    /// </summary>
    [Serializable]
    public class GraphicsException : Exception
    {
        public GraphicsException(string message) : base(message)
        {
        }
    }
}
