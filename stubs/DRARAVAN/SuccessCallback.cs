// Stand-in for the absent DRARAVAN engine's SuccessCallback: the completion callback of its asynchronous operations.
namespace DRARAVAN
{
    /// <summary>
    /// Called when an operation (hosting or joining a game, setting up storage…) has finished.
    /// </summary>
    public delegate void SuccessCallback(bool success);
}
