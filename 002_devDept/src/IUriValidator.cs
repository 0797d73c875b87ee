/*
 * Reports validity and a file name, and checks whether a given Uri is accessible.
 */
using System;

internal interface IUriValidator
{
	bool IsValid();
	string GetFileName();
	bool IsAccessible(Uri uri);
}
