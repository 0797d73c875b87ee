/*
 * Section that looks up lower and upper limits for each token in a list of rate bands. The
 * inherited string table maps a token to an index, and the index resolver maps that index to a
 * position in the rates list. The band at that position supplies the limits.
 */
using System;
using System.Collections.Generic;

sealed class RateTable : Section
{
    #region Fields

    readonly IReadOnlyList<SolverOptions> variables;
    readonly IReadOnlyList<RateBand> rates;
    readonly IIndexResolver indexTable;

    #endregion

    #region public RateTable(SolverOptions rectangle, RateBand rectAdornments, IStringTable lineStyle, Either<FontProgram, CharStringFont> contentParserPool, IReadOnlyList<SolverOptions> borderCuts, IReadOnlyList<RateBand> borderAdornments, IIndexResolver borderCutConnections)

    /// <summary>
    /// Passes null as the last base constructor argument. The borderCuts, borderAdornments and
    /// borderCutConnections arguments become the variables, the rates and the index table.
    /// </summary>
    public RateTable(SolverOptions rectangle, RateBand rectAdornments, IStringTable lineStyle, Either<FontProgram, CharStringFont> contentParserPool, IReadOnlyList<SolverOptions> borderCuts, IReadOnlyList<RateBand> borderAdornments, IIndexResolver borderCutConnections)
        : base(rectangle, rectAdornments, lineStyle, contentParserPool, null)
    {
        this.variables = borderCuts;
        this.rates = borderAdornments;
        this.indexTable = borderCutConnections;
    }

    #endregion

    #region public IReadOnlyList<SolverOptions> GetVariables()

    public IReadOnlyList<SolverOptions> GetVariables()
    {
        return this.variables;
    }

    #endregion

    #region public IReadOnlyList<RateBand> GetRates()

    public IReadOnlyList<RateBand> GetRates()
    {
        return this.rates;
    }

    #endregion

    #region public IIndexResolver GetIndexTable()

    public IIndexResolver GetIndexTable()
    {
        return this.indexTable;
    }

    #endregion

    #region protected override decimal GetUpperLimit(string token)

    /// <summary>
    /// Falls back to 1000 when the token has no rate band, and GetLowerLimit falls back to 0 in the
    /// same way.
    /// </summary>
    protected override decimal GetUpperLimit(String token)
    {
        if (!TryGetRate(token, out RateBand rate))
        {
            return 1000;
        }

        return rate.GetUpper();
    }

    #endregion

    #region protected override decimal GetLowerLimit(string token)

    protected override decimal GetLowerLimit(String token)
    {
        if (!TryGetRate(token, out RateBand rate))
        {
            return 0;
        }

        return rate.GetLower();
    }

    #endregion

    #region private bool TryGetRate(string token, out RateBand rate)

    /// <summary>
    /// Only a -1 from the index resolver counts as not found. For example, if the string table
    /// gives 3 for the token and the resolver maps 3 to 1, rates[1] is returned.
    /// </summary>
    bool TryGetRate(String token, out RateBand rate)
    {
        rate = null;

        var paletteId = this.GetStringTable().GetIndexOf(token);
        var paletteIndex = this.GetIndexTable().GetIndexOf(paletteId);

        if (paletteIndex == -1)
        {
            return false;
        }

        // set output
        rate = this.GetRates()[paletteIndex];
        return true;
    }

    #endregion
}
