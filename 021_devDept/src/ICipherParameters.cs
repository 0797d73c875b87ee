/// <summary>
/// The key or parameters a block cipher is initialised with (<see cref="IBlockCipher.Init"/>);
/// each cipher reads the kind it needs.
/// </summary>
internal interface ICipherParameters
{
}
