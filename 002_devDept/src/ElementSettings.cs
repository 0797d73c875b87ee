/*
 * Keeps one element's settings. A pair of key strings can only be set through the constructor. An
 * enabled flag has three states and asks the parent when unset. Several properties throw
 * LicensingException after Seal, and Template and Title can only be written once. The header and
 * footer flags are tied to visibility, so SetVisible(true) or MakeVisible must run before either
 * can be set. The items list keeps a cached array snapshot that AddItem throws away. The scheduled
 * time keeps moving forward with the wall clock after it is set.
 */
using System;
using System.ComponentModel;

internal sealed class ElementSettings
{
	public bool Highlighted;

	public bool Hidden;

	/// <summary>
	/// Seal sets this and nothing here clears it. Once it is true, SetTemplate, SetRequired,
	/// SetVisible, SetHeaderEnabled, SetFooterEnabled and SetTitle all throw.
	/// </summary>
	private bool isSealed;

	private string primaryKey;

	private string secondaryKey;

	private LicenseProperties parent;

	/// <summary>
	/// 0 means unset and defers to the parent, -1 means disabled, and any other value means
	/// enabled. SetEnabled only writes 1 or -1, so an instance never goes back to deferring.
	/// </summary>
	private int enabledState;

	private SecureDocument template;

	private string label;

	private bool required;

	private string[] values;

	private string[] names;

	private bool expanded;

	private bool visible;

	private bool headerEnabled;

	private bool footerEnabled;

	private bool compact;

	private bool locked;

	private bool selectable;

	/// <summary>
	/// GetItems builds this array from items on first use and AddItem drops it.
	/// </summary>
	private string[] itemsCache;

	private bool modified;

	private bool marked;

	private bool pinned;

	private string title;

	private bool archived;

	/// <summary>
	/// Stored in UTC, and DateTime.MinValue means no schedule. scheduledAt records the UTC moment
	/// it was set, so GetScheduledTime can add the time elapsed since then.
	/// </summary>
	private DateTime scheduledTime = DateTime.MinValue;

	private DateTime scheduledAt = DateTime.MinValue;

	private ValidationDelegate layout;

	private NameChangedHandler style;

	private FilterDelegate renderer;

	private StringList items = new StringList();

	private PropertyBag inputs = new PropertyBag();

	private PropertyBag outputs = new PropertyBag();

	public ElementSettings()
	{
	}

	/// <summary>
	/// This constructor is the only path to the two private setters, so the parameterless
	/// constructor leaves both keys null.
	/// </summary>
	public ElementSettings(string clientId, string clientSecret)
	{
		SetPrimaryKey(clientId);
		SetSecondaryKey(clientSecret);
	}

	public string GetPrimaryKey()
	{
		return primaryKey;
	}

	private void SetPrimaryKey(string value)
	{
		primaryKey = value;
	}

	public string GetSecondaryKey()
	{
		return secondaryKey;
	}

	private void SetSecondaryKey(string value)
	{
		secondaryKey = value;
	}

	public LicenseProperties GetParent()
	{
		return parent;
	}

	public void SetParent(LicenseProperties value)
	{
		parent = value;
	}

	/// <summary>
	/// Example: with enabledState 0 and a parent, the parent's xmv() decides. With no parent the
	/// result is true. After SetEnabled(false) the result is false whatever the parent says.
	/// </summary>
	public bool IsEnabled()
	{
		switch (enabledState)
		{
		case 0:
			if (GetParent() != null)
			{
				return GetParent().xmv();
			}
			return true;
		case -1:
			return false;
		default:
			return true;
		}
	}

	public void SetEnabled(bool value)
	{
		enabledState = (value ? 1 : (-1));
	}

	public SecureDocument GetTemplate()
	{
		return template;
	}

	/// <summary>
	/// Write-once. The first value is always accepted. Passing the same reference again is allowed.
	/// A different value, null included, throws once a template is stored.
	/// </summary>
	public void SetTemplate(SecureDocument value)
	{
		if (isSealed || (template != null && template != value))
		{
			throw new LicensingException(StringTable.plg(-908922016), StringTable.plg(-908920795));
		}
		template = value;
	}

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
	}

	public bool IsRequired()
	{
		return required;
	}

	public void SetRequired(bool value)
	{
		if (isSealed)
		{
			throw new LicensingException(StringTable.plg(-908922016), StringTable.plg(-908922039));
		}
		required = value;
	}

	public string[] GetValues()
	{
		return values;
	}

	public void SetValues(string[] value)
	{
		values = value;
	}

	public string[] GetNames()
	{
		return names;
	}

	public void SetNames(string[] value)
	{
		names = value;
	}

	public bool IsExpanded()
	{
		return expanded;
	}

	public void SetExpanded(bool value)
	{
		expanded = value;
	}

	public bool IsVisible()
	{
		return visible;
	}

	public void SetVisible(bool value)
	{
		if (isSealed)
		{
			throw new LicensingException(StringTable.plg(-908922016), StringTable.plg(-908921942));
		}
		visible = value;
	}

	/// <summary>
	/// The stored flag counts only while visible is true. SetVisible(false) leaves headerEnabled
	/// set, so the header reappears when visibility returns.
	/// </summary>
	public bool IsHeaderEnabled()
	{
		if (headerEnabled)
		{
			return visible;
		}
		return false;
	}

	/// <summary>
	/// Checks in this order: sealed first, then visibility. Visible must already be true or a
	/// LicensingException is thrown. The same rule applies to the footer setter.
	/// </summary>
	public void SetHeaderEnabled(bool value)
	{
		if (isSealed)
		{
			throw new LicensingException(StringTable.plg(-908922016), StringTable.plg(-908921962));
		}
		if (!visible)
		{
			throw new LicensingException(StringTable.plg(-908921863));
		}
		headerEnabled = value;
	}

	public bool IsFooterEnabled()
	{
		if (footerEnabled)
		{
			return visible;
		}
		return false;
	}

	public void SetFooterEnabled(bool value)
	{
		if (isSealed)
		{
			throw new LicensingException(StringTable.plg(-908922016), StringTable.plg(-908921889));
		}
		if (!visible)
		{
			throw new LicensingException(StringTable.plg(-908921863));
		}
		footerEnabled = value;
	}

	public bool IsCompact()
	{
		return compact;
	}

	public void SetCompact(bool value)
	{
		compact = value;
	}

	public bool IsLocked()
	{
		return locked;
	}

	public void SetLocked(bool value)
	{
		locked = value;
	}

	public bool IsSelectable()
	{
		return selectable;
	}

	public void SetSelectable(bool value)
	{
		selectable = value;
	}

	/// <summary>
	/// Returns the same cached array instance until the next AddItem, so every caller shares it and
	/// changes made to it are seen by later callers.
	/// </summary>
	public string[] GetItems()
	{
		if (itemsCache != null)
		{
			return itemsCache;
		}
		itemsCache = new string[items.Count];
		items.CopyStringsTo(itemsCache, 0);
		return itemsCache;
	}

	public PropertyBag GetInputs()
	{
		return inputs;
	}

	public PropertyBag GetOutputs()
	{
		return outputs;
	}

	public bool IsModified()
	{
		return modified;
	}

	public void SetModified(bool value)
	{
		modified = value;
	}

	public bool IsMarked()
	{
		return marked;
	}

	public void SetMarked(bool value)
	{
		marked = value;
	}

	public bool IsPinned()
	{
		return pinned;
	}

	public void SetPinned(bool value)
	{
		pinned = value;
	}

	public string GetTitle()
	{
		return title;
	}

	/// <summary>
	/// Write-once in the same way as SetTemplate: the same string is accepted again, and a
	/// different one throws.
	/// </summary>
	public void SetTitle(string value)
	{
		if (isSealed || (title != null && title != value))
		{
			throw new LicensingException(StringTable.plg(-908922016), StringTable.plg(-908921915));
		}
		title = value;
	}

	public bool IsArchived()
	{
		return archived;
	}

	public void SetArchived(bool value)
	{
		archived = value;
	}

	/// <summary>
	/// Example: set to 12:00 UTC at 09:00 and read at 09:30, this returns 12:30. The unset MinValue
	/// is returned unchanged.
	/// </summary>
	public DateTime GetScheduledTime()
	{
		if (scheduledTime == DateTime.MinValue)
		{
			return scheduledTime;
		}
		return scheduledTime + (DateTime.UtcNow - scheduledAt);
	}

	/// <summary>
	/// The value goes through ToUniversalTime first, so a DateTime of unspecified kind is treated
	/// as local. A time earlier than now throws before any field changes. Both fields are stored
	/// before the value is handed to LicenseValidator.ohv.
	/// </summary>
	public void SetScheduledTime(DateTime value)
	{
		value = value.ToUniversalTime();
		if (value < DateTime.UtcNow)
		{
			throw new LicensingException(StringTable.plg(-908922324));
		}
		scheduledTime = value;
		scheduledAt = DateTime.UtcNow;
		LicenseValidator.ohv(StringTable.plg(-908922354), value);
	}

	public ValidationDelegate GetLayout()
	{
		return layout;
	}

	public void SetLayout(ValidationDelegate value)
	{
		layout = value;
	}

	public NameChangedHandler GetStyle()
	{
		return style;
	}

	public void SetStyle(NameChangedHandler value)
	{
		style = value;
	}

	public FilterDelegate GetRenderer()
	{
		return renderer;
	}

	public void SetRenderer(FilterDelegate value)
	{
		renderer = value;
	}

	/// <summary>
	/// The value goes to ArgumentGuard.vlq before any state changes. The cache is then cleared, so
	/// the next GetItems rebuilds the array including the new item.
	/// </summary>
	public void AddItem(string value)
	{
		ArgumentGuard.vlq(value, StringTable.plg(-908922254));
		itemsCache = null;
		items.AddString(value);
	}

	/// <summary>
	/// One-way, with no unseal. It is hidden from editor completion by EditorBrowsable.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void Seal()
	{
		isSealed = true;
	}

	/// <summary>
	/// Sets visible without the sealed check, so it still works after Seal.
	/// </summary>
	internal void MakeVisible()
	{
		visible = true;
	}
}
