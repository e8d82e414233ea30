/*
 * Holds one configuration file's blocks and notes, computes the file's total and maximum size from
 * those blocks, and writes them out as a C header wrapped in an #ifndef include guard. Scalar
 * properties raise change notifications through the XmlStudioPropertyChanged base so bound views
 * refresh, while FileSize and FileMaxSize are recomputed on every read. Header export checks block
 * alignment first, then asks each block for its struct lines, rejects alias conflicts and rewrites
 * the target file from scratch. Export methods return 0 on success and negative codes on failure,
 * and some failures also show a message box.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DBService.Common;

#endregion

namespace DBService.DBData
{
    /// <summary>
    /// 文件数据对象
    /// </summary>
    public class DBFile : XmlStudioPropertyChanged
    {
        private int _folderIndex;

        private int _productIndex;
        private int _fileId;
        private int _id;
        private string _name;
        private string _description;
        private int _fileType;
        private int _exportfileType;
        private int _cpsNoReadFlag;
        private int _apNoReadFlag;
        private string _fileSize;
        private string _fileMaxSize;
        private int _visible;
        private int _isAttachment;
        /// <summary>
        /// 该文件的Block集合
        /// </summary>
        public ObservableCollection<DBBlock> Blocks = new ObservableCollection<DBBlock>();
        
        /// <summary>
        /// 该文件所拥有的NOTE
        /// </summary>
        public ObservableCollection<DBNote> Notes = new ObservableCollection<DBNote>();

        /// <summary>
        /// Reused result of GetNotAligningBlocks, keyed by block Id, with each inner dictionary
        /// filled by DBBlock.CheckAligning. It is cleared on every call, so a reference handed out
        /// earlier changes when the method runs again.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, int>> _notAligningBlocks = new Dictionary<int, Dictionary<int, int>>();
 
        /// <summary>
        /// 文件夹Index
        /// </summary>
        public int FolderIndex
        {
            get { return _folderIndex; }
            set
            {
                _folderIndex = value; 
                RaisePropertyChanged("FolderIndex");
            }
        }

        /// <summary>
        ///产品Index
        /// </summary>
        public int ProductIndex
        {
            get { return _productIndex; }
            set
            {
                _productIndex = value; 
                RaisePropertyChanged("ProductIndex");
            }
        }

        /// <summary>
        /// 文件Id
        /// </summary>
        public int FileId
        {
            get
            {
                return _fileId;
            }
            set
            {
                _fileId = value;
                RaisePropertyChanged("FileId");
            }
        }

        /// <summary>
        /// 文件ID
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return _name ;
            }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }


        /// <summary>
        /// 文件类型
        /// </summary>
        public int FileType
        {
            get
            {
                return _fileType;
            }
            set
            {
                _fileType = value;
                this.RaisePropertyChanged(() => FileType);
            }
        }

        /// <summary>
        /// 导出的文件类型
        /// </summary>
        public int ExportFileType
        {
            get
            {
                return _exportfileType;
            }
            set
            {
                _exportfileType = value;
                this.RaisePropertyChanged(() => ExportFileType);
            }
        }

        /// <summary>
        /// CPS相关 是否读取核对和ChecksumFlag
        /// </summary>
        public int CpsNoReadFlag
        {
            get { return _cpsNoReadFlag; }
            set
            {
                _cpsNoReadFlag = value;
                this.RaisePropertyChanged(() => CpsNoReadFlag);
            }
        }

        /// <summary>
        /// AP相关 是否读取核对和ChecksumFlag
        /// </summary>
        public int ApNoReadFlag
        {
            get { return _apNoReadFlag; }
            set
            {
                _apNoReadFlag = value;
                this.RaisePropertyChanged(() => ApNoReadFlag);
            }
        }

        /// <summary>
        /// 当前文件实际大小
        /// </summary>
        public string FileSize
        {
             // Computed from the blocks on each read. A negative total from GetFileSize, meaning
             // some block could not be sized, shows as an empty string; blocks sized 4 and 8 give
             // "12".
             get
             {
                 var size = GetFileSize();
                 return size >= 0 ? size.ToString() : string.Empty;
             }
             set
             {
                 _fileSize = value;
                 this.RaisePropertyChanged(() => _fileSize);
             }
        }

        /// <summary>
        /// 文件最大允许大小
        /// </summary>
        public string FileMaxSize
        {
            // Follows the same pattern as FileSize but uses GetFileMaxSize, so any block with a
            // negative maximum makes the whole value an empty string.
            get
            {
                var maxSize = GetFileMaxSize(); 
                return maxSize >= 0 ? maxSize.ToString() : string.Empty;
            }
            set
            {
                _fileMaxSize = value;
                this.RaisePropertyChanged(() => _fileMaxSize);
            }
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        public int Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }

        /// <summary>
        /// 是否是附属文件
        /// </summary>
        public int IsAttachment
        {
            get
            {
                return _isAttachment;
            }
            set
            {
                _isAttachment = value; 
                RaisePropertyChanged("IsAttachment");
            }
        }

        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="sourceFile"></param>
        public void CopyFile(DBFile sourceFile)
        {
            // Scalars are copied through the setters, so each one raises its own change
            // notification. FileSize and FileMaxSize are not copied because they are derived from
            // Blocks.
            FileId = sourceFile.FileId;
            Id = sourceFile.Id;
            Name = sourceFile.Name;
            FolderIndex = sourceFile.FolderIndex;
            Description = sourceFile.Description;
            CpsNoReadFlag = sourceFile.CpsNoReadFlag;
            ApNoReadFlag = sourceFile.ApNoReadFlag;
            IsAttachment = sourceFile.IsAttachment;
            ProductIndex = sourceFile.ProductIndex;
            ExportFileType = sourceFile.ExportFileType;
            FileType = sourceFile.FileType;
            Visible = sourceFile.Visible;


            // Blocks and notes are rebuilt as new objects filled by CopyBlock and CopyNote, so the
            // two files do not share block or note instances in their lists.
            Blocks.Clear();

            foreach (var sourceFileBlock in sourceFile.Blocks)
            {
                var block = new DBBlock();
                block.CopyBlock(sourceFileBlock);
                Blocks.Add(block);
            }

            Notes.Clear();

            foreach (var sourceNote in sourceFile.Notes)
            {
                var newNote = new DBNote();
                newNote.CopyNote(sourceNote);
                Notes.Add(newNote); 
            }
        }

        /// <summary>
        /// 向该文件添加一个BLOCK
        /// </summary>
        /// <param name="dbBlock"></param>
        public void AddBlock(DBBlock dbBlock)
        {
            Blocks.Add(dbBlock);
        }

        /// <summary>
        /// 移除文件中的Block
        /// </summary>
        /// <param name="blockId"></param>
        public void RemoveBlock(int blockId)
        {
            // Removes only the first block whose Id matches. The break leaves the loop right after
            // Remove, so enumeration does not go on over a collection that has just changed. An
            // unknown Id leaves Blocks untouched.
            foreach (var block in Blocks)
            {
                if (block.Id == blockId)
                {
                    Blocks.Remove(block);
                    break;
                }
            }
        }

        /// <summary>
        /// Clears only Blocks; notes are kept and are cleared separately by ClearNotes.
        /// </summary>
        public void Clear()
        {
            Blocks.Clear();
        }

        /// <summary>
        /// 向该文件添加一个Note
        /// </summary>
        /// <param name="dbNote"></param>
        public void AddNote(DBNote dbNote)
        {
            Notes.Add(dbNote);
        }

        /// <summary>
        /// 移除文件中的NOTE
        /// </summary>
        /// <param name="dbNoteId"></param>
        public void RemoveNote(int dbNoteId)
        {
            // Uses the same first-match removal as RemoveBlock, keyed on NoteId.
            foreach (var note in Notes)
            {
                if (note.NoteId == dbNoteId)
                {
                    Notes.Remove(note);
                    break;
                }
            }
        }

        /// <summary>
        /// 清除所有Note
        /// </summary>
        public void ClearNotes()
        {
            Notes.Clear();
        }

        /// <summary>
        /// 获取这个文件中的所有参数
        /// </summary>
        /// <returns>返回Param集合</returns>
        public ObservableCollection<DBParam> GetParams()
        {
            // Flattens parameters in display order: blocks sorted by Index, then each block's
            // Params sorted by Index, with null entries skipped. The returned collection is new
            // but holds the same DBParam objects, so changes to them affect the blocks.
            var paramList = new ObservableCollection<DBParam>();

            var orderByBlocks = Blocks.OrderBy(x => x.Index);
            foreach (var block in orderByBlocks)
            {
                if (block == null)
                {
                    continue;
                }
                var orderByParams = block.Params.OrderBy(x => x.Index);
                foreach (var param in orderByParams)
                {
                    if (param == null)
                    {
                        continue;
                    }
                    paramList.Add(param);
                }
            }
            return paramList;
        }

        /// <summary>
        /// 输出头文件
        /// </summary>
        /// <param name="outputPath"></param>
        /// <param name="headFileName"></param>
        /// <returns></returns>
        public int OutPutHeadFile(string outputPath, string headFileName)
        {      
            // headFileName must contain a dot, because Substring with an index of -1 throws
            // outside the try block. The part before the first dot, with spaces turned into
            // underscores and upper-cased, builds the include guard, so "my cfg.h" gives
            // _MY_CFG_H_.
            var dotIndex = headFileName.IndexOf(".", StringComparison.Ordinal);
            var fileName = headFileName.Substring(0, dotIndex);
            var headFileDefine = fileName.Replace(" ","_");
            var checkResult = 0;

            int alignResult;

            // Alignment is checked before anything touches the disk. A -3 or -4 from
            // CheckAlignBlocks returns at once and leaves any existing header in place.
            if ((alignResult = CheckAlignBlocks(checkResult)) < 0) 
            {
                return alignResult;
            }

            try
            {
                // The old header is deleted first, so the -2 and -6 early returns leave no header
                // file at all, and the Append mode below writes into a new file.
                if (File.Exists(outputPath + headFileName))
                {
                    File.Delete(outputPath + headFileName);
                }
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(string.Format("#ifndef _{0}_H_", headFileDefine.ToUpper()));
                stringBuilder.AppendLine(string.Format("#define _{0}_H_", headFileDefine.ToUpper()));
                stringBuilder.AppendLine();
                

                foreach (var dbBlock in Blocks)
                {
                    // A block that yields no struct lines aborts the whole export with -2.
                    var listHeadStructString = dbBlock.OutPutStruct();
                    if (!listHeadStructString.Any())
                    {                        
                        return -2;
                    }

                    // A line containing '%' anywhere, or a line that is exactly "[Conflict]",
                    // counts as an English alias conflict. The user sees a message naming the file
                    // Id and the block alias, and the export returns -6.
                    var hasPercentSign = false;
                    foreach (var s in listHeadStructString)
                    {
                        if (s.Contains("%"))
                        {
                            hasPercentSign = true;
                        }
                    }

                    var hasConflictLine = listHeadStructString.Contains("[Conflict]");
                    if (hasConflictLine || hasPercentSign)
                    {
                        MessageBox.Show(string.Format("在文件ID={0}中,模块名={1},存在参数英文别名冲突.", Id, dbBlock.AliasEn), "导出失败"); 
                        return -6;
                    }

                    foreach (var t in listHeadStructString)
                    {
                        stringBuilder.AppendLine(t);
                    }
                    checkResult = 0;
                }
                stringBuilder.AppendLine();
                stringBuilder.AppendLine("#endif");
                var text = stringBuilder.ToString();
                // The text is built fully in memory and written in one pass with Encoding.Default.
                // Any IO exception is turned into -2 by the catch below.
                var file = new FileStream(outputPath + headFileName, FileMode.Append);
                var streamWriter = new StreamWriter(file, Encoding.Default);
                streamWriter.Write(text);
                streamWriter.Close();
                file.Close();
            }
            catch
            {
                checkResult = -2;
            }
            return checkResult;
            
            

        }

        public int OutPutHeadFileForPT3(string outputPath, string headFileName)
        {

            // Variant of OutPutHeadFile that skips the alignment check, leaves out assist blocks
            // and blocks with no output instead of failing, and uses OutPutStructForPT3.
            // headFileName must contain a dot here too.
            var dotIndex = headFileName.IndexOf(".", StringComparison.Ordinal);
            var fileName = headFileName.Substring(0, dotIndex);
            var headFileDefine = fileName.Replace(" ", "_");

            var checkResult = 0;

            try
            {
                if (File.Exists(outputPath + headFileName))
                {
                    File.Delete(outputPath + headFileName);
                }

                // This runs after the delete. A file made only of assist blocks, or one with no
                // blocks at all (All is true on an empty list), ends with no header on disk and
                // returns 0.
                if (IsAssistFile())
                {
                    return 0;
                }
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(string.Format("#ifndef _{0}_H_", headFileDefine.ToUpper()));
                stringBuilder.AppendLine(string.Format("#define _{0}_H_", headFileDefine.ToUpper()));
                stringBuilder.AppendLine();

                foreach (var dbBlock in Blocks)
                {
                    // Blocks for which IsAssistBlock is true contribute nothing to the header.
                    if (dbBlock.IsAssistBlock())                   
                    {
                        continue;
                    }
                    // Replaces the block's Params in place with the order returned by
                    // GetOrderDbParams(1), so the export permanently reorders the model and not
                    // just the output.
                    var orderedParams = dbBlock.GetOrderDbParams(1);

                    dbBlock.Params.Clear();
                    orderedParams.ForEach(p =>
                    {
                        dbBlock.Params.Add(p);
                    });

                    var listHeadStructString = dbBlock.OutPutStructForPT3();
                    if (!listHeadStructString.Any())
                    {
                        // Unlike OutPutHeadFile, a block with no struct lines is skipped here
                        // instead of failing the export.
                        continue;
                    }

                    var hasPercentSign = false;
                    foreach (var s in listHeadStructString)
                    {
                        if (s.Contains("%"))
                        {
                            hasPercentSign = true;
                        }
                    }

                    // Applies the same conflict rule and -6 result as OutPutHeadFile.
                    var hasConflictLine = listHeadStructString.Contains("[Conflict]");
                    if (hasConflictLine || hasPercentSign)
                    {
                        MessageBox.Show(string.Format("在文件ID={0}中,模块名={1},存在参数英文别名冲突.", Id, dbBlock.AliasEn), "导出失败");
                        return -6;
                    }

                    foreach (var t in listHeadStructString)
                    {
                        stringBuilder.AppendLine(t);
                    }
                    checkResult = 0;
                  }


               
                stringBuilder.AppendLine();
                stringBuilder.AppendLine("#endif");
                var text = stringBuilder.ToString();
                var file = new FileStream(outputPath + headFileName, FileMode.Append);
                var streamWriter = new StreamWriter(file, Encoding.Default);
                streamWriter.Write(text);
                streamWriter.Close();
                file.Close();
               
            }
            catch
            {
                // Any exception, including one from the file delete, becomes -2, and the header
                // may then be missing.
                checkResult = -2;
            }
            return checkResult;



        }

       
        /// <summary>
        /// Returns result unchanged unless a non-aligning block reports a key of -255 (which sets
        /// -3) or -254 (which sets -4). Each match overwrites result, so the last match in
        /// iteration wins: a block with both keys gives -4, while -254 in one block followed by
        /// -255 in a later block gives -3.
        /// </summary>
        private int CheckAlignBlocks(int result)
        {
            var notAligningBlocks = GetNotAligningBlocks();
            foreach (var notAligningBlock in notAligningBlocks)
            {
               var notAligningParams = notAligningBlock.Value;
               if (notAligningParams != null && notAligningParams.Any())
               {
                  var zeroIdKeys = notAligningParams.Keys.Where(c => c == -255);
                   if (zeroIdKeys.Any())
                   {
                       result = -3;
                   }
                  var noParamKeys = notAligningParams.Keys.Where(c => c == -254);
                   if (noParamKeys.Any())
                   {
                       result = -4;                
                   }
               }

            }
            return result;
        }


        public Dictionary<int, Dictionary<int, int>> GetNotAligningBlocks()
        {
            // Runs CheckAligning on every block and records only the failing ones by block Id.
            // Dictionary.Add throws ArgumentException if two failing blocks share an Id.
            _notAligningBlocks.Clear();
            foreach (var block in Blocks)
            {
                var notAligningParams = new Dictionary<int, int>();
                if (!block.CheckAligning(ref notAligningParams))
                {
                    _notAligningBlocks.Add(block.Id, notAligningParams);
                }
            }
            return _notAligningBlocks;
        }



        /// <summary>
        /// 根据BlockId查找对应的Block
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public DBBlock FindBlock(int blockId)
        {
            // Returns null when no block has the Id. Any exception during the scan, such as one
            // from a null entry in Blocks, is swallowed and also yields null.
            DBBlock dbBlock = null;
            try
            {
                for (var index = 0; index < Blocks.Count; index++)
                {
                    if (Blocks[index].Id == blockId)
                    {
                        dbBlock = Blocks[index];
                        break;
                    }
                }
            }
            catch (Exception)
            {
                
            }
            return dbBlock;
        }

        /// <summary>
        /// 删除block之后更新Tree中的Index
        /// </summary>
        /// <param name="deleteBlockId"></param>
        public void UpdateIndex(int deleteBlockId)
        {
            // Must run while the deleted block is still in Blocks. If its Id is not found,
            // deleteBlockIndex stays -1 and every block with a non-negative Index is shifted down.
            // With indexes 0, 1, 2, 3 and the block at 1 deleted, 2 and 3 become 1 and 2, and the
            // deleted block keeps 1.
            var deleteBlockIndex = -1;
            foreach (var block in Blocks)
            {
                if (block.Id == deleteBlockId)
                {
                    deleteBlockIndex = block.Index;
                    break;
                }
            }

            foreach (var block in Blocks)
            {
                if (block.Index > deleteBlockIndex)
                {
                    block.Index -= 1;
                }
            }
        }

        /// <summary>
        /// 刷新bar图
        /// </summary>
        public void ReflashFileSize()
        {
            // Raises change notifications for both computed size properties so bindings re-read
            // them after the blocks change; nothing is recomputed here.
            this.RaisePropertyChanged(() =>FileSize);
            this.RaisePropertyChanged(() => FileMaxSize);
           
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <returns></returns>
        public int GetFileSize()
        {
            // Sums GetBlockSize over all blocks. An empty file gives 0, and the first negative
            // block size returns -1 at once without summing the rest.
            var iFileSize = 0;
            foreach (var block in Blocks)
            {
                var iBlockSize = block.GetBlockSize();
                if (iBlockSize < 0)
                {
                    return -1;
                }
                iFileSize = iFileSize + iBlockSize;
            }
            return iFileSize; 
        }

        /// <summary>
        /// 获取文件最大允许大小
        /// </summary>
        /// <returns></returns>
        public int GetFileMaxSize()
        {
            // Uses the same summing and -1 rule as GetFileSize, but with GetBlockMaxSize.
            var iFileMaxSize = 0;
            foreach (var block in Blocks)
            {
                var iBlockMaxSize = block.GetBlockMaxSize();
                if (iBlockMaxSize < 0)
                {
                    return -1;
                }

                iFileMaxSize = iFileMaxSize + iBlockMaxSize;
            }
            return iFileMaxSize;
        }

        public bool IsAssistFile()
        {
            // True when every block has IsAssist equal to 1, and also true when there are no
            // blocks.
            return   Blocks.All(blk => blk.IsAssist == 1 );
        }
    }
}
