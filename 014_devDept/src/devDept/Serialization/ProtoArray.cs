using System;

namespace devDept.Serialization
{
	/// <summary>
	/// A multi-dimensional array held as its lengths and its elements in row order, so a surrogate
	/// can store it as plain one-dimensional members.
	/// </summary>
	/// <typeparam name="T">Type of the elements.</typeparam>
	public class ProtoArray<T>
	{
		/// <summary>
		/// Used by the serializer, which fills the members itself.
		/// </summary>
		public ProtoArray()
		{
		}

		public ProtoArray(Array array)
		{
			Lengths = new int[array.Rank];
			for (int i = 0; i < array.Rank; i++)
				Lengths[i] = array.GetLength(i);

			Data = new T[array.Length];
			int k = 0;
			foreach (T item in array)
				Data[k++] = item;
		}

		/// <summary>
		/// Length of each dimension.
		/// </summary>
		public int[] Lengths { get; set; }

		/// <summary>
		/// The elements, last index running fastest.
		/// </summary>
		public T[] Data { get; set; }

		/// <summary>
		/// Builds the array back with the stored lengths.
		/// </summary>
		public Array ToArray()
		{
			Array array = Array.CreateInstance(typeof(T), Lengths);
			int[] index = new int[Lengths.Length];
			for (int k = 0; k < Data.Length; k++)
			{
				array.SetValue(Data[k], index);
				for (int d = index.Length - 1; d >= 0; d--)
				{
					if (++index[d] < Lengths[d])
						break;
					index[d] = 0;
				}
			}
			return array;
		}
	}
}
