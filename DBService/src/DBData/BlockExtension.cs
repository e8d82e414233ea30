/*
 * Pairs a DBBlock with where it sits in a folder list: two folder names, a sort position and a
 * path string. Every setter stores its value and then raises a change notification for its
 * property, so bound views refresh on each assignment. That includes the assignment the
 * constructor makes to DBBlock. Nothing here is checked or derived; the class only holds state for
 * other code to set and read.
 */
using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// 代表一个模块块 需要用到这一数据结构时 最好深拷贝 Block 类型并且至其中 因为这个类型可能被其他方法弄乱 导致出现很奇怪的问题 
    /// </summary>
    public class BlockExtension:XmlStudioPropertyChanged
    {
        /// <summary>
        /// 文件夹名称
        /// </summary>
        public string FirstFloderName
        {
            get
            {
                return _firstFloderName;
            }
            set
            {
                _firstFloderName = value;
                // The string passed here must match the property name exactly, so renaming the
                // property means changing this literal too; the BlockPath setter instead names its
                // property through a lambda.
                RaisePropertyChanged("FirstFloderName");
            }
        }
        public string SecondFloderName
        {
            get
            {
                return _secondFloderNamee;
            }
            set
            {
                _secondFloderNamee = value;
                RaisePropertyChanged("SecondFloderName");
            }
        }
        /// <summary>
        /// 对应的数据块
        /// </summary>
        public DBBlock DBBlock
        {
            get
            {
                return _dbBlock;
            }
            set
            {
                _dbBlock = value;
                RaisePropertyChanged("DBBlock");
            }
        }

        /// <summary>
        /// 文件夹列表中的排序索引
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
            }
        }

        public string BlockPath
        {
            set
            {
                _blockPath = value;
                RaisePropertyChanged(()=>BlockPath);

            }
            get
            {
                return _blockPath;
            }
        }

        /// <summary>
        /// Only DBBlock is set here; the folder names and BlockPath start as null and Index as 0
        /// until a caller assigns them.
        /// </summary>
        public BlockExtension(DBBlock block)
        {
            DBBlock = block;
        }


       

        private DBBlock _dbBlock;

        private int _index;

        private string _blockPath ;

        private string _firstFloderName;

        private string _secondFloderNamee;
        
        
    }
}
