/// <summary>
/// Holds five strings given to the constructor, each replaceable later through its setter; the
/// constructor routes every value through the matching setter, and nothing is checked, so null or
/// empty values are stored as given.
/// </summary>
internal sealed class TextRecord
{
	private string name;
	private string kind;
	private string category;
	private string detail;
	private string note;

	public TextRecord(string name, string kind, string category, string detail, string note)
	{
		SetName(name);
		SetKind(kind);
		SetCategory(category);
		SetDetail(detail);
		SetNote(note);
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name= value;
	}

	public string GetKind()
	{
		return kind;
	}

	public void SetKind(string value)
	{
		kind= value;
	}

	public string GetCategory()
	{
		return category;
	}

	public void SetCategory(string value)
	{
		category= value;
	}

	public string GetDetail()
	{
		return detail;
	}

	public void SetDetail(string value)
	{
		detail= value;
	}

	public string GetNote()
	{
		return note;
	}

	public void SetNote(string value)
	{
		note= value;
	}
}
