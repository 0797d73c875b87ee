/*
 * A per-name license check, plus activate and deactivate calls that take a PropertyBag.
 */
#pragma warning disable 114
#pragma warning disable 108

internal interface ILicenseStore : global::System.ComponentModel.IComponent, global::System.IDisposable {
    bool IsLicensed(string name);
    void Activate(string name, PropertyBag value);
    void Deactivate(string name, PropertyBag value);
}
