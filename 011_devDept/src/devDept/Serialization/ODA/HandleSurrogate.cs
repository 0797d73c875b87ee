namespace devDept.Serialization.ODA
{
	/// <summary>
	/// Serializable copy of a <see cref="HandleHolder"/>: its long handle.
	/// </summary>
	internal class HandleSurrogate : Surrogate<HandleHolder>
	{
		public HandleSurrogate(HandleHolder holder) : base(holder)
		{
		}

		public long Handle { get; set; }

		protected override HandleHolder ConvertToObject()
		{
			return new HandleHolder(Handle);
		}

		protected override void CopyDataToObject(HandleHolder holder)
		{
			holder.SetValue(Handle);
		}

		protected override void CopyDataFromObject(HandleHolder holder)
		{
			Handle = holder.GetValue();
		}
	}
}
