/*
 * Immutable record of eight optional text fields plus a property dictionary. The constructor
 * stores the values and builds the ToString text once through AppendField, which skips null
 * fields. The two date fields are kept as text and parsed on each request. A shared instance with
 * every field null is available through GetEmpty.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class SessionInfo
{
	internal SessionInfo(ValueDictionary properties, string valueA, string valueB, string valueC, string valueD, string valueE, string valueF, string valueG, string valueH)
	{
		// A null dictionary is replaced by an empty one, so GetContext never returns null.
		this.context = (properties ?? new ValueDictionary(new Dictionary<ComponentTypes, Expression2>()));
		this.id = valueA;
		this.title = valueB;
		this.author = valueC;
		this.publisher = valueD;
		this.url = valueE;
		this.genre = valueF;
		this.createdText = valueG;
		this.modifiedText = valueH;
		// Entries are written in argument order A to H; with only valueA and valueC set, for
		// example, the text holds the A entry followed by the C entry.
		StringBuilder stringBuilder = new StringBuilder();
		SessionInfo.AppendField(ResourceStrings.GetString(984741595), valueA, stringBuilder);
		SessionInfo.AppendField(ResourceStrings.GetString(984741583), valueB, stringBuilder);
		SessionInfo.AppendField(ResourceStrings.GetString(984741570), valueC, stringBuilder);
		SessionInfo.AppendField(ResourceStrings.GetString(984741616), valueD, stringBuilder);
		SessionInfo.AppendField(ResourceStrings.GetString(984741601), valueE, stringBuilder);
		SessionInfo.AppendField(ResourceStrings.GetString(984741527), valueF, stringBuilder);
		SessionInfo.AppendField(ResourceStrings.GetString(984741508), valueG, stringBuilder);
		SessionInfo.AppendField(ResourceStrings.GetString(984741553), valueH, stringBuilder);
		this.text = stringBuilder.ToString();
	}

	internal static SessionInfo GetEmpty()
	{
		return SessionInfo.empty;
	}

	public ValueDictionary GetContext()
	{
		return this.context;
	}

	[DisplayAttribute]
	public string Id
	{
		get
		{
			return this.id;
		}
	}

	[DisplayAttribute]
	public string Title
	{
		get
		{
			return this.title;
		}
	}

	[DisplayAttribute]
	public string Author
	{
		get
		{
			return this.author;
		}
	}

	[DisplayAttribute]
	public string Publisher
	{
		get
		{
			return this.publisher;
		}
	}

	[DisplayAttribute]
	public string Url
	{
		get
		{
			return this.url;
		}
	}

	[DisplayAttribute]
	public string Genre
	{
		get
		{
			return this.genre;
		}
	}

	[DisplayAttribute]
	public string CreatedText
	{
		get
		{
			return this.createdText;
		}
	}

	[DisplayAttribute]
	public string ModifiedText
	{
		get
		{
			return this.modifiedText;
		}
	}

	public DateTimeOffset? ParseCreated()
	{
		DateTimeOffset value;
		// Returns null when TryParsePdfDate rejects the stored text; nothing is cached, so each
		// call parses again.
		if (!PdfDateParser.TryParsePdfDate(this.CreatedText, out value))
		{
			return null;
		}
		return new DateTimeOffset?(value);
	}

	public DateTimeOffset? ParseModified()
	{
		DateTimeOffset value;
		if (!PdfDateParser.TryParsePdfDate(this.ModifiedText, out value))
		{
			return null;
		}
		return new DateTimeOffset?(value);
	}

	public override string ToString()
	{
		return this.text;
	}

	private static void AppendField(string name, string value, StringBuilder sb)
	{
		// Only null values are skipped; any other value is written as label, separator, value and
		// terminator, with both separators taken from ResourceStrings.
		if (value == null)
		{
			return;
		}
		sb.Append(name).Append(ResourceStrings.GetString(984740873)).Append(value).Append(ResourceStrings.GetString(984741538));
	}

	/// <summary>
	/// Built during type initialization with all nulls, so its context is an empty dictionary and
	/// its text has no entries.
	/// </summary>
	private static readonly SessionInfo empty = new SessionInfo(null, null, null, null, null, null, null, null, null);

	private readonly string text;

	private readonly ValueDictionary context;

	private readonly string id;

	private readonly string title;

	private readonly string author;

	private readonly string publisher;

	private readonly string url;

	private readonly string genre;

	private readonly string createdText;

	private readonly string modifiedText;
}
