namespace devDept.Eyeshot
{
    /// <summary>
    /// Name prefixes the library keeps for blocks it makes itself, which user blocks must not use.
    /// </summary>
    internal static class EyeshotReservedBlockNames
    {
        /// <summary>
        /// Prefix of the blocks that stand in for the block reference being edited; references to
        /// them take no part in selection.
        /// </summary>
        internal const string currentBlockReferenceEntityPlaceholder = "*CurrentBlockReferencePlaceholder";
    }
}
