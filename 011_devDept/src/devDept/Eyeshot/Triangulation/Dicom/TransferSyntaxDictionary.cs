/*
 * Maps a UID string to a display name using a fixed, private table whose keys and values are
 * resolved through StringResources when the class is first initialized. The single public lookup
 * checks the table and returns a resource-provided fallback name for any UID it does not hold.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace devDept.Eyeshot.Triangulation.Dicom
{
	/// <summary>
	/// Static and holds no mutable state. Once initialized, the table is only read, so lookups
	/// depend on nothing but their argument.
	/// </summary>
	public static class TransferSyntaxDictionary
	{
		/// <summary>
		/// Keeps the field out of debugger variable views. Entries are added through
		/// Dictionary.Add, so if two key resources resolved to the same string, the static
		/// initializer would throw and the type would be unusable.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static readonly Dictionary<string, string> transferSyntaxNames = new Dictionary<string, string>
		{
			{
				StringResources.GetString(923108231),
				StringResources.GetString(922901255)
			},
			{
				StringResources.GetString(923108257),
				StringResources.GetString(922901188)
			},
			{
				StringResources.GetString(922901156),
				StringResources.GetString(922901127)
			},
			{
				StringResources.GetString(923108362),
				StringResources.GetString(922901086)
			},
			{
				StringResources.GetString(922901057),
				StringResources.GetString(922901028)
			},
			{
				StringResources.GetString(922900932),
				StringResources.GetString(922900903)
			},
			{
				StringResources.GetString(922900785),
				StringResources.GetString(922900756)
			},
			{
				StringResources.GetString(922900720),
				StringResources.GetString(922900691)
			},
			{
				StringResources.GetString(922900627),
				StringResources.GetString(922900598)
			},
			{
				StringResources.GetString(922900534),
				StringResources.GetString(922900505)
			},
			{
				StringResources.GetString(922900441),
				StringResources.GetString(922900412)
			},
			{
				StringResources.GetString(922900348),
				StringResources.GetString(922900319)
			},
			{
				StringResources.GetString(922900268),
				StringResources.GetString(922900239)
			},
			{
				StringResources.GetString(922900188),
				StringResources.GetString(922900159)
			},
			{
				StringResources.GetString(922900107),
				StringResources.GetString(922900078)
			},
			{
				StringResources.GetString(922900026),
				StringResources.GetString(922899997)
			},
			{
				StringResources.GetString(922899935),
				StringResources.GetString(922899906)
			},
			{
				StringResources.GetString(922899844),
				StringResources.GetString(922899815)
			},
			{
				StringResources.GetString(922899755),
				StringResources.GetString(922899726)
			},
			{
				StringResources.GetString(922899666),
				StringResources.GetString(922899637)
			},
			{
				StringResources.GetString(922899590),
				StringResources.GetString(922899561)
			},
			{
				StringResources.GetString(922899514),
				StringResources.GetString(922899485)
			},
			{
				StringResources.GetString(922899329),
				StringResources.GetString(922899300)
			},
			{
				StringResources.GetString(922899259),
				StringResources.GetString(922899230)
			},
			{
				StringResources.GetString(922899176),
				StringResources.GetString(922899147)
			},
			{
				StringResources.GetString(922899097),
				StringResources.GetString(922899068)
			},
			{
				StringResources.GetString(922899034),
				StringResources.GetString(922899005)
			},
			{
				StringResources.GetString(922898932),
				StringResources.GetString(922898903)
			},
			{
				StringResources.GetString(922898846),
				StringResources.GetString(922898817)
			},
			{
				StringResources.GetString(922898795),
				StringResources.GetString(922898766)
			},
			{
				StringResources.GetString(922898736),
				StringResources.GetString(922898706)
			},
			{
				StringResources.GetString(922898668),
				StringResources.GetString(922898642)
			},
			{
				StringResources.GetString(922898623),
				StringResources.GetString(922898595)
			}
		};

		/// <summary>
		/// Matching uses the dictionary's default string comparer, which is ordinal and
		/// case-sensitive. A UID with different casing or stray whitespace is therefore not found
		/// and gets the fallback name.
		/// </summary>
		public static string GetTransferSyntaxName(string transferSyntaxUid)
		{
			// A null transferSyntaxUid makes ContainsKey throw ArgumentNullException rather than
			// returning the fallback.
			if (!transferSyntaxNames.ContainsKey(transferSyntaxUid))
			{
				// Returned for every unknown UID, including an empty string, so callers cannot
				// tell an unrecognized UID apart from one whose mapped name happens to match this
				// text.
				return StringResources.GetString(923256273);
			}
			// This is a second hash lookup after ContainsKey. The key is known to exist here, so
			// the indexer will not throw.
			return transferSyntaxNames[transferSyntaxUid];
		}
	}
}
