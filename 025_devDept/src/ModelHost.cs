/// <summary>
/// Sealed ModelBase that adds nothing, only making the base instantiable.
/// </summary>
internal sealed class ModelHost : ModelBase
{
}
