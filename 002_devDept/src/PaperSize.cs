/// <summary>
/// Custom is 0 and no member uses 1 or 2; A0 through Executive run from 3 to 18.
/// </summary>
internal enum PaperSize
{
    Custom = 0,
    A0 = 3,
    A1 = 4,
    A2 = 5,
    A3 = 6,
    A4 = 7,
    A5 = 8,
    A6 = 9,
    A7 = 10,
    A8 = 11,
    A9 = 12,
    A10 = 13,
    Letter = 14,
    Legal = 15,
    Ledger = 16,
    Tabloid = 17,
    Executive = 18,
}
