using System;
using System.Drawing;

internal sealed class MaterialGroup {
    public uint Revision;
    public HeaderRecord2[] Materials;
    public uint Textures;
    public ModuleRecord[] Bindings;
    public uint Flags;
    public Frame2[] Entries;
}
