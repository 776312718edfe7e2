// Stand-in for the absent DRARAVAN engine's SaveDevice: named files in a store, written plain (raw) or framed with a checksum and compression.
using System;
using System.IO;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;

namespace DRARAVAN.IO.Storage
{
    /// <summary>
    /// Reads or writes the stream of an open file.
    /// </summary>
    public delegate void FileAction(Stream stream);

    /// <summary>
    /// A place to keep named files: a folder of the user's isolated storage (see IsolatedStorageSaveDevice).
    /// SaveRaw/LoadRaw give the file's own stream. Save/Load frame the data: a header, the data (deflated
    /// when compressed), and, when checked, an HMAC-SHA256 of the data under the device's key, so a damaged
    /// file, or one from another device, makes Load throw.
    /// </summary>
    public class SaveDevice : IDisposable
    {
        private static readonly byte[] Magic = { (byte)'D', (byte)'S', (byte)'A', (byte)'V' };
        private const int HeaderLength = 10;
        private const int CheckLength = 32;

        private readonly byte[] _key;
        private readonly object _sync = new object();
        private readonly IsolatedStorageFile _store;
        private readonly string _folder;

        /// <summary>Opens the device on the folder of the user's isolated storage, making the folder if needed.</summary>
        internal SaveDevice(byte[] key, string folder)
        {
            _key = key;
            _folder = folder;
            _store = IsolatedStorageFile.GetUserStoreForApplication();
            _store.CreateDirectory(folder);
        }

        /// <summary>Gets the device's folder in the store.</summary>
        internal string Folder
        {
            get { return _folder; }
        }

        /// <summary>Gets the user's isolated storage the device is in.</summary>
        internal IsolatedStorageFile Store
        {
            get { return _store; }
        }

        /// <summary>Writes a file through action; checked adds the integrity check, compressed deflates the data.</summary>
        public void Save(string fileName, bool checkIntegrity, bool compress, FileAction action)
        {
            MemoryStream buffer = new MemoryStream();
            if (compress)
            {
                using (DeflateStream deflate = new DeflateStream(buffer, CompressionLevel.Optimal, true))
                {
                    action(deflate);
                }
            }
            else
            {
                action(buffer);
            }
            byte[] data = buffer.ToArray();

            MemoryStream file = new MemoryStream();
            file.Write(Magic, 0, Magic.Length);
            file.WriteByte(checkIntegrity ? (byte)1 : (byte)0);
            file.WriteByte(compress ? (byte)1 : (byte)0);
            file.Write(BitConverter.GetBytes(data.Length), 0, 4);
            file.Write(data, 0, data.Length);
            if (checkIntegrity)
            {
                byte[] check = HMACSHA256.HashData(_key, data);
                file.Write(check, 0, check.Length);
            }
            WriteAll(fileName, file.ToArray());
        }

        /// <summary>Reads a file written by Save; throws FileNotFoundException or InvalidDataException when missing or damaged.</summary>
        public void Load(string fileName, FileAction action)
        {
            Load(fileName, false, action);
        }

        /// <summary>As Load; requireIntegrity: a file written without the integrity check counts as damaged too.</summary>
        internal void Load(string fileName, bool requireIntegrity, FileAction action)
        {
            byte[] file = ReadAll(fileName);
            if (file.Length < HeaderLength || file[0] != Magic[0] || file[1] != Magic[1] || file[2] != Magic[2] || file[3] != Magic[3])
            {
                throw new InvalidDataException(fileName + " is not a saved file.");
            }
            bool checkIntegrity = file[4] == 1;
            bool compressed = file[5] == 1;
            int length = BitConverter.ToInt32(file, 6);
            if ((requireIntegrity && !checkIntegrity) || length < 0 || file.Length != HeaderLength + length + (checkIntegrity ? CheckLength : 0))
            {
                throw new InvalidDataException(fileName + " is damaged.");
            }
            if (checkIntegrity)
            {
                byte[] check = HMACSHA256.HashData(_key, new ReadOnlySpan<byte>(file, HeaderLength, length));
                if (!CryptographicOperations.FixedTimeEquals(check, new ReadOnlySpan<byte>(file, HeaderLength + length, CheckLength)))
                {
                    throw new InvalidDataException(fileName + " is damaged.");
                }
            }
            Stream data = new MemoryStream(file, HeaderLength, length, false);
            if (compressed)
            {
                data = new DeflateStream(data, CompressionMode.Decompress);
            }
            using (data)
            {
                action(data);
            }
        }

        /// <summary>Writes a file as it is, through action.</summary>
        public void SaveRaw(string fileName, FileAction action)
        {
            MemoryStream buffer = new MemoryStream();
            action(buffer);
            WriteAll(fileName, buffer.ToArray());
        }

        /// <summary>Reads a file as it is, through action; throws FileNotFoundException when missing.</summary>
        public void LoadRaw(string fileName, FileAction action)
        {
            using (MemoryStream stream = new MemoryStream(ReadAll(fileName), false))
            {
                action(stream);
            }
        }

        /// <summary>Gets whether the file exists.</summary>
        public bool FileExists(string fileName)
        {
            lock (_sync)
            {
                return _store.FileExists(PathOf(fileName));
            }
        }

        /// <summary>Deletes the file if it exists.</summary>
        public void Delete(string fileName)
        {
            lock (_sync)
            {
                if (_store.FileExists(PathOf(fileName)))
                {
                    _store.DeleteFile(PathOf(fileName));
                }
            }
        }

        /// <summary>Commits written files. Every Save writes and closes its file, so nothing is left pending.</summary>
        public void Flush()
        {
        }

        /// <summary>Closes the device.</summary>
        public void Dispose()
        {
            _store.Dispose();
        }

        private string PathOf(string fileName)
        {
            return _folder + "/" + fileName;
        }

        private byte[] ReadAll(string fileName)
        {
            lock (_sync)
            {
                if (!_store.FileExists(PathOf(fileName)))
                {
                    throw new FileNotFoundException(fileName + " does not exist.", fileName);
                }
                using (Stream stream = _store.OpenFile(PathOf(fileName), FileMode.Open, FileAccess.Read))
                {
                    MemoryStream copy = new MemoryStream();
                    stream.CopyTo(copy);
                    return copy.ToArray();
                }
            }
        }

        private void WriteAll(string fileName, byte[] contents)
        {
            lock (_sync)
            {
                using (Stream stream = _store.OpenFile(PathOf(fileName), FileMode.Create, FileAccess.Write))
                {
                    stream.Write(contents, 0, contents.Length);
                }
            }
        }
    }
}
