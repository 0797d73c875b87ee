using System;
using System.Diagnostics;
using System.Text;
using System.Xml;
using ZaltaVex.Licensing.v5;

/// <summary>
/// Represents a restriction on the code components permitted by a license.
/// </summary>
internal sealed class FeatureExpression : LicenseItem
{
	/// <summary>
	/// CodeComponents permitted by the restriction.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly StringItemCollection features;

	/// <summary>
	/// Indicates if all component codes must be allowed.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool matchAll;

	/// <summary>
	/// Initializes a new instance of the <see cref="FeatureExpression"/> class.
	/// </summary>
	public FeatureExpression()
	{
		features = new StringItemCollection();
		features.wsp(OnFeaturesChanged);
	}
	#region  Public methods

	/// <summary>
	/// Gets the name of the restriction.
	/// </summary>
	/// <value>The name of the restriction.</value>
	public override string __nd30b3b69481a7b069c466718()
	{
		return Translator.Translate(StringResolver.Lookup(966176357), new object[0]);
	}

	/// <summary>
	/// Gets the restriction description.
	/// </summary>
	/// <value>The restriction description.</value>
	public override string __nfdb3840e06c9a3714cc2cd27()
	{
		return StringResolver.Lookup(966152421);
	}

	/// <summary>
	/// Gets the collection of permitted CodeComponents.
	/// </summary>
	/// <returns>CodeComponents collection.</returns>
	public StringItemCollection GetFeatures()
	{
		return features;
	}

	/// <summary>
	/// Gets a value indicating whether all component codes must be allowed.
	/// </summary>
	/// <returns>Whether all component codes must be allowed.</returns>
	public bool GetMatchAll()
	{
		return matchAll;
	}

	/// <summary>
	/// Sets a value indicating whether all component codes must be allowed.
	/// </summary>
	/// <param name="value">Whether all component codes must be allowed.</param>
	public void SetMatchAll(bool value)
	{
		// vsb runs before the comparison, even when the value is unchanged. The change
		// notification is raised only on an actual change.
		vsb();
		if (matchAll == value)
			return;

		matchAll = value;
		vrc(StringResolver.Lookup(966176323));
	}
	#endregion

	/// <summary>
	/// Gets the textual description of the restriction.
	/// </summary>
	/// <value>Textual description of the restriction.</value>
	public override string __nfa177eba06a69450a3294029()
	{
		if (features.Count == 0)
			return String.Empty;

		StringBuilder description = new StringBuilder();
		// With more than two features, every separator except the last is the list separator. The
		// last one, and the only one with two features, depends on matchAll. For a, b, c this
		// gives a, sep, b, joiner, c.
		for (int i = 0; i < features.Count; ++i)
		{
			if (description.Length > 0)
			{
				if (features.Count > 2 && i != (features.Count - 1))
					description.Append(StringResolver.Lookup(966134271));
				else if (matchAll)
					description.Append(StringResolver.Lookup(966176289));
				else
					description.Append(StringResolver.Lookup(966176317));
			}

			description.Append(features[i]);
		}

		return description.ToString();
	}

	protected internal override void __n752bd88a6e3f54f08d73de42()
	{
		base.__n752bd88a6e3f54f08d73de42();
		features.__n752bd88a6e3f54f08d73de42();
	}

	public override ValidationResult __nee6c881605c7835f501773a1(LicenseValidator2 validator)
	{
		var currentCodeComponents = vro().wlj() as LicenseItem;
		if (currentCodeComponents == null)
			return validator.ReportError(StringResolver.Lookup(966176264), this, new object[0]);

		// A license whose components do not match this restriction is reported valid, meaning the
		// restriction does not apply. Only matching components go on to the base checks.
		if (MatchesFeatures(validator, currentCodeComponents) == false)
			return ValidationResult.Valid;

		return base.__nee6c881605c7835f501773a1(validator);
	}

	protected bool MatchesFeatures(LicenseValidator2 validator, LicenseItem currentCodeComponents)
	{
		if (currentCodeComponents.__n77aba8aa5fdcc10f79694a87() == null)
			return false;

		// Checks if present code component is directly included
		if (features.ContainsString(currentCodeComponents.__n77aba8aa5fdcc10f79694a87()))
			return true;

		string[] words = currentCodeComponents.__n77aba8aa5fdcc10f79694a87().Split(new[] { ';' });

		// A string without ';' that did not match whole cannot match word by word.
		if (words.Length == 1)
			return false;

		// Words are trimmed before lookup, so "a; b" checks "a" and "b".
		if (matchAll)
		{
			// All the code components must be allowed for the validation to pass
			foreach (string word in words)
			{
				if (!features.ContainsString(word.Trim()))
					return false;
			}

			return true;
		}

		// At least one code component must be allowed for the validation to pass
		foreach (string word in words)
		{
			if (features.ContainsString(word.Trim()))
				return true;
		}

		return false;
	}

	public override ValidationResult __n78f62717479538477b21a482(LicenseValidator2 validator)
	{
		var currentCodeComponents = vro().wlj() as LicenseItem;
		if (currentCodeComponents == null)
			return validator.ReportError(StringResolver.Lookup(966176264), this, new object[0]);

		if (MatchesFeatures(validator, currentCodeComponents) == false)
			return ValidationResult.Valid;

		return base.__n78f62717479538477b21a482(validator);
	}

	protected override bool __nef9f98225edf1cd0e136bc97(XmlWriter n, SerializationContext t)
	{
		// Only when signing, every listed feature must appear in the component's collection, and
		// the list must not be empty. Otherwise nothing is checked and the list is written as is.
		if (t == SerializationContext.Signing)
		{
			vsi(DocumentItem.wfw);

			var currentCodeComponents = vro().wlj() as LicenseItem;
			if (currentCodeComponents == null)
				throw new LocalizedException(StringResolver.Lookup(966176264));

			if (currentCodeComponents.__n4966416d9ef787db85b7d5af() == null)
				throw new LocalizedException(StringResolver.Lookup(966176276), new object[] { currentCodeComponents.__nfdb3840e06c9a3714cc2cd27() });

			if (features.Count == 0)
				throw new LocalizedException(StringResolver.Lookup(966175182));

			foreach (string codeComponent in features)
			{
				if (!currentCodeComponents.__n4966416d9ef787db85b7d5af().Contains(codeComponent))
					throw new LocalizedException(StringResolver.Lookup(966175188), new object[] { currentCodeComponents.__nfdb3840e06c9a3714cc2cd27(), codeComponent });
			}
		}

		if (matchAll)
			n.WriteAttributeString(StringResolver.Lookup(966175160), StringResolver.Lookup(966142221));

		features.WriteItems(n, StringResolver.Lookup(966175110), StringResolver.Lookup(966152421), StringResolver.Lookup(966147899));
		return true;
	}

	protected override bool __n925d5c94e0c0798ce5b59fc6(XmlReader r)
	{
		// Cleared before reading, so a failed read leaves only the items read so far.
		features.Clear();
		matchAll = r.GetAttribute(StringResolver.Lookup(966175160)) == StringResolver.Lookup(966142221);
		if (r.IsEmptyElement)
		{
			r.Read();
			return true;
		}
		r.Read();

		// Read factors
		while (!r.EOF)
		{
			// An end element finishes the restriction. It is consumed and reading stops.
			if (!r.IsStartElement())
			{
				r.Read();
				break;
			}

			string elementName = r.Name;
			if (elementName == StringResolver.Lookup(966175110))
			{
				if (!features.ReadItems(r, StringResolver.Lookup(966175110), StringResolver.Lookup(966152421), StringResolver.Lookup(966147899), false))
					return false;
			}
			else if (elementName == StringResolver.Lookup(966141272))
			{
				if (!vry(r))
					return false;
			}
			else
			{
				// Unknown elements are skipped whole, children included.
				r.Skip();
			}
		}

		return true;
	}

	private void OnFeaturesChanged(object sender, CollectionChangeEventArgs e)
	{
		vrb(sender, StringResolver.Lookup(966175110), e);
	}

	/// <summary>
	/// Gets the description of the license using the specified maximum length.
	/// Extreme detail levels might be represented by a more concise description.
	/// </summary>
	/// <param name="maxLength">Maximum length of this restriction.</param>
	/// <returns>Textual description of this restriction, using the specified maximum length.</returns>
	public override string __n21d7114cdd96abdb36df57ed(int maxLength)
	{
		string description = __nfa177eba06a69450a3294029();
		// Truncation applies only when the description is non-empty and the vrr check holds;
		// otherwise the base class decides.
		if (vrr() == __nfdb3840e06c9a3714cc2cd27() && description != null && description.Length != 0)
		{
			if (description.Length <= maxLength)
				return description;

			// With maxLength 3 or less the text is cut with no suffix. Otherwise maxLength 10
			// keeps 7 characters plus the suffix.
			if (maxLength <= 3)
				return description.Substring(0, maxLength);

			return description.Substring(0, maxLength - 3) + StringResolver.Lookup(966152678);
		}

		return base.__n21d7114cdd96abdb36df57ed(maxLength);
	}
}
