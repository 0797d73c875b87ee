namespace devDept.Eyeshot.Properties
{
    /// <summary>
    /// Texts of the Environment's toolbar buttons.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The tooltip of the previous-view button, the one the other copy of the button
        /// (024's PreviousToolBarButton) shows.
        /// </summary>
        internal static string PreviousToolBarButton_ToolTipText
        {
            get { return "Undo"; }
        }
    }
}
