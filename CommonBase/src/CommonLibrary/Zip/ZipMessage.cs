/*
 * Holds fixed message strings that ZipHelper stores in ZipResult.Msg. Each getter returns text
 * equal to its property name, so callers can compare Msg against these properties.
 */
namespace CommonLibrary.Zip
{
    /// <summary>
    /// Zip返回消息
    /// </summary>
    public class ZipMessage
    {

        /// <summary>
        /// 找不到要解压的ZIP文件
        /// </summary>
        public static string NotFoundZipFile
        {
            get
            {
                // UnZipFile sets this when the archive path does not exist.
                return "NotFoundZipFile";
            }
        }
        /// <summary>
        /// 文件夹不能为空
        /// </summary>
        public static string FolderCantBeNull
        {
            get
            {
                return "FolderCantBeNull";
            }
        }

        /// <summary>
        /// 解压文件出错
        /// </summary>
        public static string UnZipFileError
        {
            get
            {
                return "UnZipFileError";
            }
        }
        /// <summary>
        /// 要压缩的文件夹未被发现
        /// </summary>
        public static string NotFoundFolder
        {
            get
            {
                // Both folder-zipping methods set this when the source directory is missing after
                // its trailing backslashes are trimmed.
                return "NotFoundFolder";
            }
        }

        /// <summary>
        /// 压缩文件时发生错误
        /// </summary>
        public static string ZipError
        {
            get
            {
                return "ZipError";
            }
        }
    }
}
