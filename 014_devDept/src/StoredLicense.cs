/*
 * Holds a license item's label, optional flag and serial-number data, and validates the item by
 * settling on a serial that passes a range-and-step check. Validation either searches for a serial
 * or rechecks the one already held. The search tries the context's candidate list, then a lookup
 * by assembly name, then a value kept in storage under a prefix-plus-identifier key. A passing
 * serial is written back to that key unless the context's enr() flag is set. Setters call rid()
 * first and rhd() with a property key after a real change, and changes inside the serial data
 * reach rhd() through a handler. XML reading and writing carry the label and flag as attributes
 * and hand the serial to SerialNumberData.
 */
using System;
using System.Xml;

[System.Serializable]
internal sealed class StoredLicense : LicenseItem {
    private System.String _label;
    private SerialNumberData _serialData;
    private System.Boolean _isOptional;

    public StoredLicense() {
        // Changes raised by the nested serial data are forwarded to rhd(), so observers of this
        // item also see serial changes.
        this._serialData = new SerialNumberData(null);
        this._serialData.__n2677b86f85b6d43f28e851b7(new ItemChangedHandler((object sender, ItemData data) => {
            this.rhd(data);
        }));
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string __n8623fac1baf016b9b4996e64() {
        return MessageFormatter.gqd(StringTable.cyu(1542181909), new System.Object[0]);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string __nad3f74ebc5d2a77483a81c2a() {
        return StringTable.cyu(1542143524);
    }
    public System.String GetLabel() {
        return this._label;
    }
    public void SetLabel(System.String value) {
        // rid() runs even when the value is unchanged, but rhd() fires only on an actual change.
        this.rid();
        if (this._label != value) {
            this._label = value;
            this.rhd(StringTable.cyu(1542132678));
        }
    }
    public System.String GetSerialNumber() {
        return this._serialData.rvc();
    }
    public void SetSerialNumber(System.String value) {
        this._serialData.rvd(value);
    }
    public SerialNumberData GetSerialData() {
        return this._serialData;
    }
    public System.Boolean GetIsOptional() {
        return this._isOptional;
    }
    public void SetIsOptional(System.Boolean value) {
        this.rid();
        if (this._isOptional != value) {
            this._isOptional = value;
            this.rhd(StringTable.cyu(1542181941));
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override string __n6cb6de94c9bad2eaf849d7b0() {
        return this.GetSerialData().rva();
    }
    public override ZaltaVex.Licensing.v5.ValidationResult __n8bcadfdd007717429b7397ee(ValidationContext context) {
        System.String serial;
        System.String storedSerial;
        System.String savedSerial;
        // Search path: taken when context.ece().enp() is set, no serial is held, or rve() on the
        // serial data is true; otherwise the held serial is rechecked.
        if (context.ece().enp() || this._serialData.rvc() == null || this._serialData.rve()) {
            serial = this.FindValidSerial(context);
            // Records whether the serial came from the candidate search rather than from storage;
            // passed to rvf() below.
            System.Boolean foundDirect = serial != null;
            if (serial == null) {
                storedSerial = this.rii(StringTable.cyu(1542156387) + this.__n3e577ade79c7642591e0d668().rxe().sgs(), StorageScope.SharedOrUser) as System.String;
                if (this.ValidateSerial(context, storedSerial) == ZaltaVex.Licensing.v5.ValidationResult.Valid) {
                    serial = storedSerial;
                }
            }
            // An empty string counts as missing too, and the error text depends on the enp() flag.
            if (serial == null || serial.Length == 0) {
                return context.edw(context.ece().enp() ? StringTable.cyu(1542135523) : StringTable.cyu(1542182102), this, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new System.Object[0]);
            }
            // rvf() is only updated together with a changed serial, so re-finding the same serial
            // leaves its flag as it was.
            if (this._serialData.rvc() != serial) {
                this._serialData.rvd(serial);
                this._serialData.rvf(foundDirect);
            }
        } else {
            // Storage is consulted only when enr() is not set, the same flag that stops
            // CheckSerial from writing to storage.
            if (this._serialData.rvc() == null && !context.ece().enr()) {
                savedSerial = this.rii(StringTable.cyu(1542156387) + this.__n3e577ade79c7642591e0d668().rxe().sgs(), StorageScope.SharedOrUser) as System.String;
                if (this.ValidateSerial(context, savedSerial) == ZaltaVex.Licensing.v5.ValidationResult.Valid) {
                    this._serialData.rvd(savedSerial);
                }
            }
            if (this._serialData.rvc() == null) {
                return context.edw(StringTable.cyu(1542182102), this, null, ZaltaVex.Licensing.v5.ErrorSeverity.Low, new System.Object[0]);
            }
            // The held serial is revalidated on every call, and a failing result is returned as
            // is, skipping the base validation.
            ZaltaVex.Licensing.v5.ValidationResult result = this.ValidateSerial(context, this._serialData.rvc());
            if (result != ZaltaVex.Licensing.v5.ValidationResult.Valid) {
                return result;
            }
        }
        // Base validation runs only once a serial has been established on one of the two paths.
        return base.__n8bcadfdd007717429b7397ee(context);
    }
    private ZaltaVex.Licensing.v5.ValidationResult CheckSerial(ValidationContext context, System.String serial) {
        System.Byte[] data;
        // eeu() decodes the serial and fills the serial data's numeric field, which the range
        // check below reads; the data bytes are not used here.
        if (!context.eeu(serial, this._serialData, out this._serialData.dje_zVCT5PKFD_ejd, out data)) {
            return context.edw(StringTable.cyu(1542132105), this, new System.Object[] { ItemContainer.rxb(serial) });
        }
        // The number must lie in [rvh(), rvj()] and sit a whole number of rvl() steps above rvh().
        // With 100, 200 and 10: 130 passes, 135 fails (35 % 10 = 5), and 210 fails.
        if (this._serialData.dje_zVCT5PKFD_ejd < this._serialData.rvh() || this._serialData.dje_zVCT5PKFD_ejd > this._serialData.rvj() || (this._serialData.dje_zVCT5PKFD_ejd - this._serialData.rvh()) % this._serialData.rvl() != 0) {
            return context.edw(StringTable.cyu(1542132105), this, new System.Object[] { ItemContainer.rxb(serial) });
        }
        if (!context.ece().enr()) {
            // Uses the same key as the lookups in the validation method, so a serial that passes
            // here is found again later. Any passing call, including those from IsSerialValid and
            // FindValidSerial, stores the serial.
            this.rij(StringTable.cyu(1542156387) + this.__n3e577ade79c7642591e0d668().rxe().sgs(), serial, StorageScope.SharedOrUser);
        }
        return ZaltaVex.Licensing.v5.ValidationResult.Valid;
    }
    protected ZaltaVex.Licensing.v5.ValidationResult ValidateSerial(ValidationContext context, System.String serial) {
        return this.CheckSerial(context, serial);
    }
    public System.String FindValidSerial(ValidationContext context) {
        System.String found = null;
        // Context candidates are tried first, and the first valid one wins.
        System.String[] candidates = context.ece().enl();
        if (candidates != null) {
            foreach (System.String candidate in candidates) {
                if (candidate != null) {
                    // A candidate equal to the held serial is skipped unless rve() is true.
                    if (this._serialData.rve() || candidate != this._serialData.rvc()) {
                        if (this.ValidateSerial(context, candidate) == ZaltaVex.Licensing.v5.ValidationResult.Valid) {
                            found = candidate;
                            break;
                        }
                    }
                }
            }
        }
        if (found == null) {
            // Used only as a fallback, keyed by the name of the assembly from context.ecd().
            candidates = AssemblyKeyLookup.hjy(context.ecd().Assembly.GetName().Name);
            if (candidates != null) {
                foreach (System.String candidate in candidates) {
                    if (candidate != null) {
                        if (this._serialData.rve() || candidate != this._serialData.rvc()) {
                            if (this.ValidateSerial(context, candidate) == ZaltaVex.Licensing.v5.ValidationResult.Valid) {
                                found = candidate;
                                break;
                            }
                        }
                    }
                }
            }
        }
        return found;
    }
    /// <summary>
    /// Sets the serial only on success, and leaves the rvf() flag untouched.
    /// </summary>
    public System.Boolean TrySetSerial(ValidationContext context, System.String serial) {
        if (this.ValidateSerial(context, serial) == ZaltaVex.Licensing.v5.ValidationResult.Valid) {
            this._serialData.rvd(serial);
            return true;
        }
        return false;
    }
    public System.Boolean IsSerialValid(ValidationContext context, System.String serial) {
        return this.ValidateSerial(context, serial) == ZaltaVex.Licensing.v5.ValidationResult.Valid;
    }
    protected override bool __ne83f76d0e760aa5f219f8b0a(XmlReader reader) {
        // The serial data is reset with rvv() before reading, so a missing serial element leaves
        // it cleared.
        this._serialData.rvv();
        this._label = reader.GetAttribute(StringTable.cyu(1542182133));
        // A missing attribute or any other text reads as false.
        this._isOptional = reader.GetAttribute(StringTable.cyu(1542182112)) == StringTable.cyu(1542145616);
        // A self-closing element has no children, so it is consumed and reading ends successfully.
        if (reader.IsEmptyElement) {
            reader.Read();
            return true;
        }
        reader.Read();
        // Child elements with the serial element name go to rvu(), and a failure aborts the read.
        // Other children are skipped, and the first non-start node (the end tag) is consumed
        // before leaving.
        while (!reader.EOF) {
            if (reader.IsStartElement()) {
                System.String name = reader.Name;
                if (name == StringTable.cyu(1542156387)) {
                    if (!this._serialData.rvu(reader)) {
                        return false;
                    }
                } else {
                    reader.Skip();
                }
            } else {
                reader.Read();
                break;
            }
        }
        return true;
    }
    protected override bool __n64b552c504a7c9adbfb866f8(XmlWriter writer, LicenseOptions options) {
        // A null label is omitted; reading it back yields null because GetAttribute returns null
        // for an absent attribute.
        if (this._label != null) {
            writer.WriteAttributeString(StringTable.cyu(1542182133), this._label);
        }
        // Written only when true, which matches the reader treating an absent attribute as false.
        if (this._isOptional) {
            writer.WriteAttributeString(StringTable.cyu(1542182112), StringTable.cyu(1542145616));
        }
        // Serial data is written after the item's own attributes, since attributes must come
        // before any element content.
        this._serialData.rvt(writer, options);
        return true;
    }
}
