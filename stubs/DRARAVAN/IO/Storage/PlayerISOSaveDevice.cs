// Stand-in for the absent DRARAVAN engine's PlayerISOSaveDevice: one gamer's save device inside an isolated storage device.
namespace DRARAVAN.IO.Storage
{
    /// <summary>
    /// A gamer's own storage, made by IsolatedStorageSaveDevice.GetPlayerISOSaveDevice.
    /// </summary>
    public class PlayerISOSaveDevice : IsolatedStorageSaveDevice
    {
        internal PlayerISOSaveDevice(byte[] key, string folder)
            : base(key, folder)
        {
        }
    }
}
