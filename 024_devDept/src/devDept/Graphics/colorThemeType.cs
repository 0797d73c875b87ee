namespace devDept.Graphics
{
    /// <summary>
    /// Color theme of a viewport background; overlay icons pick their light or dark image from it,
    /// and from the background's own darkness when the theme does not say.
    /// </summary>
    public enum colorThemeType
    {
        /// <summary>Icons follow the darkness of the background.</summary>
        Auto,
        Dark,
        Light,
        White
    }
}
