[System.Serializable]
internal sealed class IPAddressRange : IFreezable {
    internal RangeOptions options;

    private bool locked;

    private ChangeHandler2 changed;

    private System.Net.IPAddress startAddress;

    private System.Net.IPAddress endAddress;

    public IPAddressRange() {
    }

    public IPAddressRange(System.Net.IPAddress start, System.Net.IPAddress end) {
        CallerGuard.ThrowIfNull(start, StringResolver.Lookup(966155724));
        CallerGuard.ThrowIfNull(end, StringResolver.Lookup(966155736));
        if (start.AddressFamily != end.AddressFamily)
            throw new LocalizedException(StringResolver.Lookup(966155731));
        if (start == System.Net.IPAddress.None || start == System.Net.IPAddress.IPv6None ||
            end == System.Net.IPAddress.None || end == System.Net.IPAddress.IPv6None)
            throw new LocalizedException(StringResolver.Lookup(966155710));
        if (IpAddressLicense.CompareAddresses(start, end) > 0) {
            this.startAddress = end;
            this.endAddress = start;
            return;
        }
        this.startAddress = start;
        this.endAddress = end;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void AddChangeHandler(ChangeHandler2 handler) {
        ChangeHandler2 current = this.changed;
        ChangeHandler2 previous;
        do {
            previous = current;
            ChangeHandler2 combined = (ChangeHandler2) System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref this.changed,
                                                                   combined,
                                                                   previous);
        } while ((object) current != (object) previous);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void RemoveChangeHandler(ChangeHandler2 handler) {
        ChangeHandler2 current = this.changed;
        ChangeHandler2 previous;
        do {
            previous = current;
            ChangeHandler2 remaining = (ChangeHandler2) System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref this.changed,
                                                                   remaining,
                                                                   previous);
        } while ((object) current != (object) previous);
    }

    private void OnChanged(ChangeArgs e) {
        if (this.changed != null)
            this.changed(this, e);
    }

    public System.Net.IPAddress GetStart() {
        return this.startAddress;
    }

    /// <summary>
    /// Unlike the constructor, this setter does not check the address family or order against the
    /// end, so Contains can see a start above the end and match nothing.
    /// </summary>
    public void SetStart(System.Net.IPAddress address) {
        this.EnsureNotLocked();
        // Only the start setter honours the read-only option; the end setter checks just the lock.
        if (((this.options != null) &&
             this.options.IsReadOnly))
            throw new LocalizedException(StringResolver.Lookup(966144305));
        if ((address == System.Net.IPAddress.None) || (address == System.Net.IPAddress.IPv6None))
            throw new LocalizedException(StringResolver.Lookup(966155710));
        // Comparison is by reference, so an equal address in a new instance still raises the
        // change event.
        if ((this.startAddress != address)) {
            this.startAddress = address;
            this.OnChanged(new ChangeArgs(StringResolver.Lookup(966155653), this));
        }
    }

    public System.Net.IPAddress GetEnd() {
        return this.endAddress;
    }

    public void SetEnd(System.Net.IPAddress address) {
        this.EnsureNotLocked();
        if ((address == System.Net.IPAddress.None) || (address == System.Net.IPAddress.IPv6None))
            throw new LocalizedException(StringResolver.Lookup(966155710));
        if ((this.endAddress != address)) {
            this.endAddress = address;
            this.OnChanged(new ChangeArgs(StringResolver.Lookup(966155665), this));
        }
    }

    /// <summary>
    /// Both bounds are inclusive; on a range built with the parameterless constructor the bounds
    /// are null and the comparison receives null.
    /// </summary>
    public bool Contains(System.Net.IPAddress address) {
        if (IpAddressLicense.CompareAddresses(address, this.startAddress) >= 0 &&
            IpAddressLicense.CompareAddresses(address, this.endAddress) <= 0)
            return true;
        return false;
    }

    public override string ToString() {
        if (this.startAddress != null && this.endAddress != null)
            return this.startAddress.ToString() + StringResolver.Lookup(966155628) +
                   this.endAddress.ToString();
        return base.ToString();
    }

    /// <summary>
    /// Locking is one-way; nothing in this type clears the flag, and every later setter call
    /// throws.
    /// </summary>
    void IFreezable.Lock() {
        this.locked = true;
    }

    private void EnsureNotLocked() {
        if (this.locked)
            throw new LocalizedException(StringResolver.Lookup(966140543), StringResolver.Lookup(966155622));
    }
}
