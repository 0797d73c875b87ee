/// <summary>
/// The rule that tells which points a filled path covers. The operations name each rule in
/// their own words, so each rule has more than one name.
/// </summary>
internal enum PathKind
{
    /// <summary>Nonzero winding number rule.</summary>
    InsideSubject = 0,

    /// <summary>Nonzero winding number rule, as the close-fill-stroke operation names it.</summary>
    Relative = InsideSubject,

    /// <summary>Even-odd rule.</summary>
    EvenOddFillStroke = 1,

    /// <summary>Even-odd rule, as the fill operation names it.</summary>
    Placeholder = EvenOddFillStroke,
}
