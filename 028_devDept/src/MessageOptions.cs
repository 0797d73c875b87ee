/*
 * Flags for message display options, meant to be combined bitwise.
 */
using System;

[Flags]
internal enum MessageOptions
{
    None = 0,
    AllowRememberChoice = 1,
    CopyButton = 2,
    PrintButton = 4,
    EmailButton = 8,
    DontUseHistory = 32,
    NonCritical = 64,
    /// <summary>
    /// 14 is 2|4|8, that is the Copy, Print and Email buttons; Default equals it.
    /// </summary>
    SupportButtons = 14,
    ScrollableMessage = 256,
    Default = 14,
}
