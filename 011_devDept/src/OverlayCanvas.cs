using System;
using System.Drawing;

internal sealed class OverlayCanvas : ICurveKeyAccessor {
    private ChannelData key;

    public ChannelData GetKey() {
        return key;
    }

    public void SetKey(ChannelData value) {
        key = value;
    }
}
