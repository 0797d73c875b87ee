using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
internal interface IEntrySource
{
	System.Collections.Generic.IEnumerable<FormField> EnumerateEntries();
}
