/*
 * Holds two global flags and eight per-layer blend settings. CreateDefault gives blending off with
 * source-only output, Clone gives a copy with its own layer array, and LayerBlock lays out the
 * same flags and eight layers in sequence.
 */
using System.Runtime.InteropServices;

internal struct RenderState2
{
    public NativeBool LightingEnabled;
    public NativeBool DepthEnabled;
    internal LayerSettings[] Layers;

    /// <summary>
    /// Each layer gets blending disabled, One and Zero factors with Add for both factor sets, and
    /// all color channels written. Writing the fields of layers[i] works because array elements of
    /// a struct type are changed in place.
    /// </summary>
    public static RenderState2 CreateDefault()
    {
        RenderState2 state = new RenderState2 { LightingEnabled = (NativeBool)false, DepthEnabled = (NativeBool)false };
        LayerSettings[] layers = state.GetLayers();
        for (int i = 0; i < layers.Length; i++)
        {
            layers[i].smv = (NativeBool)false;
            layers[i].smw = BlendFactor.One;
            layers[i].smx = BlendFactor.Zero;
            layers[i].smy = BlendOperation.Add;
            layers[i].smz = BlendFactor.One;
            layers[i].sna = BlendFactor.Zero;
            layers[i].snb = BlendOperation.Add;
            layers[i].snc = ColorChannels.All;
        }
        return state;
    }

    /// <summary>
    /// Copying the struct alone would share the Layers array; this copies each layer into a new
    /// array, so later changes to either state stay separate.
    /// </summary>
    public RenderState2 Clone()
    {
        RenderState2 copy = new RenderState2 { LightingEnabled = LightingEnabled, DepthEnabled = DepthEnabled };
        LayerSettings[] source = GetLayers();
        LayerSettings[] target = copy.GetLayers();
        for (int i = 0; i < source.Length; i++)
        {
            target[i] = source[i];
        }
        return copy;
    }

    /// <summary>
    /// Creates the eight-layer array on first use; because this is a struct, the array is stored
    /// only in the instance the call is made on.
    /// </summary>
    public LayerSettings[] GetLayers()
    {
        return Layers ?? (Layers = new LayerSettings[8]);
    }

    private void SetLayers(LayerSettings[] layers)
    {
        Layers = layers;
    }

    internal void ApplyState(ref LayerBlock block)
    {
    }

    /// <summary>
    /// Flat layout that holds the eight layers as fields in order, matching slots 0 to 7 of the
    /// layer array.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct LayerBlock
    {
        public NativeBool FirstFlag;
        public NativeBool SecondFlag;
        public LayerSettings Layer0;
        public LayerSettings Layer1;
        public LayerSettings Layer2;
        public LayerSettings Layer3;
        public LayerSettings Layer4;
        public LayerSettings Layer5;
        public LayerSettings Layer6;
        public LayerSettings Layer7;
    }
}
