/// <summary>
/// Maps a BindingKey to an IEntityBuilder through its one Resolve method.
/// </summary>
internal interface IResolver
{
	IEntityBuilder Resolve(BindingKey key);
}
