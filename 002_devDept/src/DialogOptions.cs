/*
 * Flag set in which SupportButtons and Default both equal 14, which is CopyButton | PrintButton |
 * EmailButton.
 */
using System;

[Flags]
internal enum DialogOptions
{
    None = 0,
    AllowRememberChoice = 1,
    CopyButton = 2,
    PrintButton = 4,
    EmailButton = 8,
    DontUseHistory = 32,
    NonCritical = 64,
    SupportButtons = 14,
    ScrollableMessage = 256,
    Default = 14,
}
