using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
internal interface ILabelled : IIntValueHolder
{
	string GetLabel();

	void SetLabel(string label);

	string GetCaption();

	void SetCaption(string caption);
}
