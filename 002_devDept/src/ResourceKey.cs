using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Lazily built store of definitions that supports both by-name and by-id lookup.
/// </summary>
internal sealed class ShapeRecipeTable
{
	/// <summary>
	/// Sequence of steps describing a definition.
	/// </summary>
	public sealed class FunctionRecipe
	{
		private readonly IReadOnlyList<Either<double, NamedAction>> _steps;

		/// <summary>
		/// Creates a recipe from its steps.
		/// </summary>
		/// <param name="definition">Values and actions making up the definition.</param>
		public FunctionRecipe(IReadOnlyList<Either<double, NamedAction>> definition)
		{
			_steps = definition ?? throw new System.ArgumentNullException(StringTable.plg(-908894360));
		}

		/// <summary>
		/// Values and actions making up the definition.
		/// </summary>
		public IReadOnlyList<Either<double, NamedAction>> GetSteps()
		{
			return _steps;
		}

		public override string ToString() =>
			string.Join(StringTable.plg(-908939506),
				GetSteps().Select((item) => item.ToString()));
	}

	private readonly IReadOnlyDictionary<int, string> _shapes;

	private readonly IReadOnlyDictionary<string, ShapeRecipeTable.FunctionRecipe> _shapeNamed;
	private readonly IReadOnlyDictionary<int, ShapeRecipeTable.FunctionRecipe> _shapeCodes;

	private readonly object _lock = new object();

	// Definitions already built, by name.
	private readonly Dictionary<string, jb> _shapeMap =
		new Dictionary<string, jb>();

	public ShapeRecipeTable(IReadOnlyDictionary<string, ShapeRecipeTable.FunctionRecipe> shapeNamed,
		IReadOnlyDictionary<int, string> shapes,
		IReadOnlyDictionary<int, ShapeRecipeTable.FunctionRecipe> shapeCodes)
	{
		_shapes = shapes ?? throw new System.ArgumentNullException(StringTable.plg(-908894365));
		_shapeNamed = shapeNamed ?? throw new System.ArgumentNullException(StringTable.plg(-908894378));
		_shapeCodes = shapeCodes ?? throw new System.ArgumentNullException(StringTable.plg(-908894391));
	}

	/// <summary>
	/// Definitions mapped to their names.
	/// </summary>
	public IReadOnlyDictionary<string, ShapeRecipeTable.FunctionRecipe> GetEntriesByName()
	{
		return _shapeNamed;
	}

	/// <summary>
	/// Definitions mapped to their ids.
	/// </summary>
	public IReadOnlyDictionary<int, ShapeRecipeTable.FunctionRecipe> GetEntriesById()
	{
		return _shapeCodes;
	}

	/// <summary>
	/// Attempts to find the definition with the given name and build it.
	/// </summary>
	/// <param name="id">Name of the definition.</param>
	/// <param name="result">The built definition.</param>
	/// <returns>'true' if the definition has been found and built, 'false' otherwise.</returns>
	public bool TryLoad(string id, out jb result)
	{
		result = null;

		// One lock covers the cache lookup, the build and the nested ResolveById and ResolveByName
		// calls made during Build, so a name is built once under concurrent TryLoad calls.
		lock (_lock)
		{
			if (_shapeMap.TryGetValue(id, out result))
				return true;

			if (!GetEntriesByName()
				    .TryGetValue(id, out var definition))
				return false;

			try
			{
				result = Build(definition);
				_shapeMap[id] = result;
			}
			catch
			{
				// A failed build leaves nothing cached under id. Dependencies resolved before the
				// failure stay cached.
				return false;
			}
		}

		return true;
	}

	private jb Build(ShapeRecipeTable.FunctionRecipe definition)
	{
		var sh = new OperationContext(GetEntriesById(),
			ResolveById, ResolveByName);

		// Value steps are passed to yqj, action steps run against the context, and a step matching
		// neither is skipped.
		foreach (var step in definition.GetSteps())
			if (step.__nc674e6171e318afe1637d2e8(out var value))
				sh.iys().yqj(value);
			else
			{
				if (step.__n078bcf3e70929273e6496fcd(out var action))
					action.tvv(sh);
			}

		return sh.iyo();
	}

	/// <summary>
	/// The id is mapped to a name first, and the result is cached under that name, so lookups by id
	/// and by name share one entry. An unknown id, or a name without a definition, throws
	/// InvalidOperationException.
	/// </summary>
	private jb ResolveById(int ind)
	{
		if (!_shapes.TryGetValue(ind, out var name))
			throw new System.InvalidOperationException(string.Format(
					StringTable.plg(-908894276),
					ind)
			);

		// reuse it if it is built already.
		if (_shapeMap.TryGetValue(name, out var shape))
			return shape;

		if (!GetEntriesByName()
			    .TryGetValue(name, out var definition))
			throw new System.InvalidOperationException(string.Format(
				  StringTable.plg(-908894224),
				  ind,
				  name));

		var ret = Build(definition);
		_shapeMap[name] = ret;
		return ret;
	}

	private jb ResolveByName(string name)
	{
		if (_shapeMap.TryGetValue(name, out var def))
			return def;

		if (!GetEntriesByName()
			    .TryGetValue(name, out var definition))
			throw new System.InvalidOperationException(StringTable.plg(-908894594) + name
			                                                                   + StringTable.plg(-908894647));

		var ret = Build(definition);
		_shapeMap[name] = ret;
		return ret;
	}
}
