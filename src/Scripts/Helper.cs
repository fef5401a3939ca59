/*
 * Parsing helpers that return 0 instead of throwing when a string doesn't parse, plus fixed name
 * tables.
 */
using UnityEngine;

public class Helper
{
    public static int ToInt(string s)
    {
        int i = 0;
        int.TryParse(s, out i);
        return i;
    }

    /// <summary>
    /// A null provider makes TryParse use the current culture, so "7,5" and "7.5" parse differently
    /// by locale; the server-reply parsers pass the invariant culture.
    /// </summary>
    public static float ToFloat(string s, System.IFormatProvider provider = null)
    {
        float f = 0f;
        float.TryParse(s, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, provider, out f);
        return f;
    }

    public static string[] Months = new string[]
    {
        "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"
    };

    public static string[] RaitMaterial = new string[]
    {
        "Diamant",
        "Gold",
        "Silber",
        "Bronze",
        "Holz",
    };
}
