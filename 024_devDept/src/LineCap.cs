using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
/// <summary>
/// Values are implicit: Butt is 0, Round 1, ProjectingSquare 2. Reordering changes any stored or
/// written numeric value.
/// </summary>
internal enum LineCap
{
	Butt,
	Round,
	ProjectingSquare
}
