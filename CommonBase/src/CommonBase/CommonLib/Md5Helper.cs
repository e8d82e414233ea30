/*
 * Computes MD5 hex digests of files, strings and streams, and decrypts a Base64 payload with a
 * public key read from disk through a native RsaAlgorithm.dll export. The two file methods return
 * 32 uppercase hex characters, while the string and stream methods return lowercase ones, so
 * callers comparing digests must match the case. Missing files raise ArgumentException, but a read
 * failure in the file methods gives an empty string.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace CommonBase.CommonLib
{
    /// <summary>
    /// MD5帮助类
    /// </summary>
    public class Md5Helper
    {
        /// <summary>
        /// 解码数据
        /// </summary>
        /// <param name="encryptedDataBuff">加密数据</param>
        /// <param name="buffLen">长度</param>
        /// <param name="pemPubKeyBuff">公钥</param>
        /// <param name="outDataBuff">输出数据</param>
        /// <returns>-1表示失败</returns>
        [DllImport("RsaAlgorithm.dll", EntryPoint = "RsaPubkeyDecrypt", CallingConvention = CallingConvention.Cdecl)]
        public static extern int RsaDecrypt(byte[] encryptedDataBuff, int buffLen, byte[] pemPubKeyBuff, byte[] outDataBuff);


        /// <summary>
        /// 获取文件Md5值字符串
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>MD5字符串</returns>
        public static string GetMd5ByMd5CryptoService(string path)
        {
            // A missing file throws instead of returning the empty string that other failures
            // return.
            if (!File.Exists(path))
            {
                throw new ArgumentException(string.Format("<{0}>, 不存在", path));
            }

            string resultString = string.Empty;
            // Any exception while opening or hashing is dropped and string.Empty is returned, so
            // an empty result signals failure.
            try
            {
                // FileShare.Read lets other readers keep the file open while it is being hashed.
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                    // BitConverter gives uppercase pairs joined by dashes, such as "AB-01-…";
                    // removing the dashes leaves 32 uppercase hex characters.
                    resultString = BitConverter.ToString(md5.ComputeHash(fileStream));
                    resultString = resultString.Replace("-", "");
                    md5.Clear();
                }
            }
            catch (Exception exp)
            {
                //FileStream在未正确操作的情况下,会出现异常"该文件正由**其他程序使用"的错误
            }


            return resultString;
        }


        /// <summary>
        /// 获取文件MD5值字符串
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>MD5字符串</returns>
        public static string GetMd5ByHashAlgorithm(string path)
        {
            if (!File.Exists(path))
            {
                throw new ArgumentException(string.Format("<{0}>, 不存在", path));
            }

            // The file is fed to the hasher in 16 KB chunks, so memory use stays the same for any
            // file size.
            Int32 bufferSize = 1024 * 16;
            byte[] buffer = new byte[bufferSize];
            string resultByteString = string.Empty;
            try
            {
                Stream inputStream = System.IO.File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                HashAlgorithm hasher = new MD5CryptoServiceProvider();
                Int32 readSize = 0;
                byte[] tempBuffer = new byte[bufferSize];

                while ((readSize = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // TransformBlock adds each chunk to the running hash; tempBuffer only receives
                    // a copy of the input bytes.
                    hasher.TransformBlock(buffer, 0, readSize, tempBuffer, 0);
                }

                // A zero-length final block completes the computation, and hasher.Hash can only be
                // read after this call.
                hasher.TransformFinalBlock(buffer, 0, 0);
                resultByteString = BitConverter.ToString(hasher.Hash);

                hasher.Clear();
                hasher.Dispose();
                inputStream.Close();
                resultByteString = resultByteString.Replace("-", "");
            }
            catch (Exception exp)
            {
                //FileStream在未正确操作的情况下,会出现异常"该文件正由**其他程序使用"的错误
            }

            return resultByteString;
        }



        /// <summary>
        /// 获取字符串的32位MD5值
        /// </summary>
        /// <param name="str">加密串</param>
        /// <returns>加密结果</returns>
        public static string StrToMd5(string str)
        {
            // Null, empty and whitespace-only strings return "" rather than the hash of their
            // bytes.
            if (string.IsNullOrWhiteSpace(str)) return "";
            // The text is hashed as UTF-8, so for example "é" contributes two bytes.
            var bytes = Encoding.GetEncoding("utf-8").GetBytes(str);//转换必须与服务器编码一致
            MD5 md5 = new MD5CryptoServiceProvider();
            var md5Bytes = md5.ComputeHash(bytes);
            string md5String = "";
            for (int i = 0; i < md5Bytes.Length; i++)
            {
                // Each of the 16 hash bytes becomes two lowercase hex digits, giving 32
                // characters.
                md5String += md5Bytes[i].ToString("x2");
            }
            md5.Dispose();
            return md5String;
        }

        /// <summary>
        /// 获取流的MD5值
        /// </summary>
        /// <param name="file">流</param>
        /// <returns>MD5字符串</returns>
        public static string GetMD5HashFromStream(Stream file)
        {
            try
            {
                MD5 md5Provier = new MD5CryptoServiceProvider();
                
                // Hashes from the stream's current position to its end.
                var retVal = md5Provier.ComputeHash(file);

                // The caller's stream is closed here and cannot be used after the call.
                file.Close();
                StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                md5Provier.Dispose();
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Only the original message is kept, inside the new exception's text.
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }

        /// <summary>
        /// 用公钥解密Base64字符串
        /// </summary>
        /// <param name="str">Base64字符串</param>
        /// <returns>解密结果</returns>
        public static string StrToRsaMd5(string str)
        {
            // Null returns ""; an empty string continues and decodes to an empty byte array.
            if (str == null) return "";
            string key;
            // The key is read as text from a file named PublicKey in the application base
            // directory; if the file is missing, the exception propagates.
            using (var sr = new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PublicKey"), FileMode.Open))
            {
                using (var streamReader = new StreamReader(sr))
                {
                    key = streamReader.ReadToEnd();
                }
            }
            // The key text is passed to the native call as its ASCII bytes.
            var publicKey = Encoding.ASCII.GetBytes(key);

            //Base64字符串解码为供rsa解密的bytes
            byte[] decryptedSourceBytes = Convert.FromBase64String(str.Replace("\n", ""));

            //将供rsa解密的bytes解密为可读的字符串
            byte[] decryptedBytes = new byte[32];
            // The native call writes into a fixed 32-byte output buffer.
            int result = RsaDecrypt(decryptedSourceBytes, decryptedSourceBytes.Length, publicKey, decryptedBytes);

            // The native call reports failure with -1, which becomes an empty string.
            if (result == -1)
            {
                return "";
            }

            // All 32 bytes of the buffer are decoded as ASCII, whatever number of bytes the native
            // call wrote.
            string str1 = Encoding.ASCII.GetString(decryptedBytes);
            return str1;
        }
    }
}
