namespace ProtoBuf
{

    /// <summary>
    /// Implemented by objects that keep extension data on the side and hand it out on request.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IExtensible
    {
        /// <summary>
        /// Requests a particular extension object, optionally
        /// creating one if it does not exist.
        /// </summary>
        /// <param name="createIfMissing">Should a new extension object
        /// be created if it does not already exist?</param>
        /// <returns>The extension object</returns>
        IExtension GetExtensionObject(bool createIfMissing);
    }
}
