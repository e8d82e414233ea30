using WELRITO.FileDataDefine;
using NPOI.SS.UserModel;
using System.Collections.Generic;

namespace WELRITO.FileDataReadService
{
    /// <summary>
    /// 各版本<see cref="FileDataReaderBase"/>继承自基类，实现抽象方<see cref="GetFileData"/>
    /// </summary>
    public abstract class FileDataReaderBase
    {
        /// <summary>
        /// 获取文件数据
        /// </summary>
        /// <returns></returns>
        public abstract FileData GetFileData(string filePath, IList<ISheet> sheets);
        /// <summary>
        /// 支持文件类型参数
        /// </summary>
        public FileInformation SuportFileInformation { get; set; }
    }
}
