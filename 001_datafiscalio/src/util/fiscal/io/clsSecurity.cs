using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace util.fiscal.io
{
    /// <summary>
    /// Symmetric encryption of the stored connection data: AES-256 with a random IV, the text
    /// given as Base64 of IV and cipher. The key is derived from the library's pass phrase, and
    /// with pMachineKey also from this machine's fingerprint, so only this machine reads it back.
    /// </summary>
    public class clsSecurity
    {
        private const string PASS_PHRASE = "data.fiscal.io#ZalnolixConStr";
        private static readonly byte[] SALT = Encoding.UTF8.GetBytes("data.fiscal.io.salt");

        private byte[] funcGetKey(bool pMachineKey)
        {
            var varPhrase = PASS_PHRASE + (pMachineKey ? clsFingerPrint.Value() : string.Empty);
            using (var varDerive = new Rfc2898DeriveBytes(varPhrase, SALT, 10000))
            {
                return varDerive.GetBytes(32);
            }
        }

        /// <summary>
        /// Empty text stays empty.
        /// </summary>
        public string funcEncryptTextSymetric(string pText, bool pMachineKey)
        {
            if (string.IsNullOrEmpty(pText))
            {
                return pText;
            }
            using (var varAes = Aes.Create())
            {
                varAes.Key = funcGetKey(pMachineKey);
                varAes.GenerateIV();
                using (var varStream = new MemoryStream())
                {
                    varStream.Write(varAes.IV, 0, varAes.IV.Length);
                    using (var varCrypto = new CryptoStream(varStream, varAes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var varBytes = Encoding.UTF8.GetBytes(pText);
                        varCrypto.Write(varBytes, 0, varBytes.Length);
                    }
                    return Convert.ToBase64String(varStream.ToArray());
                }
            }
        }

        /// <summary>
        /// Empty text stays empty; text that was not encrypted with the same key throws.
        /// </summary>
        public string funcDecryptSymetric(string pText, bool pMachineKey)
        {
            if (string.IsNullOrEmpty(pText))
            {
                return pText;
            }
            var varData = Convert.FromBase64String(pText);
            using (var varAes = Aes.Create())
            {
                varAes.Key = funcGetKey(pMachineKey);
                var varIV = new byte[varAes.BlockSize / 8];
                if (varData.Length <= varIV.Length)
                {
                    throw new CryptographicException("Texto cifrado inválido.");
                }
                Array.Copy(varData, varIV, varIV.Length);
                varAes.IV = varIV;
                using (var varDecryptor = varAes.CreateDecryptor())
                {
                    var varPlain = varDecryptor.TransformFinalBlock(varData, varIV.Length, varData.Length - varIV.Length);
                    return Encoding.UTF8.GetString(varPlain);
                }
            }
        }
    }
}
