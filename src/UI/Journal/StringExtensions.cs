/*
 * String helpers: a substring test that ignores case by default, and a splitter that inserts
 * spaces before capital letters in CamelCase text.
 */
using System;
using System.Text;

public static class StringExtensions
{
    /// <summary>
    /// IndexOf returns 0 for an empty value, so an empty search string always counts as contained.
    /// </summary>
    public static bool CaseInsensitiveContains(this string text, string value,
        StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
    {
        return text.IndexOf(value, stringComparison) >= 0;
    }

    /// <summary>
    /// Examples: "HelloWorld" becomes "Hello World". "MyHTMLPage" becomes "My HTML Page" with
    /// preserveAcronyms, because P is followed by a lowercase letter. Without it, the result is "My
    /// H T M L Page".
    /// </summary>
    public static string AddSpacesToSentence(this string text, bool preserveAcronyms = true)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;
        // Capacity is doubled for the worst case of one space per character, so the builder does
        // not need to grow.
        var newText = new StringBuilder(text.Length * 2);
        newText.Append(text[0]);
        for (var i = 1; i < text.Length; i++)
        {
            if (char.IsUpper(text[i]) && text[i - 1] != ' ' && (!char.IsUpper(text[i - 1]) || !preserveAcronyms
                || (i < text.Length - 1 && char.IsLower(text[i + 1]))))
                newText.Append(' ');
            newText.Append(text[i]);
        }

        return newText.ToString();
    }
}
