/*
 * A license feature that limits a usage count through a UsageCounter shared via the license's
 * cache table. ResolveHost finds the counter under the instance key, or creates and registers one,
 * so items with the same key share one counter. Both validation methods resolve the counter first,
 * then check the limit unless CanSkipCheck allows skipping, and finally defer to the base class.
 * Settings are stored as XML attributes, and the revision list is stored as repeated child
 * elements. Every setter calls EnsureWritable and raises a change notification only when the value
 * actually changes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using ZaltaVex.Licensing.v5;
#pragma warning disable 108

[Serializable()]
internal sealed class LicenseCountedItem : FeatureBase
{
    public override string DisplayName() { return ResourceFormatter.Format("Viewport", new object[0]); }

    public override string ElementTag() { return "Viewport"; }

    public UsageCountMode Mode() { return _mode; }
    public void Mode(UsageCountMode a) { EnsureWritable(); if (_mode != a) { _mode = a; OnPropertyChanged("Layout"); } }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private UsageCountMode _mode = UsageCountMode.Cumulative;

    public int Count() { return ((ILicenseInfo)this).GetUsageCount(); }
    /// <summary>
    /// Negative counts throw. The count itself is stored through ILicenseInfo, not in a field of
    /// this class.
    /// </summary>
    public void Count(int a) { EnsureWritable(); if (a < 0) { throw new ArgumentOutOfRangeException("RenderingCount", a, ResourceFormatter.Format("{0} cannot be smaller then {1}.", new object[2]{"RenderingCount", 0})); } if (((ILicenseInfo)this).GetUsageCount() != a) { ((ILicenseInfo)this).SetUsageCount(a); OnPropertyChanged("RenderingCount"); } }

    public bool IsEnabled() { return _isEnabled; }
    public void IsEnabled(bool a) { EnsureWritable(); if (_isEnabled != a) { _isEnabled = a; OnPropertyChanged("BkgFlatModeLineColor"); } }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _isEnabled = true;

    public bool IsPermanent() { return _isPermanent; }
    public void IsPermanent(bool a) { EnsureWritable(); if (_isPermanent != a) { _isPermanent = a; OnPropertyChanged("ShowStatusBar"); } }

    public bool IsFallback() { return _isFallback; }
    public void IsFallback(bool a) { EnsureWritable(); if (_isFallback != a) { _isFallback = a; OnPropertyChanged("ShowScreenTextsNames"); } }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _isPermanent;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _isFallback;

    /// <summary>
    /// Returns string representation of this instance.
    /// </summary>
    public override string Summary() { return string.Format("RenderingCount={0}, Layout={1}", Count(), _mode); }

    /// <summary>
    /// Gets the <see cref="UsageCounter"/> of this instance.
    /// If it is not available yet, it is taken from the license cache or created there.
    /// </summary>
    /// <returns>The <see cref="UsageCounter"/> of this instance. </returns>
    public UsageCounter ResolveHost() {
      if (_counter == null && _counter == null) { _counter = GetLicense().GetCacheEntryTable()[GetInstanceKey() + "FlatSelectionData"] as UsageCounter; // in case multiple instances were created.
        // A new counter is stored in the cache and, when a validator is active, EvaluateStatus
        // runs once. A counter found in the cache is pointed back at this instance through
        // SetSource.
        if (_counter == null) { _counter = new UsageCounter(this); GetLicense().GetCacheEntryTable()[GetInstanceKey() + "FlatSelectionData"] = _counter; LicenseValidator current = LicenseValidator.GetActive(); if (current != null) { EvaluateStatus(current); } } else _counter.SetSource(this); }
      return _counter;
    }
    [NonSerialized()]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private UsageCounter _counter;
    
    protected override bool ReadXmlContent(XmlReader reader)
    {
      if (!base.ReadXmlContent(reader)) { return false; }
      string s;
      s = reader.GetAttribute("Layout");
      // A missing Layout attribute fails the read. Otherwise the value is parsed as the integer
      // form of UsageCountMode, matching WriteXmlContent.
      if (s == null) { return false; }
      else this._mode = (UsageCountMode)SupportUtilities.ParseDigits(s);
      // The enabled flag is true unless the attribute is exactly "false". The other two flags are
      // true only for exactly Boolean.TrueString, matching what WriteXmlContent emits.
      this._isEnabled = reader.GetAttribute("BkgFlatModeLine") != "false" ? true : false;
      this._isPermanent = (reader.GetAttribute("ShowStatusBar") == System.Boolean.TrueString) ? true : false;
      this._isFallback = (reader.GetAttribute("ShowScreenTextsNames") == System.Boolean.TrueString) ? true : false;

      // An empty element has no children, so the reader moves past it and no revision entries are
      // read.
      if (reader.IsEmptyElement) {
        reader.Read();
        return true; // return here
      }
      this.GetRevision().SetEnabled(false);
      reader.Read();
      // Child start elements are handled by name, and unknown ones are skipped whole. The first
      // node that is not a start element is consumed and ends the loop.
      while (!reader.EOF) {
        if (reader.IsStartElement()) {
          switch (reader.Name) {
            case "ViewCubeIcon":
              // A child without its value attribute fails the whole read.
              s = reader.GetAttribute("ViewCubeIcon");
              if (s == null) { return false; }
              this.GetRevision().AddEntry(s);
              reader.Read();
              break;
            case "Camera":
              if (!ReadCommonElement(reader)) { return false; }
              break;
            default:
              reader.Skip();
              break;
          }
        }
        else { reader.Read(); break; }
      }
      this.GetRevision().SetEnabled(true);
      return true;
    }

    protected override bool WriteXmlContent(XmlWriter writer, IXmlContext context)
    {
      if (!base.WriteXmlContent( writer, context)) { return false; }

      // The mode is always written as an integer. The flags are written only when they differ from
      // their defaults, so ReadXmlContent restores the defaults when an attribute is absent.
      writer.WriteAttributeString("Layout", ((int)_mode).ToString());

      if (!_isEnabled) writer.WriteAttributeString("BkgFlatModeLine", "false");
      if (_isPermanent) writer.WriteAttributeString("ShowStatusBar", System.Boolean.TrueString);
      if (_isFallback) writer.WriteAttributeString("ShowScreenTextsNames", System.Boolean.TrueString);
     
      // Each revision entry becomes its own child element, carrying the value in an attribute of
      // the same name.
      foreach (string item in (IEnumerable)this.GetRevision()) {
        writer.WriteStartElement("ViewCubeIcon");
        writer.WriteAttributeString("ViewCubeIcon", item);
        writer.WriteEndElement(); }

      return true;
    }
    
    public override ValidationResult ValidateAndCheck(LicenseValidator val)
    {
      PrepareValidation(val);
      ArgumentGuard.NotNull(val, "Unlock");
      ResolveHost();
      // When skipping is not allowed, the limit is checked. An Invalid result is reported through
      // the validator as a failure, and any other non-Valid result is returned unchanged.
      if (!CanSkipCheck()) {
        ValidationResult result = CheckLimit(val);
        if (result == ValidationResult.Invalid) { return val.ReportFailure("Eyeshot_new.mc4", this); }
        if (result != ValidationResult.Valid) { return result; }
      } 
      return base.ValidateAndCheck(val);
    }
    public override ValidationResult ValidateLoose(LicenseValidator val)
    {
      ArgumentGuard.NotNull(val, "Unlock");
      ResolveHost();
      if (!CanSkipCheck()) {
        ValidationResult result = CheckLimit(val);
        if (result == ValidationResult.Invalid) { return val.ReportFailure("Eyeshot_new.mc4", this); }
        if (result != ValidationResult.Valid) { return result; }
      }
      // For an enabled item, one unit is consumed unless the item is permanent and a marker
      // already exists under the shared key. If consumption fails, the limit is checked again;
      // when that passes, this instance is cached as the marker.
      if (_isEnabled) {
        if (!_isPermanent || GetLicense().GetCacheEntryTable()[GetSharedKey() + StringTable.GetString(-908979705)] == null) {
          if (!_counter.TryConsume()) { ValidationResult result = CheckLimit(val); if (result == ValidationResult.Invalid) { return val.ReportFailure("Eyeshot_new.mc4", this); } if (result != ValidationResult.Valid) { return result; } GetLicense().GetCacheEntryTable()[GetSharedKey() + StringTable.GetString(-908979705)] = this; } }
      }
      return base.ValidateLoose(val);
    }

    /// <summary>
    /// Skipping is allowed while IsExhausted(-1) is false. After that, only a disabled item with a
    /// count of zero skips.
    /// </summary>
    private bool CanSkipCheck() { if (!_counter.IsExhausted(-1)) { return true; } if (_isEnabled) { return false; } return Count() == 0; }
    /// <summary>
    /// Returns Unrestricted while the counter is not exhausted. Otherwise the status is Expired
    /// only when the item is both expired and a trial, and Active in every other case.
    /// </summary>
    public override ValidationStatus EvaluateStatus(LicenseValidator val) { ResolveHost(); if (!_counter.IsExhausted(-1)) return ValidationStatus.Unrestricted; if (!IsExpired() || !IsTrial()) return ValidationStatus.Active; return ValidationStatus.Expired; }

    protected override int GetHostCount() { return ResolveHost().GetConsumed(); }
    protected override bool IsHostLevelAllowed(int count) { if(ResolveHost().IsExhausted(count)) { return true; } return false; }

    /// <summary>
    /// Callers other than UsageCounter or an internal call get GetDaysLeft instead of the stored
    /// total. The total exists only in Cumulative mode and reads as 0 when unset or in another
    /// mode.
    /// </summary>
    internal int ReadCumulativeTotal() { if (!ArgumentGuard.IsCalledFrom(typeof(UsageCounter)) && !ArgumentGuard.IsInternalCall()) { return ((ILicenseInfo)this).GetDaysLeft(); } if (_mode == UsageCountMode.Cumulative) { object a = GetState("CurrentNumberOfFlatSelectedEntities"); if (a != null) { return (int)a; } } return 0; }
    internal void WriteCumulativeTotal(int a) {
      // Writes that do not come from UsageCounter cannot go below GetDaysLeft. For example,
      // writing 3 with 5 days left stores 5.
      if (!ArgumentGuard.IsCalledFrom(typeof(UsageCounter)) ) { a = Math.Max(a, ((ILicenseInfo)this).GetDaysLeft()); }
      if (_mode == UsageCountMode.Cumulative) { SetState("CurrentNumberOfFlatSelectedEntities", a); } }

    /// <summary>
    /// The remaining amount is usage minus consumed, floored at 0, and the total is usage minus
    /// version. For example, usage 10, consumed 4 and version 2 give "6 out of 8".
    /// </summary>
    public override string GetStatusText(LicenseValidator val) { GetHostCount(); int version = ((ILicenseInfo)this).GetVersion(); int usage = ((ILicenseInfo)this).GetUsageCount(); return ResourceFormatter.Format("{0} out of {1} entities.", new object[] { Math.Max(0, usage - ResolveHost().GetConsumed()), usage - version }); }
    /// <summary>
    /// Only calls from HostComponent or internal calls go on. These clear the stored cumulative
    /// total and point the counter back at this instance.
    /// </summary>
    public override void OnHostAttached(LicenseValidator val, int restoreEntryIndex) { if (!ArgumentGuard.IsCalledFrom(typeof(HostComponent)) && !ArgumentGuard.IsInternalCall()) { return; } base.OnHostAttached(val, restoreEntryIndex); SetState("CurrentNumberOfFlatSelectedEntities", null); ResolveHost().SetSource(this); }
}
