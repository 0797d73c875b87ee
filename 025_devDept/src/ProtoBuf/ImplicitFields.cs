namespace ProtoBuf
{

    /// <summary>
    /// The level of automatic property/field inclusion in the model
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum ImplicitFields
    {
        /// <summary>
        /// No implicit members are included; only explicitly marked members are serialized.
        /// </summary>
        None = 0,
        /// <summary>
        /// All public properties are serialized, using the declaration order
        /// </summary>
        AllPublic = 1,
        /// <summary>
        /// All fields are serialized, using the declaration order
        /// </summary>
        AllFields = 2,
    }
}
