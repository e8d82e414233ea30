namespace WELRITO.FileInformationReadService
{
    using System.Collections.Generic;
    using NPOI.SS.UserModel;

    using WELRITO.FileDataDefine;

    /// <summary>
    /// 文件内容读取的接口
    /// </summary>
    public interface IFileInformationReader
    {
        /// <summary>
        /// 获取文件内容信息
        /// </summary>
        /// <returns>文件内容相关信息</returns>
        FileInformation GetFileInformation(string filePath, ref IList<ISheet> sheets);
    }
}
