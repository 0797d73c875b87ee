/*
 * Implements the 32-bit Mersenne Twister over a 624-word state. Seed fills the state from one
 * value and regenerates it. NextUInt32 hands out tempered words one at a time and regenerates the
 * whole state once all 624 have been used. Outside a call, StateIndex plus RemainingCount equals
 * 624.
 */
using System;

#region Mersenne Twister

/// <summary>
///  Mersenne Twister random number generator
/// </summary>
internal class MersenneTwister
{
	#region Private members

		protected uint StateIndex;
		protected int RemainingCount;
		public uint[] State = new uint[624];     	/* the array for the state vector  */

	#endregion
	
	#region Constructors

	public MersenneTwister( uint InitialSeed)
		{
			Seed(InitialSeed);
		}

		public MersenneTwister(MersenneTwister a)
		{
			uint[] sa = a.State;
			uint[] da = this.State;

			for (int x = 0; x < 624; x++)
				da[x] = sa[x];

			RemainingCount = a.RemainingCount;
			// Copies the state words and the read position, so the copy continues with the same
			// sequence as a from this point.
			StateIndex = Convert.ToUInt32(GeneratorConstants.StateLength - RemainingCount);
		}

	#endregion

	public static uint DefaultSeed()
		{
            return 0;
		}

	/* generates a random number on [0,0xffffffff]-interval */
	public uint NextUInt32()
		{
			if (RemainingCount == 0)
				GenerateState();

			RemainingCount--;

			uint y;

			y = State[StateIndex];
			StateIndex++;

			// Tempering: shifts and masked XORs mix the raw state word before it is returned; the
			// state itself is not changed.
			y ^= (y >> 11);
			y ^= (y << 7) & (uint)0x9d2c5680;
			y ^= (y << 15) & (uint)0xefc60000;

			y ^= (y >> 18);

			return y;
		}

	/// <summary>
	/// Initializes states with a seed and generates a new vector
	/// </summary>
	/// <param name="seed"></param>
	public void Seed( uint seed)
		{
			InitializeState(seed);
			GenerateState();
		}

	#region Protected

	// Initializing generator array

	protected void InitializeState( uint seed)
		{
			uint[] mt = State;
			uint[] mtm = State;

			int i = 1;

			mt[0]= seed & 0xffffffff;

			for (; i < 624; i++)
				{
					// Each word is derived from the previous word and its own index.
					mt[i] = Convert.ToUInt32((1812433253 * (mtm[i-1] ^ (mtm[i-1] >> 30)))+(uint)i) & 0xffffffff;
				}

			State = mt;
		}

		/// <summary>
		/// Generates a new vector
		/// </summary>
		protected void GenerateState()
		{
			const int M = 397;

			// i is 397 - 624, so in the second loop mt[m + i] reaches back to words already
			// replaced in the first loop, in effect taking the index modulo 624.
			int i = -227;
			uint[] mt = State;

			int m = 0;
			int r = 624 - M;

			while (r > 0)
			{
				// Words 0 to 226 mix with word m + 397; words 227 to 622 mix with word m - 227 in
				// the next loop; the last word pairs its upper bit with word 0.
				mt[m] = Twist(mt[M + m], mt[m], mt[m + 1]);
				r--;
				m++;
			}

			r = M - 1;

			while (r > 0)
			{
				mt[m] = Twist(mt[m + i], mt[m], mt[m + 1]);
				r--;
				m++;
			}

			mt[m] = Twist(mt[m + i],mt[m],mt[0]);

			RemainingCount = 624;
			StateIndex = 0;
		}

		protected enum GeneratorConstants { StateLength = 624 }

		protected uint UpperBit(uint v) 
		{
			return v & 0x80000000;
		}

		protected uint LowestBit(uint v)
		{
			return v & 1;
		}

		protected uint LowerBits(uint v)
		{
			return v & 0x7fffffff;
		}

		protected uint CombineBits(uint u, uint v)
		{
			return (UpperBit(u) | LowerBits(v));
		}

		protected uint GetMatrixMask(uint v)
		{
			return LowestBit(v) != 0 ? (uint)(2567483615UL) : 0;
		}

		protected uint Twist(uint m, uint s0, uint s1)
		{
			return (uint)(m ^ (CombineBits(s0, s1) >> 1) ^ GetMatrixMask(s1));
		}

	#endregion
}
#endregion
