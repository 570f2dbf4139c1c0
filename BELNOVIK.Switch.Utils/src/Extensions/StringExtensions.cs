using System.Text;
using System.Text.RegularExpressions;

namespace BELNOVIK.Switch.Utils.Extensions
{
    public static class StringExtensions
    {
        private static readonly char[] InvalidFileNameChars = "<>:\"/\\|?*".ToCharArray();

        /// <summary>
        /// Replaces the characters a Windows file name can't hold with '_'.
        /// </summary>
        public static string CleanFileName(this string value)
        {
            var builder = new StringBuilder(value);
            for (int i = 0; i < builder.Length; i++)
            {
                if (char.IsControl(builder[i]) || InvalidFileNameChars.Contains(builder[i]))
                {
                    builder[i] = '_';
                }
            }

            return builder.ToString();
        }

        public static string CleanFileNameAndAccents(this string value)
        {
            return value.RemoveAccents().CleanFileName();
        }

        /// <summary>
        /// Replaces each accented letter by its base letter, one character for one, so the result keeps the input's length.
        /// </summary>
        public static string RemoveAccents(this string value)
        {
            var builder = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                builder.Append(c.ToString().Normalize(NormalizationForm.FormD)[0]);
            }

            return builder.ToString();
        }

        public static string RemoveMultiSpaces(this string value)
        {
            return Regex.Replace(value, " {2,}", " ");
        }
    }
}
