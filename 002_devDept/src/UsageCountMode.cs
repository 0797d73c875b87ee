/*
 * Two usage count modes whose values match TrialCountMode's first two.
 */
#pragma warning disable 114
#pragma warning disable 108

internal enum UsageCountMode {
    AtATime = 0,
    Cumulative = 1
}
