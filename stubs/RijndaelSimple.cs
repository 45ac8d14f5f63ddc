// Stand-in for RijndaelSimple of the maker's crypto library (Quatevia.Outils.Crypto), which no registry
// serves. It decrypts for real with the framework's AES (Rijndael, 128-bit block, CBC): the text is the
// Base64 of the ciphertext, the key is the SHA-256 of the key string and the IV the MD5 of it (UTF-8).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Quatevia.Outils.Crypto
{
    public class RijndaelSimple
    {
        public string decrypterChaine(string cle, string chaineCryptee)
        {
            byte[] octetsCle = Encoding.UTF8.GetBytes(cle);
            byte[] crypte = Convert.FromBase64String(chaineCryptee);
            using (Rijndael rijndael = Rijndael.Create())
            using (SHA256 sha256 = SHA256.Create())
            using (MD5 md5 = MD5.Create())
            using (ICryptoTransform decrypteur = rijndael.CreateDecryptor(sha256.ComputeHash(octetsCle), md5.ComputeHash(octetsCle)))
            {
                return Encoding.UTF8.GetString(decrypteur.TransformFinalBlock(crypte, 0, crypte.Length));
            }
        }
    }
}
