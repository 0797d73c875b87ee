namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Gets the message text stored under the given number in the assembly's hidden string table.
		/// </summary>
		internal static string GetSentence(int index)
		{
			return StringResources.GetString(index);
		}
	}
}
