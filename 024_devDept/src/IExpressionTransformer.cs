using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
internal interface IExpressionTransformer
{
	Expression2 Transform(PageKey key, Expression2 source);
}
