/*
 * Provides two reversible string transforms for storing text. EnCodeWriteAllText and
 * DeCodeReadeAllText are inverses: each XORs every byte with 38, so applying it twice restores the
 * bytes, as long as both sides use the same Encoding.Default. Encode and Decode pair DES with a
 * fixed key and IV and carry the ciphertext as Base64.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace BlogWriter.Core.IO
{
	public class File
	{
		public static void EnCodeWriteAllText(string filepath, string context)
		{
			byte[] bytes = Encoding.Default.GetBytes(context); 
            //遍历字节数组中每一个元素 
            int max = bytes.Length; 
            for (int i = 0; i < max; i++)
            {
                // Example: byte 65 becomes 65 ^ 38 = 103, and 103 ^ 38 gives 65 back.
                bytes[i] = Convert.ToByte(bytes[i] ^ 38); 
            }
            System.IO.File.WriteAllBytes(filepath, bytes);
		}

        public static string DeCodeReadeAllText(string filepath)
        {
            byte[] decodebytes = System.IO.File.ReadAllBytes(filepath);
            int decodemax = decodebytes.Length; 
            for (int i = 0; i < decodemax; i++)
            {
                decodebytes[i] = Convert.ToByte(decodebytes[i] ^ 38); 
            } 
            //转换回字符串 
            return Encoding.Default.GetString(decodebytes);
        }


        /// <summary>
        /// DES加密  
        /// </summary>
        public static string Encode(string data)
        {
            // Key and IV are the same 8 ASCII bytes, and DES requires an 8-byte key.
            byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes("CHANGEME");
            byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes("CHANGEME");

            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream();
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateEncryptor(byKey, byIV), CryptoStreamMode.Write);

            StreamWriter sw = new StreamWriter(cst);
            sw.Write(data);
            sw.Flush();
            // FlushFinalBlock writes the padded last block; without it the output would be
            // truncated.
            cst.FlushFinalBlock();
            sw.Flush();
            // GetBuffer can be longer than the data written, so only ms.Length bytes are encoded.
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }

        /// <summary>
        /// DES解密  
        /// </summary>
        public static string Decode(string data)
        {
            byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes("CHANGEME");
            byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes("CHANGEME");

            byte[] byEnc;
            try
            {
                byEnc = Convert.FromBase64String(data);
            }
            catch
            {
                // Only invalid Base64 yields null; a wrong key or corrupt ciphertext still throws
                // while reading.
                return null;
            }
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream(byEnc);
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateDecryptor(byKey, byIV), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cst);
            return sr.ReadToEnd();
        }
	}
}
