/// <summary>
/// Contract for a repository that is attached to a property map and a policy and can be reset. It
/// is queried by interned name for cursors, cached elements, contexts, options, bindings, owners
/// and shapes. It also offers a lookup by reference and a map of materials.
/// </summary>
internal interface IModelRepository
{
    void Attach(PropertyMap properties, Policy policy);

    void Reset();

    IDataCursor Resolve(InternedString name);

    bool TryFindElement(InternedString name, out CachedValue element);

    PropertyMap GetContext(InternedString name);

    IDataCursor FindResultByRef(KeyWrapper reference);

    bool TryGetOptions(InternedString name, out ParsedResult options);

    BindingResult Bind(InternedString name, PropertyMap properties);

    PropertyMap GetOwner(InternedString name);

    System.Collections.Generic.IReadOnlyDictionary<InternedString, PatternBase> GetMaterials();

    ColorTransformBase GetShape(InternedString name);
}
