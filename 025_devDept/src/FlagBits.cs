/// <summary>
/// The feature bits of a FeatureSet: bit i stands for entry i of its FlagNameTable (002's BitFlagStringList.cs).
/// </summary>
[System.Flags]
internal enum FlagBits
{
}
