namespace devDept.Eyeshot
{
    /// <summary>
    /// How entities added to a scene are regenerated.
    /// </summary>
    public class RegenOptions
    {
        /// <summary>Regenerate in the background; callers turn it off while the environment is busy.</summary>
        public bool Async { get; set; }
    }
}
