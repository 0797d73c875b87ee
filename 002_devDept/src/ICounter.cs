/*
 * Declares one method that reports a count as an int.
 */
#pragma warning disable 114
#pragma warning disable 108

internal interface ICounter {
    int GetCount();
}
