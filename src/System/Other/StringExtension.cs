/*
 * Removes every ASCII space character from a string; tabs and other whitespace are kept.
 */
namespace Other.StringSupport
{
    public static class StringExtension
    {
        public static string RemoveSpace(this string value)
        {
            return value.Replace(" ", string.Empty);
        }
    }
}
