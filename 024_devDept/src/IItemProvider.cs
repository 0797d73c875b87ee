using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
internal interface IItemProvider : IItemProvider2
{
	IReadOnlyList<IDataTransform> GetItems(PropertyMap properties, IBlobCompiler compiler);
}
