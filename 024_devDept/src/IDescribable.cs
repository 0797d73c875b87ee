using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
internal interface IDescribable
{
	string GetName();

	FourCcChunk GetChannels();
}
