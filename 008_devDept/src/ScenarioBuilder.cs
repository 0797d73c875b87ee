internal static class ScenarioBuilder
{
    public static void Configure(System.Collections.Generic.Dictionary<ComponentTypes, Expression2> components, System.Func<Expression2, FontCollection> factory, vh.vk layout, AlphaLayout alpha, decimal scale)
    {
        // The factory is registered before it is invoked, so it is in place when the collection is
        // built from the profile.
        components[ComponentTypes.thi] = (Expression2)ow.jex(factory);
        ByteSequenceValue profile = cak.abln(layout, scale, alpha);
        FontCollection collection = factory.Invoke(profile);
        components[ComponentTypes.tfp] = (Expression2)collection;
    }
}
