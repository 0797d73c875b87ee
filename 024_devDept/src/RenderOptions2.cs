/*
 * Sequentially laid-out render settings for native interop, so the field order is the memory
 * layout seen by native code. CreateDefault gives enabled, unlocked, unhidden, unselected and not
 * visible, with zero layer, alpha, weight and order.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct RenderOptions2
{
    public SourceInfo Kind;
    public TargetInfo Mode;
    public NativeBool IsVisible;
    public int Layer;
    public float Alpha;
    public float Weight;
    public NativeBool IsEnabled;
    public NativeBool IsLocked;
    public NativeBool IsHidden;
    public NativeBool IsSelected;
    public int Order;

    public static RenderOptions2 CreateDefault()
    {
        return new RenderOptions2
        {
            Kind = SourceInfo.Default,
            Mode = TargetInfo.Default,
            IsVisible = (NativeBool)false,
            Layer = 0,
            Weight = 0f,
            Alpha = 0f,
            IsEnabled = (NativeBool)true,
            IsLocked = (NativeBool)false,
            IsHidden = (NativeBool)false,
            IsSelected = (NativeBool)false,
            Order = 0
        };
    }
}
