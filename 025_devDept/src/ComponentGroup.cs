/*
 * A license component holding a list of feature names that applies only when its parent
 * component's selected features match them, requiring either any or all of them depending on
 * requireAll. Validate and ValidateInOrder find the parent as the owner of the collection this
 * item belongs to. They report an error when there is none, return Valid without base validation
 * when the features do not match, and otherwise defer to the base class. Saving for signing checks
 * every entry against the parent's declared features. Reading restores requireAll and the entries,
 * and edits to the entry list are forwarded as item-change notifications.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using ZaltaVex.Licensing.v5;

internal sealed class ComponentGroup : LicenseComponent2
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly EntryCollection2 entries = new EntryCollection2();
  
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool requireAll;
  
  public ComponentGroup()
  {
    // Subscribing here means every edit to the entry list reaches OnEntriesChanged and is
    // re-raised on this component.
    entries.AddChangedHandler(new ChangeEventHandler(OnEntriesChanged));
  }

  [SpecialName]
  public override string GetProductCode()
  {
    return Formatter.FormatMessage(StringLookup.GetString(1159740447), Array.Empty<object>());
  }

  [SpecialName]
  public override string GetDefaultName()
  {
    return StringLookup.GetString(1159789413);
  }

  public EntryCollection2 GetEntries()
  {
    return entries;
  }

  public bool GetRequireAll()
  {
    return requireAll;
  }

  public void SetRequireAll(bool a)
  {
    // EnsureWritable runs before the equality check, so it applies even when the value would not
    // change.
    EnsureWritable();
    if (requireAll == a)
    {
      return;
    }
    requireAll = a;
    NotifyPropertyChanged(StringLookup.GetString(1159740477));
  }

  [SpecialName]
  public override string GetSubtitle()
  {
    // With three or more entries, every gap except the last gets the first separator, and the last
    // gap gets one of two separators chosen by requireAll. Example: A, B, C gives A, list
    // separator, B, requireAll-dependent separator, C. With two entries the only gap is already
    // the last one.
    if (entries.Count == 0)
    {
      return string.Empty;
    }
    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
    for (int i = 0; i < entries.Count; i++)
    {
      if (stringBuilder.Length > 0)
      {
        if (entries.Count > 2 && i != entries.Count - 1)
        {
          stringBuilder.Append(StringLookup.GetString(1159768716));
        }
        else if (requireAll)
        {
          stringBuilder.Append(StringLookup.GetString(1159740483));
        }
        else
        {
          stringBuilder.Append(StringLookup.GetString(1159740503));
        }
      }
      stringBuilder.Append(entries[i]);
    }
    return stringBuilder.ToString();
  }

  protected internal override void Clear2()
  {
    base.Clear2();
    entries.Clear2();
  }

  public override global::ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseSession a)
  {
    // A component without an owning parent is an error rather than a silent pass.
    LicenseComponent2 parent = GetDetachedChildren().GetOwnerItem() as LicenseComponent2;
    if (parent == null)
    {
      return a.ReportError(StringLookup.GetString(1159740522), this, Array.Empty<object>());
    }
    // A non-matching group is treated as valid and skipped, so its base validation never runs.
    if (!MatchesFeatures(a, parent))
    {
      return global::ZaltaVex.Licensing.v5.ValidationResult.Valid;
    }
    return base.Validate(a);
  }

  /// <summary>
  /// Null selected features never match. An exact match of the whole string wins at once, and
  /// otherwise the string is split on ';' and a single piece fails. Example: selection "A; B" with
  /// entries {A}: with requireAll false, "A" is found and the result is true. With requireAll true,
  /// "B" is missing and the result is false.
  /// </summary>
  protected bool MatchesFeatures(LicenseSession a, LicenseComponent2 b)
  {
    if (b.GetSelectedFeatures() == null)
    {
      return false;
    }
    if (entries.Contains(b.GetSelectedFeatures()))
    {
      return true;
    }
    string[] array = b.GetSelectedFeatures().Split(new char[]
    {
      ';'
    });
    if (array.Length == 1)
    {
      return false;
    }
    if (requireAll)
    {
      foreach (string text in array)
      {
        if (!entries.Contains(text.Trim()))
        {
          return false;
        }
      }
      return true;
    }
    foreach (string text2 in array)
    {
      if (entries.Contains(text2.Trim()))
      {
        return true;
      }
    }
    return false;
  }

  public override global::ZaltaVex.Licensing.v5.ValidationResult ValidateInOrder(LicenseSession a)
  {
    LicenseComponent2 parent = GetDetachedChildren().GetOwnerItem() as LicenseComponent2;
    if (parent == null)
    {
      return a.ReportError(StringLookup.GetString(1159740522), this, Array.Empty<object>());
    }
    if (!MatchesFeatures(a, parent))
    {
      return global::ZaltaVex.Licensing.v5.ValidationResult.Valid;
    }
    return base.ValidateInOrder(a);
  }

  protected override bool WriteSpecificContent(XmlWriter w, SaveOptions pkgType)
  {
    // Only a signing save calls RequireVersion with FormatVersion4 and throws LicensingException
    // when the parent is missing, has no feature list, the group is empty, or an entry is not
    // among the parent's features.
    if (pkgType == SaveOptions.Signing)
    {
      RequireVersion(ActivationLicense.FormatVersion4);
      LicenseComponent2 parent = GetDetachedChildren().GetOwnerItem() as LicenseComponent2;
      if (parent == null)
      {
        throw new LicensingException(StringLookup.GetString(1159740522));
      }
      if (parent.GetFeatures() == null)
      {
        throw new LicensingException(StringLookup.GetString(1159740558), new object[] { parent.GetDisplayName() });
      }
      if (entries.Count == 0)
      {
        throw new LicensingException(StringLookup.GetString(1159740576));
      }
      foreach (string feature in (System.Collections.IEnumerable)entries)
      {
        if (!parent.GetFeatures().Contains(feature))
        {
          throw new LicensingException(StringLookup.GetString(1159740622), new object[] { parent.GetDisplayName(), feature });
        }
      }
    }
    // The attribute is written only when true, and reading treats its absence as false.
    if (requireAll)
    {
      w.WriteAttributeString(StringLookup.GetString(1159740634), StringLookup.GetString(1159758045));
    }
    entries.WriteEntries(w, StringLookup.GetString(1159740664), StringLookup.GetString(1159789413), StringLookup.GetString(1159763770));
    return true;
  }

  protected override bool ReadSpecificContent(XmlReader r)
  {
    // Clearing first keeps entries from an earlier read from surviving into this one.
    entries.Clear();
    requireAll = (r.GetAttribute(StringLookup.GetString(1159740634)) == StringLookup.GetString(1159758045));
    // An empty element has no children to read, so it is consumed and counts as success.
    if (r.IsEmptyElement)
    {
      r.Read();
      return true;
    }
    r.Read();
    // An end tag is consumed and ends the loop. Entry-list elements and one other recognised
    // element are handed to their readers, unknown elements are skipped, and a false result from
    // either reader makes the whole read return false.
    while (!r.EOF)
    {
      if (!r.IsStartElement())
      {
        r.Read();
        break;
      }
      string name = r.Name;
      if (!(name == StringLookup.GetString(1159740664)))
      {
        if (!(name == StringLookup.GetString(1159765095)))
        {
          r.Skip();
          continue;
        }
        if (ReadChild(r))
        {
          continue;
        }
      }
      else if (entries.ReadEntries(r, StringLookup.GetString(1159740664), StringLookup.GetString(1159789413), StringLookup.GetString(1159763770), false))
      {
        continue;
      }
      return false;
    }
    return true;
  }

  private void OnEntriesChanged(object a, CollectionChangeArgs b)
  {
    NotifyItemChanged(a, StringLookup.GetString(1159740664), b);
  }

  /// <summary>
  /// The subtitle replaces the name only when the title is the default one and the subtitle is
  /// non-empty. Example: limit 10 and a 15-character subtitle give its first 7 characters plus the
  /// looked-up suffix, while a limit of 3 or less cuts hard without a suffix.
  /// </summary>
  public override string GetTruncatedDisplayName(int a)
  {
    string text = GetSubtitle();
    if (GetTitleOrDefault() == GetDisplayName() && text != null && text.Length != 0)
    {
      if (text.Length <= a)
      {
        return text;
      }
      if (a <= 3)
      {
        return text.Substring(0, a);
      }
      return text.Substring(0, a - 3) + StringLookup.GetString(1159789611);
    }
    return base.GetTruncatedDisplayName(a);
  }
}
