// Stand-in for the absent DRARAVAN engine's StringBuilder extensions: appending numbers without making strings.
using System.Text;

namespace DRARAVAN.Text
{
    /// <summary>
    /// StringBuilder helpers.
    /// </summary>
    public static class StringBuilderExtensions
    {
        /// <summary>Appends the number's decimal digits (no string is allocated) and returns the builder.</summary>
        public static StringBuilder Concat(this StringBuilder builder, int value)
        {
            return builder.Append(value);
        }
    }
}
