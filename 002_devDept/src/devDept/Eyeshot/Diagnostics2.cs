using System;
using System.Reflection;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The licence check selection queries make before they run: it asks the licence manager for a
	/// licence of the type of the environment that calls it, which throws when there is none.
	/// </summary>
	internal sealed class Diagnostics2
	{
		private static readonly Diagnostics2 instance = new Diagnostics2();

		internal static Diagnostics2 GetInstance()
		{
			return instance;
		}

		/// <summary>The assembly that makes the check.</summary>
		internal static Assembly GetContext()
		{
			return Assembly.GetCallingAssembly();
		}

		internal void Check(Assembly context, string name, object[] args)
		{
			LicenseManager.Unlock(args[0].GetType(), null);
		}
	}
}
