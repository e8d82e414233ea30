/*
 * Holds a product's identity, names and description together with its Files and Notes collections,
 * and each scalar setter raises PropertyChanged. CopyProduct fills this product from another by
 * building new file and note objects. GetBlocks and GetParams flatten the blocks or params of
 * every file into new collections. GetProductSize and GetProductMaxSize add up per-file sizes,
 * with -1 meaning some file reported a negative size. ProductSize and ProductMaxSize recompute
 * those sums as text on every read, so ReflashProductSize is what prompts bound views to read them
 * again after files change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DBService.DBData
{
    using Common;
    using System.Linq.Expressions;
    public class DBProduct : XmlStudioPropertyChanged
    {
        #region Private Variable

        private int _productId;
        private int _id;
        private string _nameEn;
        private string _nameCn;
        private int _productType;
        private string _description;
        private int _folderIndex;
        private string _productSize;
        private string _productMaxSize;

        #endregion

        #region Public

        /// <summary>
        ///     Copy Product
        /// </summary>
        /// <param name="sourceProduct">source product</param>
        public void CopyProduct(DBProduct sourceProduct)
        {
            // No null check is made, so sourceProduct must be non-null. FolderIndex is not copied.
            ProductId = sourceProduct.ProductId;
            Id = sourceProduct.Id;
            NameEn = sourceProduct.NameEn;
            NameCn = sourceProduct.NameCn;
            ProductType = sourceProduct.ProductType;
            Description = sourceProduct.Description;
            // Files and Notes are readonly and are not cleared first, so copies are appended after
            // any existing entries, and copying twice leaves each file and note duplicated. Each
            // copy is a new object filled by CopyFile or CopyNote.
            foreach (DBFile file in sourceProduct.Files)
            {
                DBFile dbFile = new DBFile();
                dbFile.CopyFile(file);
                Files.Add(dbFile);
            }
            foreach (DBNote note in sourceProduct.Notes)
            {
                DBNote dbNote = new DBNote();
                dbNote.CopyNote(note);
                Notes.Add(dbNote);
            }
        }


        /// <summary>
        ///     Add file
        /// </summary>
        /// <param name="dbFile">file</param>
        public void AddFile(DBFile dbFile)
        {
            Files.Add(dbFile);
        }

        /// <summary>
        ///     Remove file
        /// </summary>
        /// <param name="fileId">file id</param>
        public void RemoveFile(int fileId)
        {
            // Matches files by Id and removes only the first match. The break ends the enumeration
            // before the changed collection is read again, which would throw
            // InvalidOperationException.
            foreach (DBFile file in Files)
            {
                if (file.Id == fileId)
                {
                    Files.Remove(file);
                    break;
                }
            }
        }

        /// <summary>
        ///     Clear Files
        /// </summary>
        public void ClearFiles()
        {
            Files.Clear();
        }

        /// <summary>
        ///     Add Note
        /// </summary>
        /// <param name="dbNote">note</param>
        public void AddNote(DBNote dbNote)
        {
            Notes.Add(dbNote);
        }

        /// <summary>
        ///     Remove Note
        /// </summary>
        /// <param name="dbNoteId">note id</param>
        public void RemoveNote(int dbNoteId)
        {
            // Only the first note with the NoteId is removed; no match leaves Notes unchanged.
            foreach (DBNote note in Notes)
            {
                if (note.NoteId == dbNoteId)
                {
                    Notes.Remove(note);
                    break;
                }
            }
        }

        /// <summary>
        ///     Clear Notes
        /// </summary>
        public void ClearNotes()
        {
            Notes.Clear();
        }

        /// <summary>
        ///     Get Blocks
        /// </summary>
        /// <returns>Blocks</returns>
        public ObservableCollection<DBBlock> GetBlocks()
        {
            ObservableCollection<DBBlock> blocks = new ObservableCollection<DBBlock>();
            // Files are taken in ProductIndex order, and OrderBy is stable, so files with equal
            // ProductIndex keep their order in Files. Null blocks are skipped.
            foreach (DBFile dbFile in Files.OrderBy(x => x.ProductIndex))
            {
                if (dbFile != null)
                {
                    foreach (DBBlock block in dbFile.Blocks)
                    {
                        if (block != null)
                        {
                            blocks.Add(block);
                        }
                    }
                }
            }
            return blocks;
        }

        /// <summary>
        ///     Get Params
        /// </summary>
        /// <returns>Params</returns>
        public ObservableCollection<DBParam> GetParams()
        {
            ObservableCollection<DBParam> dbParams = new ObservableCollection<DBParam>();
            // Unlike GetBlocks, files are taken in collection order. Null files and null params
            // are skipped, and the returned collection holds the same param objects.
            foreach (DBFile file in Files)
            {
                if (file == null) continue;
                foreach (DBParam param in file.GetParams())
                {
                    if (param != null)
                    {
                        dbParams.Add(param);
                    }
                }
            }
            return dbParams;
        }

        public void ReflashProductSize()
        {
            // ProductSize and ProductMaxSize compute their text on each read, so raising a change
            // for each of them is what makes bound views read the new sizes.
            this.RaisePropertyChanged(() => ProductSize);
            this.RaisePropertyChanged(() => ProductMaxSize);
        }

        public int GetProductSize()
        {
            int totalSize = 0;
            foreach (DBFile dbFile in Files)
            {
                int fileSize = dbFile.GetFileSize();
                // A negative file size stops the sum at once and returns -1: sizes 10 and 20 give
                // 30, while 10, -1 and 20 give -1. No files gives 0.
                if (fileSize < 0)
                {
                    return -1;
                }
                totalSize += fileSize;
            }
            return totalSize;
        }

        public int GetProductMaxSize()
        {
            int maxSize = 0;
            foreach (DBFile dbFile in Files)
            {
                // Same rule as GetProductSize, applied to each file's maximum size.
                int fileSize = dbFile.GetFileMaxSize();
                if (fileSize < 0)
                {
                    return -1;
                }
                maxSize += fileSize;
            }
            return maxSize;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Product Id In DB
        /// </summary>
        public int ProductId
        {
            get { return _productId; }
            set {
                _productId = value;
                RaisePropertyChanged("ProductId");
            }
        }

        /// <summary>
        ///     Product Id in .cs
        /// </summary>
        public int Id
        {
            get { return _id; }
            set {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        ///     Product En Name
        /// </summary>
        public string NameEn
        {
            get { return _nameEn; }
            set {
                _nameEn = value;
                RaisePropertyChanged("NameEn");
            }
        }

        /// <summary>
        ///     Product Cn Name
        /// </summary>
        public string NameCn
        {
            get { return _nameCn; }
            set {
                _nameCn = value;
                RaisePropertyChanged("NameCn");
            }
        }

        /// <summary>
        ///     Product Type
        /// </summary>
        public int ProductType
        {
            get { return _productType; }
            set {
                _productType = value;
                RaisePropertyChanged("ProductType");
            }
        }

        /// <summary>
        ///     Description
        /// </summary>
        public string Description
        {
            get { return _description; }
            set {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        ///     In the schema is the text position
        /// </summary>
        public int FolderIndex
        {
            get { return _folderIndex; }
            set {
                _folderIndex = value;
                RaisePropertyChanged("FolderIndex");
            }
        }

        public string ProductSize
        {
            get
            {
                int totalSize = GetProductSize();
                // A -1 total from GetProductSize is shown as an empty string rather than a number.
                if (totalSize>=0)
                    return totalSize.ToString();
                return string.Empty;
            }
            private set
            {
                _productSize = value;
                this.RaisePropertyChanged(() =>  _productSize);
            }
        }

        public string ProductMaxSize {
            get
            {
                int totalSize = GetProductMaxSize();
                // A -1 from GetProductMaxSize likewise becomes an empty string.
                if (totalSize >= 0)
                    return totalSize.ToString();
                return string.Empty;
            }
            private set
            {
                _productMaxSize = value;
                this.RaisePropertyChanged(() => _productMaxSize);
            }
        }

        /// <summary>
        ///     Files
        /// </summary>
        public readonly ObservableCollection<DBFile> Files = new ObservableCollection<DBFile>();

        /// <summary>
        ///     Describe the notes of product
        /// </summary>
        public readonly ObservableCollection<DBNote> Notes = new ObservableCollection<DBNote>();

        #endregion
    }
}
