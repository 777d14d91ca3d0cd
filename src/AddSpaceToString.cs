using System.Text;

public static class AddSpaceToString
{
    /// <summary>
    /// "CatOnAPlane" gives "Cat On A Plane" with preserveAcronyms, "Cat On APlane" without: a space goes
    /// before a capital that follows a lower-case letter, and, keeping acronyms, before the last capital of
    /// a run when a lower-case letter follows it.
    /// </summary>
    public static string AddSpacesToSentence(string text, bool preserveAcronyms)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        StringBuilder result = new StringBuilder(text.Length * 2);
        result.Append(text[0]);
        for (int i = 1; i < text.Length; i++)
        {
            char prev = text[i - 1];
            if (char.IsUpper(text[i]) && prev != ' ')
            {
                bool afterLower = !char.IsUpper(prev);
                bool endsAcronym = preserveAcronyms && char.IsUpper(prev) && i < text.Length - 1 && char.IsLower(text[i + 1]);
                if (afterLower || endsAcronym)
                {
                    result.Append(' ');
                }
            }
            result.Append(text[i]);
        }
        return result.ToString();
    }
}
