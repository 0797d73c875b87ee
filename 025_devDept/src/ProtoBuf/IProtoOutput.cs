namespace ProtoBuf
{

    /// <summary>
    /// Abstracts the output API used by an object, allowing core library
    /// code to be agnostic of serialization implementation.
    /// </summary>
    /// <typeparam name="TOutput">The sink for the serialized data</typeparam>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IProtoOutput<TOutput>
    {
        /// <summary>
        /// Serialize a value to the supplied sink
        /// </summary>
        /// <typeparam name="T">The type being serialized</typeparam>
        /// <param name="destination">The destination sink</param>
        /// <param name="value">The value being serialized</param>
        /// <param name="userState">State held by the caller that may assist the sink</param>
        void Serialize<T>(TOutput destination, T value, object userState = null);
    }
}
