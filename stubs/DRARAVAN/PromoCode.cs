// Stand-in for the absent DRARAVAN engine's PromoCode and its manager: unlock codes whose redeemed state is saved per gamer.
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;
using DRARAVAN.IO.Storage;

namespace DRARAVAN
{
    /// <summary>
    /// A promotional code: what it unlocks and whether this gamer has redeemed it.
    /// </summary>
    public class PromoCode
    {
        private readonly string _code;
        private readonly string _reward;

        private PromoCode(string code, string reward)
        {
            _code = code;
            _reward = reward;
        }

        /// <summary>Gets the code as it is shown to the gamer (the code's name).</summary>
        public string FriendlyUserCode
        {
            get { return _code; }
        }

        /// <summary>Gets what the code unlocks.</summary>
        public string Reward
        {
            get { return _reward; }
        }

        /// <summary>Gets whether the code has been redeemed.</summary>
        public bool Redeemed { get; private set; }

        /// <summary>
        /// Registers a gamer's codes and keeps their redeemed state in the gamer's save device.
        /// </summary>
        public class PromoCodeManager
        {
            private const string FileName = "promocodes.sav";

            private readonly SaveDevice _saveDevice;
            private readonly Dictionary<string, PromoCode> _codes = new Dictionary<string, PromoCode>();

            /// <param name="gamer">the gamer whose codes these are; saveDevice is that gamer's own.</param>
            public PromoCodeManager(SignedInGamer gamer, SaveDevice saveDevice)
            {
                _saveDevice = saveDevice;
            }

            /// <summary>Registers a code that can be redeemed; id is the caller's own identifier for it.</summary>
            public PromoCode RegisterCode(string code, string rewardText, object id)
            {
                PromoCode promoCode = new PromoCode(code, rewardText);
                _codes[code] = promoCode;
                return promoCode;
            }

            /// <summary>Makes a code that is only shown to the gamer (e.g. a code for another game); it is not registered.</summary>
            public PromoCode GetDisplayCode(string code, string rewardText, object id)
            {
                return new PromoCode(code, rewardText);
            }

            /// <summary>
            /// Marks the registered codes this gamer has redeemed, from the save device. Only a file whose
            /// integrity check is present and holds counts; any other counts as no code redeemed.
            /// </summary>
            public void LoadCodes()
            {
                if (!_saveDevice.FileExists(FileName))
                {
                    return;
                }
                try
                {
                    _saveDevice.Load(FileName, true, delegate(Stream stream)
                    {
                        BinaryReader reader = new BinaryReader(stream);
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            PromoCode code;
                            if (_codes.TryGetValue(reader.ReadString(), out code))
                            {
                                code.Redeemed = true;
                            }
                        }
                    });
                }
                catch (InvalidDataException)
                {
                    // A damaged or unchecked file counts as no code redeemed.
                }
                catch (EndOfStreamException)
                {
                }
            }

            /// <summary>Redeems a registered code and saves the gamer's redeemed codes.</summary>
            public void Redeem(PromoCode code)
            {
                code.Redeemed = true;
                List<string> redeemed = new List<string>();
                foreach (KeyValuePair<string, PromoCode> pair in _codes)
                {
                    if (pair.Value.Redeemed)
                    {
                        redeemed.Add(pair.Key);
                    }
                }
                _saveDevice.Save(FileName, true, true, delegate(Stream stream)
                {
                    BinaryWriter writer = new BinaryWriter(stream);
                    writer.Write(redeemed.Count);
                    foreach (string name in redeemed)
                    {
                        writer.Write(name);
                    }
                    writer.Flush();
                });
            }

            /// <summary>
            /// Redeems a code the gamer typed. Typed codes unlock paid content and there is no code service
            /// here to check them against, so every typed code is refused.
            /// </summary>
            public PromoCode Redeem(string code, out string error)
            {
                error = "Promotional codes can't be checked in this version of the game.";
                return null;
            }
        }
    }
}
