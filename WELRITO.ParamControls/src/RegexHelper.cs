using System.Text.RegularExpressions;

namespace WELRITO.ParamControls
{
    public static class RegexHelper
    {
        /// <summary>
        /// The first match of pattern in content; an unsuccessful Match (Length 0) when there is none.
        /// </summary>
        public static Match GetRegexResult(string content, string pattern)
        {
            return Regex.Match(content ?? string.Empty, pattern);
        }
    }
}
