namespace devDept.Serialization
{
	/// <summary>
	/// Base of the serializable copies of objects: a subclass holds the object's state in plain
	/// members, copies it from the object when made and builds a new object from it in
	/// <see cref="ConvertToObject"/>.
	/// </summary>
	/// <typeparam name="T">Type of the object copied.</typeparam>
	public abstract class Surrogate<T>
	{
		/// <summary>
		/// Used by the serializer, which fills the members itself.
		/// </summary>
		protected Surrogate()
		{
		}

		protected Surrogate(T obj)
		{
			CopyDataFromObject(obj);
		}

		/// <summary>
		/// Builds the object the surrogate stands for.
		/// </summary>
		protected abstract T ConvertToObject();

		/// <summary>
		/// Writes the surrogate's members into the object.
		/// </summary>
		protected abstract void CopyDataToObject(T obj);

		/// <summary>
		/// Reads the object's state into the surrogate's members.
		/// </summary>
		protected abstract void CopyDataFromObject(T obj);
	}
}
