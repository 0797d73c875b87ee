/// <summary>
/// Produces a copy of an IEntityModel from a given source model.
/// </summary>
internal interface IDeepCopy
{
	IEntityModel Clone(IEntityModel source);
}
