using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Surrogate of an <see cref="IndexLineWithId"/>, read back as an IndexLineWithId so the line id
	/// is kept with its two vertex indices.
	/// </summary>
	internal class FemIndexLineExSurrogate : IndexLineSurrogate
	{
		public FemIndexLineExSurrogate(IndexLineWithId line) : base(line)
		{
		}

		public int LineId { get; set; }

		protected override IndexLine ConvertToObject()
		{
			return new IndexLineWithId(LineId, V1, V2);
		}

		protected override void CopyDataFromObject(IndexLine line)
		{
			base.CopyDataFromObject(line);
			IndexLineWithId withId = line as IndexLineWithId;
			if (withId != null)
			{
				LineId = withId.GetLineId();
			}
		}
	}
}
