/// <summary>
/// The three families colour spaces fall into: device spaces, CIE-based spaces and the special
/// spaces (indexed, pattern, separation, DeviceN).
/// </summary>
internal enum ColorSpaceFamily
{
    Device,
    CieBased,
    Special
}
