using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;

internal sealed class StandardEncoding : FontCharCodeTable
{
    private StandardEncoding()
    {
        // The constructor reads codes, so the codes field must stay declared above instance.
        // Static initializers run in textual order.
        foreach ((int, string) entry in codes)
        {
            int code = entry.Item1;
            string name = entry.Item2;
            // The formatted code is parsed in base 8. Convert throws FormatException if the text
            // holds a character outside 0–7, so every key in the table uses only digits 0–7.
            int value = Convert.ToInt32(string.Format(ResourceStrings.GetString(984716616), code), 8);
            Register(value, name);
        }
    }

    private static readonly (int, string)[] codes = new (int, string)[]
    {
        (255, ResourceStrings.GetString(984680220)),
        (260, ResourceStrings.GetString(984680205)),
        (262, ResourceStrings.GetString(984680194)),
        (263, ResourceStrings.GetString(984680242)),
        (266, ResourceStrings.GetString(984680415)),
        (267, ResourceStrings.GetString(984680393)),
        (270, ResourceStrings.GetString(984680441)),
        (271, ResourceStrings.GetString(984680431)),
        (272, ResourceStrings.GetString(984680422)),
        (275, ResourceStrings.GetString(984680343)),
        (303, ResourceStrings.GetString(984680331)),
        (305, ResourceStrings.GetString(984680377)),
        (306, ResourceStrings.GetString(984680363)),
        (327, ResourceStrings.GetString(984684639)),
        (333, ResourceStrings.GetString(984684621)),
        (360, ResourceStrings.GetString(984684614))
    };

    private static readonly StandardEncoding instance = new StandardEncoding();

    public static StandardEncoding GetInstance2()
    {
        return instance;
    }
}
