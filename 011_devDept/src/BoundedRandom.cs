/// <summary>
/// Wraps its base generator, seeded with 1 by default, to give raw 32-bit draws or draws reduced
/// modulo a bound; a zero bound throws.
/// </summary>
internal sealed class BoundedRandom : MersenneTwister
{
	public static uint GetMaxValue()
	{
		return uint.MaxValue;
	}

	public BoundedRandom(uint seed = 1u)
		: base(seed)
	{
	}

	public BoundedRandom(BoundedRandom other)
		: base(other)
	{
	}

	public void Seed2(uint seed)
	{
		Seed(seed);
	}

	public uint Next()
	{
		return NextUInt32();
	}

	public uint NextBounded(uint bound)
	{
		return NextUInt32() % bound;
	}
}
