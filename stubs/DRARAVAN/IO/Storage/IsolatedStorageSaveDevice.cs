// Stand-in for the absent DRARAVAN engine's IsolatedStorageSaveDevice: a save device in a folder of the user's isolated storage, one folder per key.
using System;
using System.IO;
using System.IO.IsolatedStorage;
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
        private readonly IsolatedStorageFile _store;
        private readonly string _folder;

        public IsolatedStorageSaveDevice(byte[] key)
            : this(key, Convert.ToHexString(key))
        {
        }

        internal IsolatedStorageSaveDevice(byte[] key, string folder)
            : base(key)
        {
            _folder = folder;
            _store = IsolatedStorageFile.GetUserStoreForApplication();
            _store.CreateDirectory(_folder);
        }

        /// <summary>Gets whether the gamer's storage has been made in this device.</summary>
        public bool DoesPlayerStorageExist(SignedInGamer gamer)
        {
            return _store.DirectoryExists(PlayerFolder(gamer));
        }

        /// <summary>Opens (making it if needed) the gamer's storage; key signs its checked files.</summary>
        public PlayerISOSaveDevice GetPlayerISOSaveDevice(SignedInGamer gamer, byte[] key)
        {
            return new PlayerISOSaveDevice(key, PlayerFolder(gamer));
        }

        public override void Dispose()
        {
            _store.Dispose();
        }

        protected override bool StoreFileExists(string fileName)
        {
            return _store.FileExists(PathOf(fileName));
        }

        protected override void StoreDelete(string fileName)
        {
            _store.DeleteFile(PathOf(fileName));
        }

        protected override Stream StoreOpenRead(string fileName)
        {
            return _store.OpenFile(PathOf(fileName), FileMode.Open, FileAccess.Read);
        }

        protected override Stream StoreCreate(string fileName)
        {
            return _store.OpenFile(PathOf(fileName), FileMode.Create, FileAccess.Write);
        }

        private string PlayerFolder(SignedInGamer gamer)
        {
            return _folder + "/" + Convert.ToHexString(Encoding.UTF8.GetBytes(gamer.Gamertag));
        }

        private string PathOf(string fileName)
        {
            return _folder + "/" + fileName;
        }
    }
}
