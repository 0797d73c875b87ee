/// <summary>
/// How a trial period is measured: at a time, cumulative, from first use, or up to a specific date.
/// </summary>
internal enum TrialPeriodMode
{
    AtATime = 0,
    Cumulative = 1,
    FromFirstUse = 2,
    SpecificDate = 3,
}
