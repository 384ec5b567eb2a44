// Stands in for OpenTool.Crypto (not served): the SM4 symmetric cipher (CBC) that 002 uses to decrypt the backend's
// "data" field, handing the cipher work to BouncyCastle.Cryptography's SM4 engine.
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace OpenTool.Crypto.Enum
{
    public enum Padding
    {
        PKCS7
    }
}

namespace OpenTool.Crypto.Symmetric
{
    public class SM4
    {
        private readonly byte[] _key;
        private readonly byte[] _iv;

        public SM4(string key, string iv, Enum.Padding padding)
        {
            _key = Encoding.UTF8.GetBytes(key);
            _iv = Encoding.UTF8.GetBytes(iv);
        }

        public string DecryptFromBase64(string data)
        {
            var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new SM4Engine()), new Pkcs7Padding());
            cipher.Init(false, new ParametersWithIV(new KeyParameter(_key), _iv));
            return Encoding.UTF8.GetString(cipher.DoFinal(Convert.FromBase64String(data)));
        }
    }
}
