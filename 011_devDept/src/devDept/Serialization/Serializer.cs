namespace devDept.Serialization
{
	/// <summary>
	/// Settings shared by the file serializers.
	/// </summary>
	public static class Serializer
	{
		/// <summary>
		/// Version of the file header the serializers write.
		/// </summary>
		public const int LastVersion = 1;

		/// <summary>
		/// Called after each write or read. The serializers keep no state between calls (each
		/// <see cref="FileSerializer"/> holds its own type model), so there is nothing to clear.
		/// </summary>
		public static void ResetCache()
		{
		}
	}
}
