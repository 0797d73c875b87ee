/*
 * Equality comparer for Eyeshot layers that defers to the default Layer comparer and to each
 * layer's own hash code.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot;

internal sealed class LayerComparer : EqualityComparer<Layer> {
    public LayerComparer() {
    }

    public override int GetHashCode(Layer obj) {
        return obj.GetHashCode();
    }

    public override bool Equals(Layer x, Layer y) {
        return EqualityComparer<Layer>.Default.Equals(x, y);
    }
}
