using System;

/// <summary>
/// A token read from a document: names, numbers, strings, arrays and the like; keys compare by value.
/// </summary>
internal interface IKey : IEquatable<IKey>
{
}
