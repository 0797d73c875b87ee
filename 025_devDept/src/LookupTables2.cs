/*
 * Maps a small unsigned index to a value by reading position a of one of three fixed 23-entry
 * tables.
 */
#nullable enable

using System;

internal sealed class LookupTables2 {
    /// <summary>
    /// Only indexes 0 to 22 are valid, and larger ones throw; for example, 3 returns 2.
    /// </summary>
    public static uint GetPrimaryLookup(uint a) => new uint[] {0u, 1u, 2u, 2u, 3u, 4u, 3u, 4u, 6u, 8u, 9u, 8u, 4u, 10u, 5u, 13u, 14u, 6u, 15u, 18u, 8u, 20u, 27u} [Convert.ToInt32(a)];
    
    /// <summary>
    /// The same index range applies here; for example, 1 returns 0.
    /// </summary>
    public static uint GetSecondaryLookup(uint a) => new uint[] {0u, 0u, 2u, 2u, 2u, 4u, 3u, 4u, 3u, 4u, 4u, 6u, 4u, 4u, 5u, 5u, 5u, 5u, 5u, 5u, 6u, 6u, 6u} [Convert.ToInt32(a)];
    
    /// <summary>
    /// The same index range applies here; for example, 13 returns 6.
    /// </summary>
    public static uint GetTertiaryLookup(uint a) => new uint[] {0u, 0u, 1u, 1u, 1u, 2u, 2u, 2u, 3u, 3u, 3u, 4u, 3u, 6u, 4u, 8u, 9u, 4u, 8u, 9u, 4u, 8u, 9u} [Convert.ToInt32(a)];
}
