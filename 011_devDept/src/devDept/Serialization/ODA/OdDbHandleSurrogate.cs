namespace devDept.Serialization.ODA
{
	/// <summary>
	/// Serializable copy of a <see cref="DbHandle"/>: its handle string.
	/// </summary>
	internal class OdDbHandleSurrogate : Surrogate<DbHandle>
	{
		public OdDbHandleSurrogate(DbHandle handle) : base(handle)
		{
		}

		public string Handle { get; set; }

		protected override DbHandle ConvertToObject()
		{
			return new DbHandle(Handle);
		}

		protected override void CopyDataToObject(DbHandle handle)
		{
			handle.SetHandle(Handle);
		}

		protected override void CopyDataFromObject(DbHandle handle)
		{
			Handle = handle.GetHandle();
		}
	}
}
