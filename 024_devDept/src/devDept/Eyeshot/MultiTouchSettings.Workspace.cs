namespace devDept.Eyeshot
{
    public partial class MultiTouchSettings
    {
        /// <summary>
        /// The workspace the settings belong to.
        /// </summary>
        internal Control.Workspace Parent { get; set; }
    }
}
