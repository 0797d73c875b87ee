namespace Obnevex.LibCDT.Operations
{
    /// <summary>
    /// Operations read and write their own lines with the same reader and writer as components.
    /// </summary>
    public interface IOperation
    {
        /// <summary>
        /// Updates this instance with data from a CDT file.
        /// </summary>
        /// <param name="input">The input.</param>
        void Parse(CDTFileReader input);

        /// <summary>
        /// Writes CDT data to the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        void Write(ICDTWriter writer);
    }
}
