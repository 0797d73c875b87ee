namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Multiplies two column-major 4x4 matrices the way the graphics pipeline chains them:
		/// the result applies <paramref name="first"/> and then <paramref name="second"/>, that is
		/// second times first.
		/// </summary>
		public static double[] MultMatrixd(double[] first, double[] second)
		{
			double[] result = new double[16];

			for (int col = 0; col < 4; col++)
			{
				for (int row = 0; row < 4; row++)
				{
					double sum = 0;
					for (int k = 0; k < 4; k++)
						sum += second[k * 4 + row] * first[col * 4 + k];

					result[col * 4 + row] = sum;
				}
			}

			return result;
		}
	}
}
