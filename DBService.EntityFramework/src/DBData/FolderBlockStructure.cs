/*
 * A tree node for a folder-or-block hierarchy, with an id, a name, an optional second name, a
 * nullable parent id and a kind. Nodes link to their parent only through the ParentId value; there
 * is no child list or object reference.
 */
using System;

namespace DBService.DBData
{
    /// <summary>
    /// 类别 - 文件夹、块
    /// </summary>
    public class FolderBlockStructure
    {
        #region fields
        private int _id;
        private string _name;
        private string _nameCn;
        private Nullable<int> _parentId;
        private StructureType _type;
        #endregion

        #region constructor
        /// <summary>
        /// ParentId can be null. NameCn is left null by this constructor.
        /// </summary>
        public FolderBlockStructure(int id, string name, Nullable<int> parentId, StructureType type)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
            Type = type;
        }

        /// <summary>
        /// Delegates to the four-argument constructor first, then sets NameCn, so every other field
        /// is assigned before NameCn.
        /// </summary>
        public FolderBlockStructure(int id, string name, string nameCn, Nullable<int> parentId, StructureType type)
            : this(id,name,parentId,type)
        {
            NameCn = nameCn;
        }
        #endregion

        #region properties
        public int Id 
        {
            get => _id; 
            set => _id = value;
        }
        public string Name 
        {
            get => _name; 
            set => _name = value;
        }
        public string NameCn 
        {
            get => _nameCn; 
            set => _nameCn = value;
        }
        public Nullable<int> ParentId 
        {
            get => _parentId; 
            set => _parentId = value;
        }
        public StructureType Type 
        {
            get => _type; 
            set => _type = value;
        }
        #endregion

        /// <summary>
        /// Members take the implicit values Folder = 0 and Block = 1, so reordering them changes
        /// any stored numbers.
        /// </summary>
        public enum StructureType
        {
            Folder,
            Block
        }
    }
}
