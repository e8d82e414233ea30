using DBService.Common;
using DBService.DBData.ModelNumber;

namespace DBService.DBData
{
    /// <summary>
    /// 当前CPS 数据库版本信息
    /// </summary>
    public class DBStructureVersion
    {
        /// <summary>
        /// 当前使用的CPS数据库结构版本
        /// </summary>
        public static string CurrentDbStructureVersion = "V2016.08.16";
    }
    /// <summary>
    /// 文件夹/块 联合结构
    /// </summary>
    public class FolderBlockStructure 
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id {  set; get; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name {  set; get; }

        /// <summary>
        /// 简体中文Name
        /// </summary>
        public string NameCn { set; get; }

        /// <summary>
        /// ParentID
        /// </summary>
        public int? ParentId { set; get; }
        /// <summary>
        /// 是文件夹还是块？
        /// </summary>
        public StructureType Type { set; get; }

        /// <summary>
        /// 类型（文件夹/块）枚举
        /// </summary>
        public enum StructureType
        {
            /// <summary>
            /// Folder is 0 and Block is 1 implicitly. Reordering or inserting members changes these
            /// numbers wherever the type is stored as a number.
            /// </summary>
            Folder,
            Block
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">名称</param>
        /// <param name="parentId">父ID</param>
        /// <param name="type">结构类型</param>
        public FolderBlockStructure(int id, string name, int? parentId, StructureType type)
        {
            // NameCn is left null by this constructor. ParentId may be null.
            Id = id;
            Name = name;
            ParentId = parentId;
            Type = type;
        }
       
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="name">名称</param>
        /// <param name="nameCn">中文名称</param>
        /// <param name="parentId">父ID</param>
        /// <param name="type">结构类型</param>
        public FolderBlockStructure(int id, string name, string nameCn,int? parentId,  StructureType type)
            : this(id, name, parentId, type)
        {
            // Runs after the four-argument constructor, so only NameCn is added here.
            NameCn = nameCn;
        }
    }
}
