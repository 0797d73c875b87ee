/*
 * Maps command names to handler objects so that callers can fetch a handler by name. Each handler
 * is a static singleton created once per process, so every registry instance shares the same
 * handler objects and any state they hold. The constructor registers each of the 42 handler fields
 * under exactly one resource-string key. GetHandler then does a plain dictionary lookup.
 */
using System.Collections.Generic;
internal sealed class CommandRegistry
{
    /// <summary>
    /// Per-instance map built once in the constructor and never changed afterwards. It uses the
    /// default string comparer, so lookups are ordinal and case-sensitive.
    /// </summary>
    private readonly Dictionary<string, IItemHandler> handlers = new Dictionary<string, IItemHandler>();

    /// <summary>
    /// The static handler fields below are declared after this constructor, but C# runs static
    /// field initializers before any instance constructor, so none of them is null here.
    /// Dictionary.Add throws ArgumentException on a repeated key, so if two of these resource ids
    /// resolved to the same string, constructing a registry would fail.
    /// </summary>
    public CommandRegistry()
    {
        handlers.Add(ResourceStrings.GetString(984688395), PrimaryHandler19);
        handlers.Add(ResourceStrings.GetString(984688401), PrimaryHandler13);
        handlers.Add(ResourceStrings.GetString(984698613), PrimaryHandler15);
        handlers.Add(ResourceStrings.GetString(984698606), PrimaryHandler1);
        handlers.Add(ResourceStrings.GetString(984698524), PrimaryHandler10);
        handlers.Add(ResourceStrings.GetString(984698518), PrimaryHandler4);
        handlers.Add(ResourceStrings.GetString(984698504), PrimaryHandler12);
        handlers.Add(ResourceStrings.GetString(984688439), PrimaryHandler14);
        handlers.Add(ResourceStrings.GetString(984698498), PrimaryHandler2);
        handlers.Add(ResourceStrings.GetString(984698548), PrimaryHandler8);
        handlers.Add(ResourceStrings.GetString(984698536), PrimaryHandler17);
        handlers.Add(ResourceStrings.GetString(984698717), PrimaryHandler3);
        handlers.Add(ResourceStrings.GetString(984698708), PrimaryHandler7);
        handlers.Add(ResourceStrings.GetString(984698702), PrimaryHandler6);
        handlers.Add(ResourceStrings.GetString(984688541), PrimaryHandler11);
        handlers.Add(ResourceStrings.GetString(984688425), PrimaryHandler16);
        handlers.Add(ResourceStrings.GetString(984698688), PrimaryHandler9);
        handlers.Add(ResourceStrings.GetString(984698740), PrimaryHandler20);
        handlers.Add(ResourceStrings.GetString(984688535), PrimaryHandler18);
        handlers.Add(ResourceStrings.GetString(984688445), PrimaryHandler5);
        handlers.Add(ResourceStrings.GetString(984698734), PrimaryHandler21);
        handlers.Add(ResourceStrings.GetString(984688498), SecondaryHandler5);
        handlers.Add(ResourceStrings.GetString(984698655), SecondaryHandler6);
        handlers.Add(ResourceStrings.GetString(984688419), TertiaryHandler5);
        handlers.Add(ResourceStrings.GetString(984687512), SecondaryHandler7);
        handlers.Add(ResourceStrings.GetString(984698636), TertiaryHandler1);
        handlers.Add(ResourceStrings.GetString(984698631), TertiaryHandler2);
        handlers.Add(ResourceStrings.GetString(984698686), TertiaryHandler6);
        handlers.Add(ResourceStrings.GetString(984698673), TertiaryHandler3);
        handlers.Add(ResourceStrings.GetString(984698664), TertiaryHandler4);
        handlers.Add(ResourceStrings.GetString(984688415), SecondaryHandler3);
        handlers.Add(ResourceStrings.GetString(984688484), SecondaryHandler1);
        handlers.Add(ResourceStrings.GetString(984687591), SecondaryHandler2);
        handlers.Add(ResourceStrings.GetString(984698659), SecondaryHandler4);
        handlers.Add(ResourceStrings.GetString(984698837), AuxiliaryHandler2);
        handlers.Add(ResourceStrings.GetString(984688635), AuxiliaryHandler1);
        handlers.Add(ResourceStrings.GetString(984698828), ExtraHandler5);
        handlers.Add(ResourceStrings.GetString(984688520), ExtraHandler3);
        handlers.Add(ResourceStrings.GetString(984688514), ExtraHandler2);
        handlers.Add(ResourceStrings.GetString(984688567), ExtraHandler1);
        handlers.Add(ResourceStrings.GetString(984707402), ExtraHandler4);
        handlers.Add(ResourceStrings.GetString(984688555), ExtraHandler6);
    }

    /// <summary>
    /// Each handler is created once for the type and shared by every registry instance.
    /// </summary>
    private static readonly IItemHandler PrimaryHandler13 = new PrimaryHandlers.Handler13();

    private static readonly IItemHandler PrimaryHandler19 = new PrimaryHandlers.Handler19();

    private static readonly IItemHandler PrimaryHandler15 = new PrimaryHandlers.Handler15();

    private static readonly IItemHandler PrimaryHandler1 = new PrimaryHandlers.Handler1();

    private static readonly IItemHandler PrimaryHandler10 = new PrimaryHandlers.Handler10();

    private static readonly IItemHandler PrimaryHandler4 = new PrimaryHandlers.Handler4();

    private static readonly IItemHandler PrimaryHandler12 = new PrimaryHandlers.Handler12();

    private static readonly IItemHandler PrimaryHandler14 = new PrimaryHandlers.Handler14();

    private static readonly IItemHandler PrimaryHandler2 = new PrimaryHandlers.Handler2();

    private static readonly IItemHandler PrimaryHandler8 = new PrimaryHandlers.Handler8();

    private static readonly IItemHandler PrimaryHandler17 = new PrimaryHandlers.Handler17();

    private static readonly IItemHandler PrimaryHandler3 = new PrimaryHandlers.Handler3();

    private static readonly IItemHandler PrimaryHandler7 = new PrimaryHandlers.Handler7();

    private static readonly IItemHandler PrimaryHandler6 = new PrimaryHandlers.Handler6();

    private static readonly IItemHandler PrimaryHandler11 = new PrimaryHandlers.Handler11();

    private static readonly IItemHandler PrimaryHandler16 = new PrimaryHandlers.Handler16();

    private static readonly IItemHandler PrimaryHandler9 = new PrimaryHandlers.Handler9();

    private static readonly IItemHandler PrimaryHandler20 = new PrimaryHandlers.Handler20();

    private static readonly IItemHandler PrimaryHandler18 = new PrimaryHandlers.Handler18();

    private static readonly IItemHandler PrimaryHandler5 = new PrimaryHandlers.Handler5();

    private static readonly IItemHandler PrimaryHandler21 = new PrimaryHandlers.Handler21();

    private static readonly IItemHandler SecondaryHandler5 = new SecondaryHandlers.Handler5();

    private static readonly IItemHandler SecondaryHandler6 = new SecondaryHandlers.Handler6();

    private static readonly IItemHandler TertiaryHandler5 = new TertiaryHandlers.Handler5();

    private static readonly IItemHandler SecondaryHandler7 = new SecondaryHandlers.Handler7();

    private static readonly IItemHandler TertiaryHandler1 = new TertiaryHandlers.Handler1();

    private static readonly IItemHandler TertiaryHandler2 = new TertiaryHandlers.Handler2();

    private static readonly IItemHandler TertiaryHandler6 = new TertiaryHandlers.Handler6();

    private static readonly IItemHandler TertiaryHandler3 = new TertiaryHandlers.Handler3();

    private static readonly IItemHandler TertiaryHandler4 = new TertiaryHandlers.Handler4();

    private static readonly IItemHandler SecondaryHandler3 = new SecondaryHandlers.Handler3();

    private static readonly IItemHandler SecondaryHandler1 = new SecondaryHandlers.Handler1();

    private static readonly IItemHandler SecondaryHandler2 = new SecondaryHandlers.Handler2();

    private static readonly IItemHandler SecondaryHandler4 = new SecondaryHandlers.Handler4();

    private static readonly IItemHandler AuxiliaryHandler2 = new AuxiliaryHandlers.Handler2();

    private static readonly IItemHandler AuxiliaryHandler1 = new AuxiliaryHandlers.Handler1();

    private static readonly IItemHandler ExtraHandler5 = new ExtraHandlers.Handler5();

    private static readonly IItemHandler ExtraHandler3 = new ExtraHandlers.Handler3();

    private static readonly IItemHandler ExtraHandler2 = new ExtraHandlers.Handler2();

    private static readonly IItemHandler ExtraHandler1 = new ExtraHandlers.Handler1();

    private static readonly IItemHandler ExtraHandler4 = new ExtraHandlers.Handler4();

    private static readonly IItemHandler ExtraHandler6 = new ExtraHandlers.Handler6();

    /// <summary>
    /// Uses the indexer rather than TryGetValue, so an unregistered name throws
    /// KeyNotFoundException and a null name throws ArgumentNullException, instead of returning
    /// null.
    /// </summary>
    public IItemHandler GetHandler(string name)
    {
        return handlers[name];
    }
}
