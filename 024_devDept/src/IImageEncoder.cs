/// <summary>
/// Contract that encodes a page layout at a given scale with shading options into bytes.
/// </summary>
internal interface IImageEncoder
{
    byte[] Encode(PageLayout layout, double scale, ShadingOptions options);
}
