namespace ProtoBuf
{

    /// <summary>
    /// For scenarios requiring measuring data prior to use, this interface
    /// provides the API for other components toalert the storage system about
    /// the data it will receive - unifying both approaches
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IMeasuredProtoOutput<TOutput> : IProtoOutput<TOutput>
    {
        /// <summary>
        /// Measures the effect of writing a value.
        /// This allows knowledge of, for example, the length of a string
        /// prior to writing it.
        /// </summary>
        MeasureState<T> Measure<T>(T value, object userState = null);

        /// <summary>
        /// Writes a previously measured item to the stream.
        /// Typically this is enqueued when Measure is called, and written
        /// when this method is called.
        /// </summary>
        void Serialize<T>(MeasureState<T> measured, TOutput destination);
    }
}
