using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

public static class StringExtensions
{
    public static string EncodeNonAsciiCharacters(this string value)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in value)
        {
            if (c > 127)
            {
                sb.Append("\\u" + ((int)c).ToString("x4"));
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    public static string DecodeEncodedNonAsciiCharacters(this string value)
    {
        return Regex.Replace(value, @"\\u([a-fA-F0-9]{4})", m => ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToString());
    }
}
