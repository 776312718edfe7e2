namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// Teams
    /// </summary>
    public enum Team
    {
        /// <summary>
        /// Zero-based team index.
        /// </summary>
        One = 0,
        Two,
    }
}
