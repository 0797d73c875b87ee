/// <summary>
/// Contract that turns a byte list into a new byte array from properties and a count, and reports
/// whether it is complete.
/// </summary>
internal interface IDataTransform
{
    bool IsComplete();

    byte[] Transform(System.Collections.Generic.IReadOnlyList<byte> data, PropertyMap properties, int count);
}
