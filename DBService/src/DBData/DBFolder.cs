/*
 * Models one folder node in a tree: scalar properties that raise change notifications, plus
 * observable collections of child folders, files, blocks and products that bound views can watch.
 * The Add, Remove and Clear helpers only edit those collections, and nothing here links them to
 * each other or to the Blocks lists inside DBFile objects. Copy transfers only the folder's own
 * scalar fields.
 */
#region

using System.Collections.ObjectModel;
using DBService.Common;

#endregion

namespace DBService.DBData
{
    /// <summary>
    /// The collections are readonly fields, so each instance is fixed for the folder's lifetime and
    /// only its contents change.
    /// </summary>
    public class DBFolder : XmlStudioPropertyChanged
    {
        private int _folderId;
        private int _subFolder;
        private string _name;
        private int _index;

        /// <summary>
        /// 该文件夹的子文件夹集合
        /// </summary>
        public readonly ObservableCollection<DBFolder> ChildFolders = new ObservableCollection<DBFolder>();
        /// <summary>
        /// 该文件夹下所有的文件
        /// </summary>
        public readonly ObservableCollection<DBFile> Files = new ObservableCollection<DBFile>();
        /// <summary>
        /// 该文件夹的子类型
        /// </summary>
        public readonly ObservableCollection<DBBlock> Blocks = new ObservableCollection<DBBlock>();
        /// <summary>
        /// 该文件夹可以导出的产品
        /// </summary>
        public readonly ObservableCollection<DBProduct> Products = new ObservableCollection<DBProduct>();
      
        /// <summary>
        /// 文件夹ID
        /// </summary>
        public int FolderId
        {
            get
            {
                return _folderId;
            }
            set
            {
                _folderId = value;
                RaisePropertyChanged("FolderId");

            }
        }

        /// <summary>
        /// 是否是子文件夹
        /// </summary>
        public int SubFolder
        {
            get
            {
                return _subFolder;
            }
            set
            {
                _subFolder = value;
                RaisePropertyChanged("SubFolder");
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// 序号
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

        /// <summary>
        /// 向该文件夹添加一个产品
        /// </summary>
        /// <param name="dbProduct"></param>
        public void AddProduct(DBProduct dbProduct)
        {
            // Adds without checking for duplicates, so the same product can appear more than once.
            Products.Add(dbProduct);
        }

        /// <summary>
        /// 移除文件夹中的产品
        /// </summary>
        /// <param name="productId"></param>
        public void RemoveProduct(int productId)
        {
            // Removes only the first product whose ProductId matches and breaks right after
            // Remove, so enumeration does not go on over the changed collection. An unknown Id is
            // ignored.
            foreach (var product in Products)
            {
                if (product.ProductId == productId)
                {
                    Products.Remove(product);
                    break;
                }
            }
        }

        /// <summary>
        /// 清除文件夹中的所有产品
        /// </summary>
        public void ClearProduct()
        {
            // Empties the collection; ObservableCollection raises a single Reset notification for
            // Clear.
            Products.Clear();
        }

        /// <summary>
        /// 向该文件夹添加一个文件
        /// </summary>
        /// <param name="dbFile"></param>
        public void AddFile(DBFile dbFile)
        {
            Files.Add(dbFile);
        }

        /// <summary>
        /// 移除文件夹中的文件
        /// </summary>
        /// <param name="fileId"></param>
        public void RemoveFile(int fileId)
        {
            // Uses the same first-match removal keyed on FileId, so any later file with the same
            // Id stays in the list.
            foreach (var file in Files)
            {
                if (file.FileId == fileId)
                {
                    Files.Remove(file);
                    break;
                }
            }
        }

        /// <summary>
        /// 清除该文件夹的所有文件
        /// </summary>
        public void ClearFile()
        {
            Files.Clear();
        }

        /// <summary>
        /// 向该文件夹添加一个BLOCK
        /// </summary>
        /// <param name="dbBlock"></param>
        public void AddBlock(DBBlock dbBlock)
        {
            Blocks.Add(dbBlock);
        }

        /// <summary>
        /// 移除文件夹中的Block
        /// </summary>
        /// <param name="blockId"></param>
        public void RemoveBlock(int blockId)
        {
            // Matches on BlockId, whereas DBFile.RemoveBlock matches on Id; only the first match
            // is removed.
            foreach (var block in Blocks)
            {
                if (block.BlockId == blockId)
                {
                    Blocks.Remove(block);
                    break;
                }
            }
        }

        /// <summary>
        /// 清除该文件夹的所有Block
        /// </summary>
        public void ClearBlock()
        {
            Blocks.Clear();
        }


        /// <summary>
        /// 拷贝文件夹
        /// </summary>
        /// <param name="dbFolder"></param>
        public void Copy(DBFolder dbFolder)
        {
            // A null source is ignored and leaves this folder unchanged.
            if (dbFolder == null)
            {
                return;
            }

            // Only the four scalars are copied, each raising a change notification. This folder's
            // ChildFolders, Files, Blocks and Products keep their current contents.
            FolderId = dbFolder.FolderId;
            SubFolder = dbFolder.SubFolder;
            Name = dbFolder.Name;
            Index = dbFolder.Index;
        }

    }
}
