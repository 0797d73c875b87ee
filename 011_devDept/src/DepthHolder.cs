using System;

internal sealed class DepthHolder {

    int firstIndex;

    public DepthHolder() {
    }

    //Get and set value of Index storage
    public int GetDepth() {
        return firstIndex;
    }

    public void SetDepth(int index) {
        firstIndex = index;
    }
}
