internal sealed partial class ImageResources
{
    /// <summary>
    /// Private constructor stops code outside this class from creating instances.
    /// </summary>
    private ImageResources()
    {
    }
}
