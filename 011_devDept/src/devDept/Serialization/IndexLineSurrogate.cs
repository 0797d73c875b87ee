using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of an <see cref="IndexLine"/>; subclasses add the data of derived lines.
	/// </summary>
	public class IndexLineSurrogate : Surrogate<IndexLine>
	{
		public IndexLineSurrogate(IndexLine line) : base(line)
		{
		}

		public int V1 { get; set; }

		public int V2 { get; set; }

		protected override IndexLine ConvertToObject()
		{
			IndexLine line = new IndexLine();
			CopyDataToObject(line);
			return line;
		}

		protected override void CopyDataToObject(IndexLine line)
		{
			line.V1 = V1;
			line.V2 = V2;
		}

		protected override void CopyDataFromObject(IndexLine line)
		{
			V1 = line.V1;
			V2 = line.V2;
		}

		/// <summary>
		/// A null surrogate gives a null line.
		/// </summary>
		public static implicit operator IndexLine(IndexLineSurrogate surrogate)
		{
			return (object)surrogate == null ? null : surrogate.ConvertToObject();
		}

		public static implicit operator IndexLineSurrogate(IndexLine source)
		{
			return (object)source == null ? null : source.ConvertToSurrogate();
		}
	}
}
