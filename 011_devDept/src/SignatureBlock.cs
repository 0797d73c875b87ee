/// <summary>
/// One signature of a module record or parameter block (ModuleRecord.Signatures, ParamInfo.Vertices); the readers only carry it along.
/// </summary>
internal sealed class SignatureBlock
{
}
