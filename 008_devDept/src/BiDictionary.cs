using System.Collections.Generic;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// A one-to-one map that can be searched from either side.
	/// </summary>
	internal class BiDictionary<TFirst, TSecond>
	{
		readonly Dictionary<TFirst, TSecond> firstToSecond = new Dictionary<TFirst, TSecond>();
		readonly Dictionary<TSecond, TFirst> secondToFirst = new Dictionary<TSecond, TFirst>();

		public IEnumerable<TSecond> SecondValues => firstToSecond.Values;

		public void Add(TFirst first, TSecond second)
		{
			firstToSecond.Add(first, second);
			secondToFirst.Add(second, first);
		}

		public TSecond GetByFirst(TFirst first)
		{
			return firstToSecond[first];
		}

		public bool TryGetByFirst(TFirst first, out TSecond second)
		{
			return firstToSecond.TryGetValue(first, out second);
		}

		public bool TryGetBySecond(TSecond second, out TFirst first)
		{
			return secondToFirst.TryGetValue(second, out first);
		}

		public void RemoveByFirst(TFirst first)
		{
			if (firstToSecond.TryGetValue(first, out TSecond second))
			{
				firstToSecond.Remove(first);
				secondToFirst.Remove(second);
			}
		}

		public void RemoveBySecond(TSecond second)
		{
			if (secondToFirst.TryGetValue(second, out TFirst first))
			{
				secondToFirst.Remove(second);
				firstToSecond.Remove(first);
			}
		}

		public void Clear()
		{
			firstToSecond.Clear();
			secondToFirst.Clear();
		}
	}
}
