namespace ProtoBuf
{

    /// <summary>
    /// Extension that allow cleanup to prevent further use
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IExtensionResettable : IExtension
    {
        /// <summary>
        /// Clear any buffered data
        /// </summary>
        void Reset();
    }
}
