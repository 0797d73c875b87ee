namespace devDept.Eyeshot
{
    /// <summary>
    /// The turbo drawing settings a workspace exposes: above MaxComplexity the scene is drawn in
    /// its simplified form.
    /// </summary>
    public interface ITurboSettings
    {
        int MaxComplexity { get; set; }
    }
}
