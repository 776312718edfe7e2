namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// returns false if we need to stop progress
    /// </summary>
    public delegate bool ProgressCallback();
}
