/*
 * Resolves layer options in two ways: by name from a prebuilt dictionary, or by parsing an
 * explicit destination from a command list against the held symbol table.
 */
using System.Collections.Generic;

internal sealed class ScopedLookup
{
    private readonly IReadOnlyDictionary<string, LayerOptions> symbols;
    private readonly SymbolTable symbolTable;

    internal ScopedLookup(IReadOnlyDictionary<string, LayerOptions> symbols, SymbolTable symbolTable)
    {
        this.symbols = symbols;
        this.symbolTable = symbolTable;
    }

    internal bool TryGetSymbol(string name, out LayerOptions options)
    {
        // An unknown name returns false and leaves options at its default.
        return symbols.TryGetValue(name, out options);
    }

    internal bool TryBindSymbol(ReadOnlyCommandList commands, ILogSink log, bool strict, out LayerOptions options)
    {
        // Hands all parsing to DestinationParser, passing log and strict through unchanged.
        return DestinationParser.TryParseExplicitDestination(commands, symbolTable, log, strict, out options);
    }
}
