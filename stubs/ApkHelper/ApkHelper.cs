// Stand-in for the outside library ApkHelper (not in this tree, not served by a registry), written
// from its caller (048 ImportAPHAPK): GetApkInfo reads an Android package (a zip) and gives its
// package name, from the binary AndroidManifest.xml, and the SHA-1 thumbprint of its signing
// certificate, from the PKCS#7 signature block in META-INF. Null when the file is no such package.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Text;

namespace ApkHelper
{
    public class ApkModel
    {
        public string AppPackageName { get; set; }

        public string CertInfo { get; set; }
    }

    public class ApkHelper
    {
        private static readonly ApkHelper _instance = new ApkHelper();

        public static ApkHelper Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// withCertificate false leaves CertInfo null.
        /// </summary>
        public ApkModel GetApkInfo(string apkPath, bool withCertificate)
        {
            try
            {
                using (var zip = ZipFile.OpenRead(apkPath))
                {
                    var manifest = zip.GetEntry("AndroidManifest.xml");
                    if (manifest == null)
                    {
                        return null;
                    }
                    var model = new ApkModel { AppPackageName = ReadPackageName(ReadAll(manifest)) };
                    if (withCertificate)
                    {
                        var block = zip.Entries.FirstOrDefault(x => x.FullName.StartsWith("META-INF/", StringComparison.OrdinalIgnoreCase)
                            && (x.Name.EndsWith(".RSA", StringComparison.OrdinalIgnoreCase) || x.Name.EndsWith(".DSA", StringComparison.OrdinalIgnoreCase)
                                || x.Name.EndsWith(".EC", StringComparison.OrdinalIgnoreCase)));
                        if (block != null)
                        {
                            var cms = new SignedCms();
                            cms.Decode(ReadAll(block));
                            var cert = cms.SignerInfos.Count > 0 ? cms.SignerInfos[0].Certificate : cms.Certificates.Cast<System.Security.Cryptography.X509Certificates.X509Certificate2>().FirstOrDefault();
                            model.CertInfo = cert == null ? null : cert.Thumbprint;
                        }
                    }
                    return model;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static byte[] ReadAll(ZipArchiveEntry entry)
        {
            using (var stream = entry.Open())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// The "package" attribute of the manifest element in Android's binary XML: a string pool
        /// chunk (0x0001), then element chunks (0x0102) whose attributes name strings of the pool.
        /// </summary>
        private static string ReadPackageName(byte[] axml)
        {
            string[] strings = null;
            int offset = BitConverter.ToUInt16(axml, 2);
            while (offset + 8 <= axml.Length)
            {
                int type = BitConverter.ToUInt16(axml, offset);
                int headerSize = BitConverter.ToUInt16(axml, offset + 2);
                int size = BitConverter.ToInt32(axml, offset + 4);
                if (type == 0x0001)
                {
                    strings = ReadStringPool(axml, offset);
                }
                else if (type == 0x0102 && strings != null && strings[BitConverter.ToInt32(axml, offset + 20)] == "manifest")
                {
                    int attributeStart = BitConverter.ToUInt16(axml, offset + 24);
                    int attributeSize = BitConverter.ToUInt16(axml, offset + 26);
                    int attributeCount = BitConverter.ToUInt16(axml, offset + 28);
                    for (int i = 0; i < attributeCount; i++)
                    {
                        int at = offset + headerSize + attributeStart + i * attributeSize;
                        if (strings[BitConverter.ToInt32(axml, at + 4)] == "package")
                        {
                            int raw = BitConverter.ToInt32(axml, at + 8);
                            return raw >= 0 ? strings[raw] : strings[BitConverter.ToInt32(axml, at + 16)];
                        }
                    }
                    return null;
                }
                if (size <= 0)
                {
                    break;
                }
                offset += size;
            }
            return null;
        }

        private static string[] ReadStringPool(byte[] data, int chunk)
        {
            int headerSize = BitConverter.ToUInt16(data, chunk + 2);
            int count = BitConverter.ToInt32(data, chunk + 8);
            bool utf8 = (BitConverter.ToInt32(data, chunk + 16) & 0x100) != 0;
            int stringsStart = BitConverter.ToInt32(data, chunk + 20);
            var result = new string[count];
            for (int i = 0; i < count; i++)
            {
                int at = chunk + stringsStart + BitConverter.ToInt32(data, chunk + headerSize + i * 4);
                if (utf8)
                {
                    at += (data[at] & 0x80) != 0 ? 2 : 1;
                    int length = data[at] & 0x7F;
                    if ((data[at] & 0x80) != 0)
                    {
                        length = (length << 8) | data[at + 1];
                        at++;
                    }
                    result[i] = Encoding.UTF8.GetString(data, at + 1, length);
                }
                else
                {
                    int length = BitConverter.ToUInt16(data, at);
                    if ((length & 0x8000) != 0)
                    {
                        length = ((length & 0x7FFF) << 16) | BitConverter.ToUInt16(data, at + 2);
                        at += 2;
                    }
                    result[i] = Encoding.Unicode.GetString(data, at + 2, length * 2);
                }
            }
            return result;
        }
    }
}
