/// <summary>
/// Renders an image source to bytes at a given scale and quality.
/// </summary>
internal interface IImageRenderer
{
    byte[] RenderImage(ImageSource image, double scale, RenderQuality quality);
}
