// Stand-in for the absent DRARAVAN engine's IsolatedStorageSaveDevice: a save device in a folder of the user's isolated storage, one folder per key.
using System;
using System.Text;
using Microsoft.Xna.Framework.GamerServices;

namespace DRARAVAN.IO.Storage
{
    /// <summary>
    /// A save device in the application's user isolated storage. Each key has its own folder (named by the
    /// key); each gamer's PlayerISOSaveDevice is a folder inside it. Opening a device creates its folder.
    /// </summary>
    public class IsolatedStorageSaveDevice : SaveDevice
    {
        public IsolatedStorageSaveDevice(byte[] key)
            : this(key, Convert.ToHexString(key))
        {
        }

        internal IsolatedStorageSaveDevice(byte[] key, string folder)
            : base(key, folder)
        {
        }

        /// <summary>Gets whether the gamer's storage has been made in this device.</summary>
        public bool DoesPlayerStorageExist(SignedInGamer gamer)
        {
            return Store.DirectoryExists(PlayerFolder(gamer));
        }

        /// <summary>Opens (making it if needed) the gamer's storage; key signs its checked files.</summary>
        public PlayerISOSaveDevice GetPlayerISOSaveDevice(SignedInGamer gamer, byte[] key)
        {
            return new PlayerISOSaveDevice(key, PlayerFolder(gamer));
        }

        private string PlayerFolder(SignedInGamer gamer)
        {
            return Folder + "/" + Convert.ToHexString(Encoding.UTF8.GetBytes(gamer.Gamertag));
        }
    }
}
