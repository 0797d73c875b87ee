/*
 * Pairs a VersionedHeader with a source-name string. FromRequest builds one from a ParameterBlock,
 * and since C# evaluates arguments left to right, the header is read before the string. Count
 * delegates to the header.
 */
using System;
 
internal sealed class LicenseSnapshot : ICountable
{
    private VersionedHeader pallet;
    private string palletMaterial;
     
    public LicenseSnapshot(VersionedHeader pallet, string palletMaterial)
    {
        this.pallet = pallet;
        this.palletMaterial = palletMaterial;
    }

    public string GetSourceName()
    { return palletMaterial; }

    public int Count()
    { return pallet.Count(); }
     
    public static LicenseSnapshot FromRequest(ParameterBlock omObj)
    {
        return new LicenseSnapshot(VersionedHeader.Read(omObj), omObj.GetSource().ReadString());
    }
}
