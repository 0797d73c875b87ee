namespace devDept.Serialization
{
	/// <summary>
	/// Makes the <see cref="ProtoArray{T}"/> of an array.
	/// </summary>
	public static class ProtoArrayExtensions
	{
		public static ProtoArray<T> ToProtoArray<T>(this T[,] array)
		{
			return new ProtoArray<T>(array);
		}
	}
}
