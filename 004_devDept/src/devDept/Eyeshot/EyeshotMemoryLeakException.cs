using System;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Thrown when an object that must live as long as the process (the DWG/DXF toolkit's
	/// services) is collected.
	/// </summary>
	[Serializable]
	public class EyeshotMemoryLeakException : EyeshotException
	{
		public EyeshotMemoryLeakException(string message) : base(message)
		{
		}
	}
}
