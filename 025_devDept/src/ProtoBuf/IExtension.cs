using System.IO;

namespace ProtoBuf
{

    /// <summary>
    /// Stream-based access to extension data. Each BeginAppend or BeginQuery is paired with the
    /// matching End call on the same stream.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IExtension
    {
        /// <summary>
        /// Provides a stream that can be used to append data
        /// based on the the total number of bytes known
        /// to be in the extension.
        /// </summary>
        /// <returns>A writable stream for new data</returns>
        Stream BeginAppend();
        /// <summary>
        /// Finalize an append operation, indicating how many
        /// bytes were written to the stream (note: this is indicative, rather
        /// than actual, as the length is already known). In many cases, this
        /// method can be a simple <c>return</c>.
        /// </summary>
        /// <param name="stream">The stream that was used during the operation</param>
        /// <param name="commit">True if the data was successfully written, false otherwise</param>
        void EndAppend(Stream stream, bool commit);
        /// <summary>
        /// Provides a stream that can be used to query data
        /// based on the the total number of bytes known
        /// to be in the extension.
        /// </summary>
        /// <returns>A readable stream of existing data</returns>
        Stream BeginQuery();
        /// <summary>
        /// Finalize a query operation, indicating how many
        /// bytes were read from the stream (note: this is indicative, rather
        /// than actual, as the length is already known). In many cases, this
        /// method can be a simple <c>return</c>.
        /// </summary>
        /// <param name="stream">The stream that was used during the operation</param>
        void EndQuery(Stream stream);
        /// <summary>
        /// Retrieves the length of the stored data, or -1 if unknown
        /// </summary>
        /// <returns>The length of the data stored</returns>
        int GetLength();
    }
}
