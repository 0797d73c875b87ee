/// <summary>
/// Picks where a walk over an element's sides starts: a value below the count, drawn from the
/// given generator, so walks do not always favour the first side.
/// </summary>
internal sealed class Criteria
{
    private BoundedRandom random;
    private uint count;

    public Criteria(BoundedRandom random, uint count)
    {
        this.random = random;
        this.count = count;
    }

    public uint GetStart()
    {
        return random.NextBounded(count);
    }

    /// <summary>
    /// Draws from the given generator from now on.
    /// </summary>
    public void SetRandom(BoundedRandom random)
    {
        this.random = random;
    }
}
