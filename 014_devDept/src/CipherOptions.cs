/// <summary>
/// Marker for what a cipher, MAC or crypto engine is initialised with (a key, or a key with an
/// offset window); implementations carry their own data and engines cast to the kind they expect.
/// </summary>
internal interface CipherOptions
{
}
