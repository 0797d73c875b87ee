/*
 * Routes a ValueDictionary to one of four converters, chosen by its Kind component, and logs
 * entries whose Scope is set to anything other than Default.
 */
using System;
using System.Collections.Generic;

internal sealed class MessageDispatcher:IConverter {
	private readonly ILogSink logSink;
	private readonly IReadOnlyDictionary<ComponentTypes, IConverter3> converters;
	public MessageDispatcher(ILogSink a, ModuleResolver b, PathPainter c, ResourceBinding3 d, TableMetricsReader e) {
		logSink = a;
		// Binding and BindingAlias share one converter. Each argument is cast to IConverter3 here,
		// so an argument that lacks that interface fails at construction.
		converters = new Dictionary<ComponentTypes, IConverter3> { { ComponentTypes.Module, (IConverter3)b }, { ComponentTypes.Path, (IConverter3)c }, { ComponentTypes.Binding, (IConverter3)d }, { ComponentTypes.BindingAlias, (IConverter3)d }, { ComponentTypes.Table, (IConverter3)e } };
	}
	public IReader Convert(ValueDictionary a) {
		ComponentTypes scope;
		// The log call is skipped when no sink was supplied; the entry is still converted.
		if ((scope = ComponentRegistry.GetValue( a, ComponentTypes.Scope )) != null && !scope.Is( ComponentTypes.Default ))
			logSink?.Log( ResourceStrings.GetString( 984648479 ) + a );
		ComponentTypes kind = ComponentRegistry.GetValue( a, ComponentTypes.Kind );
		IConverter3 converter;
		if (converters.TryGetValue( kind, out converter ))
			return converter.Convert( a );
		// A Kind with no registered converter throws instead of returning null.
		throw new NotImplementedException( string.Format( ResourceStrings.GetString( 984648490 ), kind ) );
	}
}
