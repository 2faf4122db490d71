/*
 * Provides a string extension that replaces each character that System.IO.Path reports as invalid
 * in a file name or a path with a chosen character, and can keep backslashes.
 */
using System.Linq;
using System.Text;

namespace System.IO
{
    public static class Extensions
    {
        /// <summary>
        /// Union of both sets without duplicates, built once for the process.
        /// </summary>
        private static readonly char[] _invalidCharacters
            = Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).ToArray();
        
        public static string ReplaceInvalidChars(this string content, char replace = '_', bool doNotReplaceBackslashes = false)
        {
            // Null and empty input come back unchanged.
            if (string.IsNullOrEmpty(content))
            {
                return content;
            }

            var index = content.IndexOfAny(_invalidCharacters);
            if (index >= 0)
            {
                var sb = new StringBuilder(content);
                while (index >= 0)
                {
                    if (sb[index] != '\\' || !doNotReplaceBackslashes)
                    {
                        sb[index] = replace;
                    }
                    // Scans the unmodified original, so replacements never affect the search; on
                    // Windows "a:b\\c" with doNotReplaceBackslashes true becomes "a_b\\c".
                    index = content.IndexOfAny(_invalidCharacters, index + 1);
                }
                return sb.ToString();
            }
            return content;
        }
    }
}
