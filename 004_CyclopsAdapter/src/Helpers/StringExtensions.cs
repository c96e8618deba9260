namespace Cyclops.Objects
{
    public static class StringExtensions
    {
        /// <summary>
        /// Gets the string with its first character in upper case.
        /// </summary>
        public static string FirstCharToUpper(this string input)
        {
            return string.IsNullOrEmpty(input) ? input : char.ToUpperInvariant(input[0]) + input.Substring(1);
        }
    }
}
