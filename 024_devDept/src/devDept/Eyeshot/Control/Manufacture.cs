namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// The workspace for machining: a <see cref="Design"/> that also shows toolpaths.
    /// </summary>
    public class Manufacture : Design
    {
        /// <summary>
        /// Asks the licence manager for a licence of this workspace type under the serial number
        /// the application unlocked with; the licence runtime throws when there is none.
        /// </summary>
        private protected override void ValidateRenderState()
        {
            devDept.LicenseManager.Unlock(typeof(Manufacture), null);
        }
    }
}
