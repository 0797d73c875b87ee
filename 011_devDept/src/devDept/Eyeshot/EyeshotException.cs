using System;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The exception thrown by the library when an operation cannot be carried out.
    /// </summary>
    [Serializable]
    public class EyeshotException : Exception
    {
        public EyeshotException(string message) : base(message)
        {
        }

        public EyeshotException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
