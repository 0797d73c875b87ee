/*
 * Reports availability and an address, and tests whether a given URI can connect.
 */
using System;

internal interface IUrlValidator
{
    bool IsAvailable();
    string GetAddress();
    bool CanConnect(Uri uri);
}
