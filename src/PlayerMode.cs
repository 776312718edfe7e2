namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// Modes the playr can be in.  Used mainly for hands
    /// </summary>
    public enum PlayerMode
    {
        /// <summary>
        /// Only one mode is defined.
        /// </summary>
        Gun = 0,
    }
}
