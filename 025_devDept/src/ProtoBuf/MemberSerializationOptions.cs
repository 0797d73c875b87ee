namespace ProtoBuf
{

    [System.Flags]
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum MemberSerializationOptions
    {
        /// <summary>
        /// Use the default rules
        /// </summary>
        None = 0,
        /// <summary>
        /// Indicates that repeated elements should use packed (length-prefixed) encoding
        /// </summary>
        Packed = 1,
        /// <summary>
        /// Specifies that the field must be specified when deserializing
        /// </summary>
        Required = 2,
        /// <summary>
        /// Specifies that the data uses object-references, which should be resolved before deserializing
        /// </summary>
        AsReference = 4,
        /// <summary>
        /// Uses dynamic type references instead of absolute (specific, non-abstract) type references
        /// </summary>
        DynamicType = 8,
        /// <summary>
        /// Gets the option to overwrite list items during merge instead of append; this should only be used
        /// for backwards compatibility with data written incorrectly by some frameworks
        /// </summary>
        OverwriteList = 16,
        /// <summary>
        /// Bit 32. Has no description here; it combines with the other options like any flag bit.
        /// </summary>
        AsReferenceHasValue = 32,
    }
}
