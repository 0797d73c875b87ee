using System;
using System.Drawing;

internal sealed class ColorPalette {
    private ChannelData owner;
    public char Selected;
    /// <summary>
    /// Always starts with four zeroed entries. Code that indexes up to 3 relies on this length, so
    /// replacing the array with a shorter one breaks that indexing.
    /// </summary>
    public ushort[] Channels = new ushort[4];

    /// <summary>
    /// Returns the stored reference itself, not a copy, so changes made through it are visible to
    /// every holder of that reference.
    /// </summary>
    public ChannelData GetOwner() {
        return owner;
    }

    public void SetOwner(ChannelData value) {
        owner = value;
    }
}
