/*
 * Keeps two-way links between objects and their reference-id surrogates, plus a separate
 * key-to-value map. The object-keyed lookups use ConditionalWeakTable, so they do not keep their
 * keys alive. The surrogate-to-object dictionary holds both sides until Reset. Ids come from a
 * counter starting at 1 and are given to a surrogate registered with id -1.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using devDept.Serialization;

sealed class ReferenceTracker
{
    ConditionalWeakTable<object, ISurrogateWithReferenceId> surrogatesByObject =
        new ConditionalWeakTable<object, ISurrogateWithReferenceId>();

    readonly Dictionary<ISurrogateWithReferenceId, object> objectsBySurrogate =
        new Dictionary<ISurrogateWithReferenceId, object>();

    System.Runtime.CompilerServices.ConditionalWeakTable<object, object> references =
        new System.Runtime.CompilerServices.ConditionalWeakTable<object, object>();

    int nextReferenceId = 1;

    public ReferenceTracker() { }

    bool TryFind(object key, out ISurrogateWithReferenceId surrogate)
    {
        return this.surrogatesByObject.TryGetValue(key, out surrogate);
    }

    bool TryFind(ISurrogateWithReferenceId key, out object value)
    {
        return this.objectsBySurrogate.TryGetValue(key, out value);
    }

    bool TryFind(object key, out object value)
    {
        return this.references.TryGetValue(key, out value);
    }

    public void Reset()
    {
        this.nextReferenceId = 1;
        this.objectsBySurrogate.Clear();
        // Weak tables are replaced rather than cleared, and the id counter restarts at 1.
        this.references = new System.Runtime.CompilerServices.ConditionalWeakTable<object, object>();
        this.surrogatesByObject = new ConditionalWeakTable<object, ISurrogateWithReferenceId>();
    }

    /// <summary>
    /// Argument order picks the map: object first fills the weak table, while surrogate first fills
    /// the dictionary; a key already present makes Add throw in either case.
    /// </summary>
    public void RegisterPair(object value, ISurrogateWithReferenceId surrogate)
    {
        if (surrogate.ReferenceId == -1)
        {
            surrogate.ReferenceId = nextReferenceId++;
        }
        surrogatesByObject.Add(value, surrogate);
    }

    public void RegisterPair(ISurrogateWithReferenceId surrogate, object value)
    {
        if (surrogate.ReferenceId == -1)
        {
            surrogate.ReferenceId = nextReferenceId++;
        }
        objectsBySurrogate.Add(surrogate, value);
    }

    public void RegisterReference(object key, object value)
    {
        references.Add(key, value);
    }

    public ISurrogateWithReferenceId FindSurrogate(object value)
    {
        ISurrogateWithReferenceId surrogate;
        if (TryFind(value, out surrogate))
        {
            return surrogate;
        }
        return null;
    }

    public object FindObject(ISurrogateWithReferenceId surrogate)
    {
        object value;
        if (TryFind(surrogate, out value))
        {
            return value;
        }
        return null;
    }

    /// <summary>
    /// Overloads are chosen by static type, so a surrogate passed as object is looked up in the
    /// references table, not in the surrogate dictionary.
    /// </summary>
    public object FindObject(object key)
    {
        object value;
        if (TryFind(key, out value))
        {
            return value;
        }
        return null;
    }
}
