// Stand-in for the outside library ImportTrunkAirKeyCLR (the maker's trunk air-key wrapper, not in this
// tree, not served by a registry), written from its callers (056 OTARRule, 062 NrmService): GetRandomData draws the random
// factor of an OTAR key, EncryptOTARKey encrypts a key in place with it. Own scheme, not the maker's:
// the key is XORed with an HMAC-SHA256 key stream over (key type, key index, random factor, block
// number), keyed by the password the wrapper is opened with; the same call again decrypts.
// GetAirKey (callers: 045 InputPasswordMainViewModel, 062 NrmService) reads a radio's 32-byte air key out of the key file
// the wrapper is opened with. Key file (this stand-in's format): check[32] | key material (one byte or more), where
// check = HMAC-SHA256 of the material keyed by the password's 8 digits (ASCII, as the callers take it). The air key is
// HMAC-SHA256 over (radio ID, random factor) keyed by the material. Returns 0; -1 when the file can't be read or is
// too short; -2 when the password does not give the check (the callers' "file or password wrong").
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ImportTrunkAirKeyNS
{
    public class ImportTrunkAirKeyCLR
    {
        private readonly byte[] _secret;
        private readonly string _keyFilePath;
        private readonly uint _password;

        public ImportTrunkAirKeyCLR(string keyFilePath, uint password)
        {
            _secret = Encoding.UTF8.GetBytes((keyFilePath ?? string.Empty) + ":" + password);
            _keyFilePath = keyFilePath;
            _password = password;
        }

        public uint GetRandomData()
        {
            var bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToUInt32(bytes, 0);
        }

        public void EncryptOTARKey(byte[] key, byte keyType, uint randomData, int keyIndex)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            using (var hmac = new HMACSHA256(_secret))
            {
                for (int block = 0; block * 32 < key.Length; block++)
                {
                    var input = new byte[13];
                    input[0] = keyType;
                    BitConverter.GetBytes(keyIndex).CopyTo(input, 1);
                    BitConverter.GetBytes(randomData).CopyTo(input, 5);
                    BitConverter.GetBytes(block).CopyTo(input, 9);
                    var stream = hmac.ComputeHash(input);
                    for (int i = 0; i < 32 && block * 32 + i < key.Length; i++)
                    {
                        key[block * 32 + i] ^= stream[i];
                    }
                }
            }
        }

        public int GetAirKey(ref byte[] key, string radioIdHex, uint randomData)
        {
            byte[] file;
            try
            {
                file = System.IO.File.ReadAllBytes(_keyFilePath);
            }
            catch (Exception)
            {
                return -1;
            }
            if (file.Length <= 32)
            {
                return -1;
            }
            var material = new byte[file.Length - 32];
            Array.Copy(file, 32, material, 0, material.Length);
            using (var check = new HMACSHA256(Encoding.ASCII.GetBytes(_password.ToString("D8"))))
            {
                if (!check.ComputeHash(material).SequenceEqual(file.Take(32)))
                {
                    return -2;
                }
            }
            using (var hmac = new HMACSHA256(material))
            {
                key = hmac.ComputeHash(Encoding.UTF8.GetBytes((radioIdHex ?? string.Empty) + ":" + randomData));
            }
            return 0;
        }
    }
}
