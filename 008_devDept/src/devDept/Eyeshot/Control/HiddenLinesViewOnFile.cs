namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Manage streaming of the hidden lines drawing to an .emf file.
    /// </summary>
    public class HiddenLinesViewOnFile : HiddenLinesViewOnClipboard
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of HiddenLinesViewOnFile.
        /// </summary>
        /// <param name="viewSettings">HiddenLinesViewSettingsEx object</param>
        /// <param name="filename">Destination image filename</param>
        public HiddenLinesViewOnFile(HiddenLinesViewSettingsEx viewSettings, string filename) : this(viewSettings, filename, 1.0)
        {
        }

        /// <summary>
        /// Initializes a new instance of HiddenLinesViewOnFile.
        /// </summary>
        /// <param name="viewSettings">HiddenLinesViewSettingsEx object</param>
        /// <param name="filename">Destination image filename</param>
        /// <param name="scale">A value that multiplicates the size of the viewport</param>
        public HiddenLinesViewOnFile(HiddenLinesViewSettingsEx viewSettings, string filename, double scale) : base(viewSettings, filename, scale)
        {
        }
        #endregion
    }
}
