using System.Collections.Generic;

internal class Element2
{
	public string Caption;
	internal ParseState2 Kind;
	public int Id;
	protected string Title;
	public string Tag;
	protected string Text;
	protected bool Visited = false;
	private Layer2 layer;

	internal EntityGroup Context;

	public double[] Coordinates;

	internal bool IsLoaded = false;

	internal string Label = string.Empty;

	/// <summary>
	/// Id -1 marks an element without an id; only then does this return false and leave id
	/// unchanged.
	/// </summary>
	public bool TryGetId(ref int id)
	{
		if (Id != -1)
		{
			id = Id;
			return true;
		}
		return false;
	}

	internal virtual void Reset(Dictionary<int, Element2> elements, bool flag)
	{
		Visited = false;
	}

	protected internal static Element2 Find(int id, Dictionary<int, Element2> elements)
	{
		// Negative ids and ids missing from the map both give null, so elements with generated
		// negative ids are never returned here.
		if (id < 0 || !elements.TryGetValue(id, out var value))
		{
			return null;
		}
		return value;
	}

	internal void Refresh(CommandNode node)
	{
	}

	internal virtual void Link(Element2 other)
	{
	}

	internal virtual void SetLayer(Layer2 value)
	{
		layer = value;
	}

	internal virtual void SetContext(EntityGroup value)
	{
		Context = value;
	}

	internal virtual void Initialize(double[] coordinates, string label, Dictionary<int, Element2> elements)
	{
		IsLoaded = true;
		// Copies the first three entries into a new array, so the caller's array needs at least
		// three entries and later changes to it don't reach this element.
		Coordinates = new double[3];
		Coordinates[0] = coordinates[0];
		Coordinates[1] = coordinates[1];
		Coordinates[2] = coordinates[2];
		Label = label;
	}

	/// <summary>
	/// Coordinates stays null until Initialize runs, and the caller's array needs at least three
	/// slots.
	/// </summary>
	public void GetCoordinates(ref double[] coordinates, ref string label)
	{
		coordinates[0] = Coordinates[0];
		coordinates[1] = Coordinates[1];
		coordinates[2] = Coordinates[2];
		label = Label;
	}

	/// <summary>
	/// Groups consecutive equal values into (value, run length), with the last value compared
	/// against the first: [2,2,5] gives (2,2),(5,1). When the last value equals the first, its run
	/// is not added, so an all-equal list adds nothing.
	/// </summary>
	internal void BuildRuns(List<double> values, ref List<WeightedValue> runs)
	{
		int count = values.Count;
		int length = 0;
		for (int i = 0; i < count; i++)
		{
			double current = values[i];
			double next = ((i == count - 1) ? values[0] : values[i + 1]);
			if (current == next)
			{
				length++;
				continue;
			}
			length++;
			WeightedValue run = new WeightedValue
			{
				Weight = current,
				Order = length
			};
			runs.Add(run);
			length = 0;
		}
	}

	public override string ToString()
	{
		return $"{StringResources.GetString(923145261)}{StringResources.GetString(923145248)}{Id}{StringResources.GetString(923163397)}{StringResources.GetString(923145239)}{StringResources.GetString(923145248)}{Tag}";
	}

	internal Element2()
	{
	}

	internal Element2(int id, string title, string text, Dictionary<int, Element2> elements, ref int nextId, bool flag)
	{
		Kind = default(ParseState2);
		Id = id;
		Title = title;
		string trimmed = text.Trim();
		// On a leading marker, the helper gets the trimmed text and name by ref; what it leaves in
		// trimmed becomes Text. Otherwise Text keeps the untrimmed input.
		if (trimmed.IndexOf(StringResources.GetString(923163797)) == 0 || trimmed.IndexOf(StringResources.GetString(923145269)) == 0)
		{
			string name = string.Empty;
			StepValueHelper.ReadOptionalValue(ref trimmed, ref name);
			Tag = name;
			Text = trimmed;
		}
		else
		{
			Text = text;
			Tag = string.Empty;
		}
		Visited = false;
		if (Id == -1)
		{
			// Decrements the shared counter and takes the new value, e.g. nextId -5 gives this
			// element -6.
			int newId = (nextId = nextId - 1);
			Id = newId;
		}
		// Dictionary.Add throws if this id is already registered.
		elements.Add(Id, this);
	}
}
