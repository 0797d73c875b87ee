using System;

/// <summary>
/// GroupCount is stored apart from Subgroups and is not checked against its length.
/// </summary>
internal sealed class ModelGroup
{
    public uint GroupCount;
    public BqzElement[] Subgroups;
}
