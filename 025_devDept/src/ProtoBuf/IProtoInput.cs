namespace ProtoBuf
{

    /// <summary>
    /// For scenarios requiring reading of data from a buffer
    /// prior to object creation, this interface provides the
    /// API for other components to alert the storage system
    /// about their requirements.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IProtoInput<TInput>
    {
        /// <summary>
        /// Creates an instance and populates the data, or populates
        /// an existing instance
        /// </summary>
        /// <param name="source">The source to deserialize from</param>
        /// <param name="value">The existint data instance (can be null)</param>
        /// <param name="userState">Additional state associated with the input source</param>
        /// <returns>The created or updated instance</returns>
        T Deserialize<T>(TInput source, T value = default(T), object userState = null);
    }
}
