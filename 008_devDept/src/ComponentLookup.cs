/// <summary>
/// Finds a command list for the expression looked up in the values. A direct cast wins; otherwise a
/// component type cast is resolved through the clip state. Success means a non-null result.
/// </summary>
internal static class ComponentLookup
{
	private static bool TryGetCommandList(ValueDictionary values, ClipState state, ComponentKind kind, out ReadOnlyCommandList commandList)
	{
		Expression2 expression = ComponentRegistry.Lookup(values, ComponentTypes.Primary, ComponentTypes.Secondary);
		if (!TypeCastResolver.TryCast<ReadOnlyCommandList>(expression, kind, out commandList) && TypeCastResolver.TryCast<ComponentTypes>(expression, kind, out var componentType) && state.TryResolve(componentType, out var record))
		{
			commandList = record.GetInstance() as ReadOnlyCommandList;
		}
		return commandList != null;
	}
}
