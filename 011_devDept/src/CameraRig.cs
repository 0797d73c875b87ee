using System;
using System.Drawing;

internal sealed class CameraRig : ICurveKeyAccessor {
    private ChannelData key;
    public Vector33 Eye;
    public char Mode;
    public Vector33 Target;
    public double Fov;
    public Vector33 Up;
    public char Axis;
    public uint Flags;
    public ushort Width;
    public ushort Height;
    public double Near;
    public double Far;
    public Frame2 Position;
    public Frame2 Look;
    public Frame2 Right;
    public Frame2[] Planes;
    public Frame2 Pivot;

    public ChannelData GetKey() {
        return key;
    }

    public void SetKey(ChannelData value) {
        key = value;
    }
}
