/// <summary>
/// Model contract that adds copy and factory roles and exposes byte, ushort and record arrays.
/// </summary>
internal interface IEntityModel : IDeepCopy, IModelFactory
{
    bool IsEmpty();
    PdfRectangle GetInfo();
    byte[] GetBytes();
    ushort[] GetShortCodes();
    EntityRecord[] GetEntityArray();
    bool IsDirty();
    IEntityModel Clone();
}
