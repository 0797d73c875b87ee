using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

internal class ContextHolder
{
	private readonly DataContext context;

	protected ContextHolder(DataContext dataSource)
	{
		context = dataSource;
	}

	public DataContext GetContext()
	{
		return context;
	}
}
