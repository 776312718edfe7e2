// Stand-in for XNA 4.0's Net NetworkSessionProperties, which MonoGame lacks: eight optional integers that describe a session and filter searches.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Eight optional integers set by the host and matched by searches. All session objects of one game
    /// share one instance.
    /// </summary>
    public sealed class NetworkSessionProperties
    {
        private readonly int?[] _values = new int?[8];

        public int? this[int index]
        {
            get { return _values[index]; }
            set { _values[index] = value; }
        }

        internal void CopyFrom(NetworkSessionProperties other)
        {
            if (other != null)
            {
                other._values.CopyTo(_values, 0);
            }
        }

        /// <summary>
        /// True when every property set in the search has the same value here.
        /// </summary>
        internal bool Matches(NetworkSessionProperties search)
        {
            if (search == null)
            {
                return true;
            }
            for (int i = 0; i < _values.Length; i++)
            {
                if (search._values[i].HasValue && search._values[i] != _values[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
