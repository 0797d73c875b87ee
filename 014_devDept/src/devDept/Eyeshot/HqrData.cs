namespace devDept.Eyeshot
{
    /// <summary>
    /// Data of the high quality rendering pass that the entities read while they are drawn.
    /// </summary>
    internal class HqrData
    {
        /// <summary>
        /// Material of the entity being drawn.
        /// </summary>
        internal Material Material;
    }
}
