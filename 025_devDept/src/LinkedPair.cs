using System;

internal sealed class LinkedPair<T0, T1> where T0 : class where T1 : class {
    private LinkedPair<T1, T0> partner;
    public T0 Value;
    public LinkedPair(T0 value) {
        Value = value;
    }

    public T1 GetPartner() {
        LinkedPair<T1, T0> pair = partner;
        if (pair == null) {
            return default(T1);
        }
        return pair.Value;
    }

    /// <summary>
    /// This links both sides. The old partner of this pair and the old partner of other are each
    /// detached first, so no third pair keeps a link to either.
    /// </summary>
    public void SetPartner(LinkedPair<T1, T0> other) {
        LinkedPair<T1, T0> pair = partner;
        T1 current;
        if (pair == null) {
            T1 empty = default(T1);
            current = empty;
        } else {
            current = pair.Value;
        }
        // Relinking to the same value, compared by reference, does nothing.
        if ((object)current == (object)other.Value) {
            return;
        }
        partner?.Detach(false);
        other.Detach(true);
        other.partner = this;
        partner = other;
    }

    private void Detach(bool detachPartner) {
        // Detach(false) clears only this side. It is used when the other side is already being
        // cleared, which stops the calls from recursing.
        if (detachPartner) {
            partner?.Detach(false);
        }
        partner = null;
    }

    public void Detach() {
        Detach(true);
    }

    public override string ToString() {
        return string.Format(StringLookup.GetString(1159919738), Value, GetPartner());
    }
}
