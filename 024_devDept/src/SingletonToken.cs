/*
 * Provides one shared Expression2 token through a private constructor and a static instance.
 * Equality is by type, so any SingletonToken equals it, while null and other expressions do not.
 */
using System;
using System.Diagnostics;

internal sealed class SingletonToken : Expression2, IEquatable<Expression2>
{
    private SingletonToken() { }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly SingletonToken instance = new SingletonToken();

    /// <summary>
    /// Retrieves the instance of the <see cref="SingletonToken"/> class.
    /// </summary>
    public static SingletonToken GetInstance()
    {
        return instance;
    }

    public bool Equals(Expression2 other)
    {
        if (ReferenceEquals(this, other)) return true;
        return other is SingletonToken;
    }
}
