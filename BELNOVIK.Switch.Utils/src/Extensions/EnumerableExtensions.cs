using System.Text.RegularExpressions;

namespace BELNOVIK.Switch.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// Orders by the key with its runs of digits compared as numbers, so "Zone 2" comes before "Zone 10".
        /// </summary>
        public static IOrderedEnumerable<T> NaturalOrderBy<T>(this IEnumerable<T> source, Func<T, string> keySelector)
        {
            return source.OrderBy(keySelector, Comparer<string>.Create(CompareNatural));
        }

        private static int CompareNatural(string x, string y)
        {
            var xParts = Regex.Split(x ?? "", @"(\d+)");
            var yParts = Regex.Split(y ?? "", @"(\d+)");
            for (int i = 0; i < Math.Min(xParts.Length, yParts.Length); i++)
            {
                int result;
                if (i % 2 == 1)
                {
                    // Odd parts are the digit runs: a longer run without leading zeros is a larger number.
                    var xNumber = xParts[i].TrimStart('0');
                    var yNumber = yParts[i].TrimStart('0');
                    result = xNumber.Length != yNumber.Length
                        ? xNumber.Length.CompareTo(yNumber.Length)
                        : string.CompareOrdinal(xNumber, yNumber);
                }
                else
                {
                    result = string.Compare(xParts[i], yParts[i], StringComparison.CurrentCultureIgnoreCase);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            return xParts.Length.CompareTo(yParts.Length);
        }
    }
}
