/*
 * Holds one product as a bindable record: each scalar setter raises a change notification, and the
 * product owns collections of files and notes. CopyProduct fills this instance from another
 * product, building new file and note objects through their own copy methods, while the add,
 * remove and clear methods edit the collections in place. GetBlocks and GetParams flatten the
 * files' children into fresh collections. The size methods sum per-file sizes with -1 meaning the
 * total cannot be computed, and the string size properties recompute on each read, so
 * ReflashProductSize must be called after files change for bound views to refresh.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using DBService.Common;

namespace DBService.DBData
{
    public class DBProduct : XmlStudioPropertyChanged
    {
        private int _productId;
        private int _id;
        private string _nameEn;
        private string _nameCn;
        private int _productType;
        private string _description;
        private int _folderIndex;
        private string _productSize;
        private string _productMaxSize;

        /// <summary>
        /// The field is readonly, but its contents are edited through the methods below; GetParams
        /// and the size sums follow this collection's order.
        /// </summary>
        public readonly ObservableCollection<DBFile> Files = new ObservableCollection<DBFile>();

        public int ProductId
        {
            get { return _productId; }
            set
            {
                _productId = value;
                RaisePropertyChanged("ProductId");
            }
        }

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        public string NameEn
        {
            get { return _nameEn; }
            set
            {
                _nameEn = value;
                RaisePropertyChanged("NameEn");
            }
        }

        public string NameCn
        {
            get { return _nameCn; }
            set
            {
                _nameCn = value;
                RaisePropertyChanged("NameCn");
            }
        }

        public int ProductType
        {
            get { return _productType; }
            set
            {
                _productType = value;
                RaisePropertyChanged("ProductType");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        public readonly ObservableCollection<DBNote> Notes = new ObservableCollection<DBNote>();

        public int FolderIndex
        {
            get { return _folderIndex; }
            set
            {
                _folderIndex = value;
                RaisePropertyChanged("FolderIndex");
            }
        }

        public string ProductSize
        {
            get
            {
                // A sentinel of -1 becomes an empty string rather than "-1"; files sized 10 and 20
                // show as "30".
                int size = GetProductSize();
                return size < 0 ? string.Empty : size.ToString();
            }
            private set
            {
                _productSize = value;
                RaisePropertyChanged(() => _productSize);
            }
        }

        public string ProductMaxSize
        {
            get
            {
                int size = GetProductMaxSize();
                return size < 0 ? string.Empty : size.ToString();
            }
            private set
            {
                _productMaxSize = value;
                RaisePropertyChanged(() => _productMaxSize);
            }
        }

        /// <summary>
        /// Existing Files and Notes are kept and the copies are appended after them, so call
        /// ClearFiles and ClearNotes first for an exact copy; FolderIndex is left unchanged.
        /// </summary>
        public void CopyProduct(DBProduct sourceProduct)
        {
            ProductId   = sourceProduct.ProductId;
            Id          = sourceProduct.Id;
            NameEn      = sourceProduct.NameEn;
            NameCn      = sourceProduct.NameCn;
            ProductType = sourceProduct.ProductType;
            Description = sourceProduct.Description;

            foreach (DBFile sourceFile in sourceProduct.Files)
            {
                DBFile newFile = new DBFile();
                newFile.CopyFile(sourceFile);
                Files.Add(newFile);
            }

            foreach (DBNote sourceNote in sourceProduct.Notes)
            {
                DBNote newNote = new DBNote();
                newNote.CopyNote(sourceNote);
                Notes.Add(newNote);
            }
        }

        public void AddFile(DBFile dbFile)
        {
            Files.Add(dbFile);
        }

        /// <summary>
        /// Only the first file whose Id matches is removed, and a missing Id does nothing. The
        /// break is required because removing from an ObservableCollection while enumerating it
        /// makes the next iteration step throw InvalidOperationException.
        /// </summary>
        public void RemoveFile(int fileId)
        {
            foreach (DBFile file in Files)
            {
                if(file.Id == fileId)
                {
                    Files.Remove(file);
                    break;
                }
            }
        }

        public void ClearFiles()
        {
            Files.Clear();
        }

        public void AddNote(DBNote dbNote)
        {
            Notes.Add(dbNote);
        }

        /// <summary>
        /// Same first-match removal as RemoveFile, but this matches on NoteId, and the break has
        /// the same reason.
        /// </summary>
        public void RemoveNote(int dbNoteId)
        {
            foreach (DBNote note in Notes)
            {
                if (note.NoteId == dbNoteId)
                {
                    Notes.Remove(note);
                    break;
                }
            }
        }

        public void ClearNotes()
        {
            Notes.Clear();
        }

        public ObservableCollection<DBBlock> GetBlocks()
        {
            ObservableCollection<DBBlock> blocks = new ObservableCollection<DBBlock>();

            // Files are visited in ascending ProductIndex, and OrderBy is stable, so files with
            // equal indexes keep their collection order. The block objects themselves are added,
            // so edits to them affect the files.
            foreach (DBFile file in Files.OrderBy(x => x.ProductIndex))
            {
                if(file == null) continue;

                foreach (DBBlock block in file.Blocks)
                {
                    if (block == null) continue;
                    blocks.Add(block);
                }
            }
            return blocks;
        }

        public ObservableCollection<DBParam> GetParams()
        {
            ObservableCollection<DBParam> dbParams = new ObservableCollection<DBParam>();

            // Unlike GetBlocks, this keeps the Files collection order rather than sorting by
            // ProductIndex.
            foreach (DBFile dbFile in Files)
            {
                if(dbFile == null) continue;

                foreach (DBParam dbParam in dbFile.GetParams())
                {
                    if(dbParam == null) continue;
                    dbParams.Add(dbParam);
                }
            }

            return dbParams;
        }

        /// <summary>
        /// Both size properties are computed on read, so these notifications are what make bindings
        /// fetch the new totals.
        /// </summary>
        public void ReflashProductSize()
        {
            RaisePropertyChanged(() => ProductSize);
            RaisePropertyChanged(() => ProductMaxSize);
        }

        public int GetProductSize()
        {
            int size = 0;

            foreach (DBFile file in Files)
            {
                int fileSize = file.GetFileSize();
                // One file reporting a negative size makes the whole product -1; sizes 4, -1, 8
                // return -1 at the second file without reading the third.
                if (fileSize < 0) return -1;
                size += fileSize;
            }

            return size;
        }

        public int GetProductMaxSize()
        {
            int size = 0;

            foreach (DBFile file in Files)
            {
                int fileMaxSize = file.GetFileMaxSize();
                // Uses the same sentinel rule as GetProductSize, but applied to each file's
                // maximum size.
                if (fileMaxSize < 0) return -1;
                size += fileMaxSize;
            }

            return size;
        }
    }
}
