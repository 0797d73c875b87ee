/// <summary>
/// A singleton code table whose private constructor adds each (code, name) pair from Names through
/// the base class's Add. Static fields initialize in textual order, so Names must stay above
/// Instance: if Instance were moved first, the constructor would iterate a null array. Some names
/// appear under more than one code; how Add handles that depends on CodeTableBase. GetInstance
/// returns the one shared instance, and GetTableName returns a fixed identifier string.
/// </summary>
internal sealed class VirtualKeyNames : CodeTableBase
{
    private VirtualKeyNames()
    {
        foreach ((int code, string name) in Names)
        {
            Add(code, name);
        }
    }

    private static readonly (int NotoCpt, string NotoName)[] Names = new(int, string)[189]
    {
        (NotoCpt: 65, NotoName: "MALAYALAM_LETTER_VOCALIC_RR"),
(NotoCpt: 66, NotoName: "MALAYALAM_LETTER_VOCALIC_L"),
(NotoCpt: 67, NotoName: "MALAYALAM_LETTER_VOCALIC_LL"),
(NotoCpt: 68, NotoName: "MALAYALAM_LETTER_NNNA"),
(NotoCpt: 69, NotoName: "MALAYALAM_LETTER_TTTA"),
(NotoCpt: 72, NotoName: "MALAYALAM_LETTER_I"),
(NotoCpt: 160, NotoName: "MALAYALAM_SIGN_CANDRABINDU"),
(NotoCpt: 71, NotoName: "MALAYALAM_LETTER_II"),
(NotoCpt: 193, NotoName: "MALAYALAM_SIGN_VERTICAL_BAR_VIRAMA"),
(NotoCpt: 73, NotoName: "MALAYALAM_LETTER_UU"),
(NotoCpt: 75, NotoName: "MALAYALAM_LETTER_EE"),
(NotoCpt: 76, NotoName: "MALAYALAM_LETTER_AI"),
(NotoCpt: 77, NotoName: "MALAYALAM_LETTER_OO"),
(NotoCpt: 78, NotoName: "MALAYALAM_LETTER_AU"),
(NotoCpt: 87, NotoName: "MALAYALAM_LETTER_LLLA"),
(NotoCpt: 79, NotoName: "MALAYALAM_LETTER_KA"),
(NotoCpt: 70, NotoName: "MALAYALAM_LETTER_MM"),
(NotoCpt: 80, NotoName: "MALAYALAM_LETTER_NGA"),
(NotoCpt: 89, NotoName: "MALAYALAM_LETTER_JA"),
(NotoCpt: 194, NotoName: "MALAYALAM_SIGN_CANDRABINDU_VIRAMA"),
(NotoCpt: 82, NotoName: "MALAYALAM_LETTER_TTHA"),
(NotoCpt: 83, NotoName: "MALAYALAM_LETTER_DDA"),
(NotoCpt: 84, NotoName: "MALAYALAM_LETTER_DDHA"),
(NotoCpt: 81, NotoName: "MALAYALAM_LETTER_THA"),
(NotoCpt: 85, NotoName: "MALAYALAM_LETTER_DHA"),
(NotoCpt: 161, NotoName: "MALAYALAM_SIGN_ANUSVARA"),
(NotoCpt: 88, NotoName: "MALAYALAM_LETTER_BBA"),
(NotoCpt: 90, NotoName: "MALAYALAM_LETTER_YA"),
(NotoCpt: 192, NotoName: "MALAYALAM_SIGN_VISARGA"),
(NotoCpt: 97, NotoName: "MALAYALAM_LETTER_VOCALIC_L_VOWEL_SIGN"),
(NotoCpt: 38, NotoName: "PERCENT_SIGN"),
(NotoCpt: 208, NotoName: "MALAYALAM_NUMBER_SIGN"),
(NotoCpt: 225, NotoName: "MALAYALAM_LETTER_VOCALIC_LL_VOWEL_SIGN"),
(NotoCpt: 241, NotoName: "MALAYALAM_FRACTION_THREE_QUARTERS"),
(NotoCpt: 187, NotoName: "CURRENCY_SIGN"),
(NotoCpt: 171, NotoName: "MALAYALAM_FRACTION_ONE_FOURTH"),
(NotoCpt: 219, NotoName: "MALAYALAM_LETTER_CHILLU_NN"),
(NotoCpt: 223, NotoName: "MALAYALAM_LETTER_CHILLU_T"),
(NotoCpt: 220, NotoName: "MALAYALAM_LETTER_CHILLU_N"),
(NotoCpt: 222, NotoName: "MALAYALAM_LETTER_CHILLU_RR"),
(NotoCpt: 221, NotoName: "MALAYALAM_LETTER_CHILLU_LL"),
(NotoCpt: 175, NotoName: "MALAYALAM_FRACTION_ONES_PLACE_MARK"),
(NotoCpt: 190, NotoName: "MALAYALAM_DOT_REPEAT_MARK"),
(NotoCpt: 172, NotoName: "MALAYALAM_FRACTION_ONE_HALF"),
(NotoCpt: 174, NotoName: "MALAYALAM_FRACTION_THREE_FOURTHS"),
(NotoCpt: 173, NotoName: "MALAYALAM_FRACTION_ONE_QUARTER"),
(NotoCpt: 189, NotoName: "MALAYALAM_END_OF_TEXT_MARK"),
(NotoCpt: 42, NotoName: "ASTERISK"),
(NotoCpt: 124, NotoName: "VERTICAL_LINE"),
(NotoCpt: 98, NotoName: "MALAYALAM_LETTER_BA"),
(NotoCpt: 123, NotoName: "LEFT_CURLY_BRACKET"),
(NotoCpt: 125, NotoName: "RIGHT_CURLY_BRACKET"),
(NotoCpt: 236, NotoName: "MALAYALAM_LETTER_TWO"),
(NotoCpt: 237, NotoName: "MALAYALAM_LETTER_THREE"),
(NotoCpt: 238, NotoName: "MALAYALAM_LETTER_FOUR"),
(NotoCpt: 252, NotoName: "MALAYALAM_LETTER_EIGHT"),
(NotoCpt: 253, NotoName: "MALAYALAM_LETTER_NINE"),
(NotoCpt: 254, NotoName: "MALAYALAM_LETTER_TEN"),
(NotoCpt: 239, NotoName: "MALAYALAM_LETTER_FIVE"),
(NotoCpt: 91, NotoName: "LEFT_SQUARE_BRACKET"),
(NotoCpt: 93, NotoName: "RIGHT_SQUARE_BRACKET"),
(NotoCpt: 233, NotoName: "MALAYALAM_LETTER_NINETY"),
(NotoCpt: 234, NotoName: "MALAYALAM_LETTER_ONE_HUNDRED"),
(NotoCpt: 235, NotoName: "MALAYALAM_LETTER_ONE_THOUSAND"),
(NotoCpt: 249, NotoName: "MALAYALAM_LETTER_SIXTY"),
(NotoCpt: 250, NotoName: "MALAYALAM_LETTER_SEVENTY"),
(NotoCpt: 251, NotoName: "MALAYALAM_LETTER_EIGHTY"),
(NotoCpt: 183, NotoName: "MIDDLE_DOT"),
(NotoCpt: 191, NotoName: "INVERTED_QUESTION_MARK"),
(NotoCpt: 99, NotoName: "MALAYALAM_LETTER_VOCALIC_R"),
(NotoCpt: 196, NotoName: "MALAYALAM_LETTER_NA"),
(NotoCpt: 197, NotoName: "MALAYALAM_LETTER_DDDHA"),
(NotoCpt: 167, NotoName: "SECTION_SIGN"),
(NotoCpt: 58, NotoName: "COLON"),
(NotoCpt: 44, NotoName: "COMMA"),
(NotoCpt: 64, NotoName: "COMMERCIAL_AT"),
(NotoCpt: 227, NotoName: "MALAYALAM_VOWEL_SIGN_UUU"),
(NotoCpt: 211, NotoName: "MALAYALAM_AU_LENGTH_MARK"),
(NotoCpt: 176, NotoName: "DEGREE_SIGN"),
(NotoCpt: 100, NotoName: "MALAYALAM_LETTER_VOCALIC_RR"),
(NotoCpt: 168, NotoName: "DIAERESIS"),
(NotoCpt: 184, NotoName: "CEDILLA"),
(NotoCpt: 215, NotoName: "MULTIPLICATION_SIGN"),
(NotoCpt: 56, NotoName: "DIGIT_EIGHT"),
(NotoCpt: 206, NotoName: "MALAYALAM_VOWEL_SIGN_II"),
(NotoCpt: 188, NotoName: "VULGAR_FRACTION_ONE_QUARTER"),
(NotoCpt: 198, NotoName: "MALAYALAM_LETTER_PA"),
(NotoCpt: 101, NotoName: "MALAYALAM_LETTER_VOCALIC_L"),
(NotoCpt: 61, NotoName: "EQUALS_SIGN"),
(NotoCpt: 186, NotoName: "MASCULINE_ORDINAL_INDICATOR"),
(NotoCpt: 104, NotoName: "MALAYALAM_LETTER_VOCALIC_LL"),
(NotoCpt: 33, NotoName: "EXCLAMATION_MARK"),
(NotoCpt: 36, NotoName: "DOLLAR_SIGN"),
(NotoCpt: 53, NotoName: "DIGIT_FIVE"),
(NotoCpt: 166, NotoName: "BROKEN_BAR"),
(NotoCpt: 52, NotoName: "DIGIT_FOUR"),
(NotoCpt: 164, NotoName: "CURRENCY_SIGN"),
(NotoCpt: 103, NotoName: "MALAYALAM_LETTER_VA"),
(NotoCpt: 209, NotoName: "MALAYALAM_VOWEL_SIGN_AI"),
(NotoCpt: 62, NotoName: "GREATER_THAN_SIGN"),
(NotoCpt: 179, NotoName: "SUPERSCRIPT_THREE"),
(NotoCpt: 169, NotoName: "COPYRIGHT_SIGN"),
(NotoCpt: 165, NotoName: "YEN_SIGN"),
(NotoCpt: 242, NotoName: "MALAYALAM_LETTER_ARCHAIC_II"),
(NotoCpt: 243, NotoName: "MALAYALAM_FRACTION_ONE_SIXTEENTH"),
(NotoCpt: 244, NotoName: "MALAYALAM_FRACTION_ONE_EIGHTEENTH"),
(NotoCpt: 245, NotoName: "MALAYALAM_FRACTION_ONE_TWENTIETH"),
(NotoCpt: 199, NotoName: "MALAYALAM_LETTER_PHA"),
(NotoCpt: 105, NotoName: "MALAYALAM_LETTER_KA_WITH_VERTICAL_BAR_BELOW"),
(NotoCpt: 107, NotoName: "MALAYALAM_LETTER_KA_WITH_TWO_DOTS_ABOVE"),
(NotoCpt: 108, NotoName: "MALAYALAM_LETTER_NO"),
(NotoCpt: 60, NotoName: "LESS_THAN_SIGN"),
(NotoCpt: 163, NotoName: "POUND_SIGN"),
(NotoCpt: 217, NotoName: "MALAYALAM_LETTER_VOCALIC_RR_VOWEL_SIGN"),
(NotoCpt: 216, NotoName: "MALAYALAM_LETTER_SSA"),
(NotoCpt: 218, NotoName: "MALAYALAM_LETTER_CHILLU_NNN"),
(NotoCpt: 224, NotoName: "MALAYALAM_LETTER_UUU"),
(NotoCpt: 45, NotoName: "HYPHEN_MINUS"),
(NotoCpt: 162, NotoName: "CENT_SIGN"),
(NotoCpt: 109, NotoName: "MALAYALAM_LETTER_GHA"),
(NotoCpt: 180, NotoName: "ACUTE_ACCENT"),
(NotoCpt: 57, NotoName: "DIGIT_NINE"),
(NotoCpt: 207, NotoName: "MALAYALAM_VOWEL_SIGN_O"),
(NotoCpt: 185, NotoName: "SUPERSCRIPT_ONE"),
(NotoCpt: 203, NotoName: "MALAYALAM_VOWEL_SIGN_E"),
(NotoCpt: 110, NotoName: "MALAYALAM_LETTER_CA"),
(NotoCpt: 35, NotoName: "NUMBER_SIGN"),
(NotoCpt: 119, NotoName: "MALAYALAM_LETTER_NGA"),
(NotoCpt: 118, NotoName: "MALAYALAM_LETTER_WA"),
(NotoCpt: 111, NotoName: "MALAYALAM_LETTER_RA"),
(NotoCpt: 49, NotoName: "DIGIT_ONE"),
(NotoCpt: 40, NotoName: "LEFT_PARENTHESIS"),
(NotoCpt: 41, NotoName: "RIGHT_PARENTHESIS"),
(NotoCpt: 230, NotoName: "MALAYALAM_LETTER_ARCHAIC_SAMVRIDHI_SIGN_AA"),
(NotoCpt: 231, NotoName: "MALAYALAM_VOWEL_SIGN_VOCALIC_L_VOWEL_SIGN"),
(NotoCpt: 232, NotoName: "MALAYALAM_VOWEL_SIGN_VOCALIC_LL_VOWEL_SIGN"),
(NotoCpt: 246, NotoName: "MALAYALAM_FRACTION_ONE_FORTIETH"),
(NotoCpt: 247, NotoName: "MALAYALAM_FRACTION_ONE_TWO_HUNDRED_AND_FORTIETH"),
(NotoCpt: 248, NotoName: "MALAYALAM_FRACTION_ONE_EIGHT_HUNDRED_AND_EIGHTIETH"),
(NotoCpt: 182, NotoName: "PILCROW_SIGN"),
(NotoCpt: 37, NotoName: "PERCENT_SIGN"),
(NotoCpt: 46, NotoName: "FULL_STOP"),
(NotoCpt: 94, NotoName: "CIRCUMFLEX_ACCENT"),
(NotoCpt: 102, NotoName: "MALAYALAM_LETTER_UUU"),
(NotoCpt: 106, NotoName: "MALAYALAM_LETTER_SSA"),
(NotoCpt: 112, NotoName: "MALAYALAM_LETTER_PPA"),
(NotoCpt: 43, NotoName: "PLUS_SIGN"),
(NotoCpt: 177, NotoName: "PLUS_MINUS_SIGN"),
(NotoCpt: 213, NotoName: "MALAYALAM_VOWEL_SIGN_TT"),
(NotoCpt: 204, NotoName: "MALAYALAM_VOWEL_SIGN_I"),
(NotoCpt: 201, NotoName: "MALAYALAM_VOWEL_SIGN_O"),
(NotoCpt: 181, NotoName: "MICRO_SIGN"),
(NotoCpt: 121, NotoName: "MALAYALAM_LETTER_RI"),
(NotoCpt: 63, NotoName: "QUESTION_MARK"),
(NotoCpt: 214, NotoName: "MALAYALAM_VOWEL_SIGN_DD"),
(NotoCpt: 96, NotoName: "MALAYALAM_LETTER_VEDIC_ANUSVARA"),
(NotoCpt: 205, NotoName: "MALAYALAM_VOWEL_SIGN_II_LENGTH_MARK"),
(NotoCpt: 202, NotoName: "MALAYALAM_VOWEL_SIGN_VOCALIC_R"),
(NotoCpt: 226, NotoName: "MALAYALAM_VOWEL_SIGN_UU"),
(NotoCpt: 210, NotoName: "MALAYALAM_VOWEL_SIGN_E_LENGTH_MARK"),
(NotoCpt: 114, NotoName: "MALAYALAM_LETTER_SHA"),
(NotoCpt: 178, NotoName: "SUPERSCRIPT_TWO"),
(NotoCpt: 59, NotoName: "SEMICOLON"),
(NotoCpt: 55, NotoName: "DIGIT_SEVEN"),
(NotoCpt: 115, NotoName: "MALAYALAM_LETTER_SA"),
(NotoCpt: 86, NotoName: "MALAYALAM_LETTER_YYA"),
(NotoCpt: 126, NotoName: "TILDE"),
(NotoCpt: 54, NotoName: "DIGIT_SIX"),
(NotoCpt: 47, NotoName: "SOLIDUS"),
(NotoCpt: 32, NotoName: "SPACE"),
(NotoCpt: 170, NotoName: "FEMININE_ORDINAL_INDICATOR"),
(NotoCpt: 39, NotoName: "APOSTROPHE"),
(NotoCpt: 229, NotoName: "MALAYALAM_VOWEL_SIGN_RR"),
(NotoCpt: 116, NotoName: "MALAYALAM_LETTER_SSSA"),
(NotoCpt: 92, NotoName: "REVERSE_SOLIDUS"),
(NotoCpt: 113, NotoName: "MALAYALAM_LETTER_VOCALIC_RRR"),
(NotoCpt: 74, NotoName: "MALAYALAM_LETTER_E"),
(NotoCpt: 51, NotoName: "DIGIT_THREE"),
(NotoCpt: 228, NotoName: "MALAYALAM_VOWEL_SIGN_TTA"),
(NotoCpt: 212, NotoName: "MALAYALAM_VOWEL_SIGN_AA"),
(NotoCpt: 50, NotoName: "DIGIT_TWO"),
(NotoCpt: 95, NotoName: "LOW_LINE"),
(NotoCpt: 200, NotoName: "MALAYALAM_LETTER_VOCALIC_LL"),
(NotoCpt: 34, NotoName: "QUOTATION_MARK"),
(NotoCpt: 117, NotoName: "MALAYALAM_LETTER_HA"),
(NotoCpt: 195, NotoName: "MALAYALAM_LETTER_VOCALIC_L"),
(NotoCpt: 120, NotoName: "MALAYALAM_LETTER_LA"),
(NotoCpt: 48, NotoName: "DIGIT_ZERO"),
(NotoCpt: 122, NotoName: "MALAYALAM_LETTER_LLA")
    };

    private static readonly (int FontCpt, int MapCpt)[] Remaps = new(int, int)[1] {
        (FontCpt: 913, MapCpt: 65)
    };

    /// <summary>
    /// The singleton instance of this class.
    /// </summary>
    private static readonly VirtualKeyNames Instance = new VirtualKeyNames();

    public static VirtualKeyNames GetInstance()
    {
        return Instance;
    }

    public override string GetTableName()
    {
        return "3bbbaee24a4a4694008b3a8f79e54777";
    }
}
