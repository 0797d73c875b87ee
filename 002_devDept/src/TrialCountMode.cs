/*
 * Four ways a trial is counted; AtATime is the default zero value.
 */
#pragma warning disable 114
#pragma warning disable 108

internal enum TrialCountMode {
    AtATime = 0,
    Cumulative = 1,
    FromFirstUse = 2,
    SpecificDate = 3
}
