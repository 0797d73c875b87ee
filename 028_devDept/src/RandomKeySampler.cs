using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

sealed class RandomKeySampler
{
	Random random;
	int[] ids;
	int primeMultiple = 1;
	int triedAllEntityCount = 0;

	public RandomKeySampler()
	{
		random = new Random(110503);
	}

	public void Reset()
	{
		// primeMultiple is not recomputed here, and the while loop below only raises it, so Reset
		// is what allows the sample size to shrink again.
		primeMultiple = 1;
		triedAllEntityCount = 0;
	}

	public void Refresh(KeyedCollection entityContainer_)
	{
		Refresh(entityContainer_, false);
	}

	public void Refresh(KeyedCollection entityContainer_, bool force)
	{
		int entityCount = entityContainer_.Entities.Count;

		// Rebuilds only when the entity count differs from the last snapshot or force is set. A
		// changed set of keys with an unchanged count keeps the old ids array.
		bool newEntityCount = !(triedAllEntityCount == entityCount) | force;

		if (newEntityCount)
		{
			triedAllEntityCount = entityCount;

			// Grows primeMultiple until 11*m^3 reaches the entity count, so the sample size rises
			// with roughly the cube root of the count. Example: 100 entities gives m=3, since
			// 11*27=297 covers 100 but 11*8=88 does not.
			while (11 * primeMultiple * primeMultiple * primeMultiple < entityCount)
				primeMultiple++;

			ids = Enumerable.ToArray(entityContainer_.Entities.Keys);
		}
	}

	/// <summary>
	/// Generate an array of Ids to select
	/// </summary>
	public int[] PickSample(KeyedCollection entityContainer_)
	{
		List<int> pickedEntities = new List<int>(primeMultiple);

		// The snapshot is split into primeMultiple equal slices and one key is drawn from each
		// slice. Example: 100 entities with m=3 gives slices of 33.
		int subsetSize = triedAllEntityCount / primeMultiple;

		for (int subsetNumer = 0; subsetNumer < primeMultiple && subsetSize > 0; subsetNumer++)
		{
			// Random.Next excludes its upper bound, so any index of the slice can be chosen.
			// Example: slice 0 of size 33 yields 0..32.
			int id = random.Next(subsetNumer * subsetSize, (subsetNumer + 1) * subsetSize);

			// entity may be removed during operation
			bool missingEntity = !entityContainer_.Entities.ContainsKey(ids[id]);
			if (missingEntity)
			{
				Refresh(entityContainer_, true);
				subsetSize = triedAllEntityCount / primeMultiple;

				// After a refresh against the live collection, the same slice is drawn again, so
				// every slice still contributes exactly one present key.
				subsetNumer--;
			}
			else
			{
				pickedEntities.Add(ids[id]);
			}
		}

		return pickedEntities.ToArray();
	}
}
