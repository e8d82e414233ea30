/*
 * UI-side form of a two-dimensional table link that holds the related file, block and parameter
 * objects instead of their ids. Each object setter copies the object's Id into the wrapped
 * DBTableTwoDlink, so that plain-id row stays in step with what the UI shows. CopyData fills this
 * instance from another by copying into the objects it already holds and then re-syncing every id,
 * because those copies change ids without passing through the setters.
 */
using DBService.Common;

namespace DBService.DBData
{
    public class UIDBTableTwoDlink : XmlStudioPropertyChanged
    {
        private int _tableTwoDlinkDataId;

        private DBFile _twoDimenFile;

        private DBBlock _twoDimenBlock;

        private DBFile _oneDimenFile;

        private DBBlock _oneDimenBlock;

        private DBParam _oneDimennameparam;
        #region Property

        public int TableTwoDlinkDataId
        {
            get { return _tableTwoDlinkDataId; }
            set
            {
                _tableTwoDlinkDataId = value;
                // Written without a null check, so assigning this while DbTableTwoDIDlink is null
                // throws.
                DbTableTwoDIDlink.TableTwoDlinkDataId = _tableTwoDlinkDataId;
                RaisePropertyChanged("TableTwoDlinkDataId");
            }
        }

        public DBFile TwoDimenFile
        {
            get { return _twoDimenFile; }
            set
            {
                _twoDimenFile = value;
                // Assigning null clears the object but leaves the last id in DbTableTwoDIDlink
                // unchanged.
                if (value != null)
                {
                    DbTableTwoDIDlink.TwoDimenFileId = _twoDimenFile.Id;
                }
                RaisePropertyChanged("TwoDimenFile");
            }
        }

        public DBBlock TwoDimenBlock
        {
            get { return _twoDimenBlock; }
            set
            {
                _twoDimenBlock = value;
                if (value != null)
                {
                    DbTableTwoDIDlink.TwoDimenBlockId = _twoDimenBlock.Id;
                }
                RaisePropertyChanged("TwoDimenBlock");
            }
        }

        public DBFile OneDimenFile
        {
            get { return _oneDimenFile; }
            set
            {
                _oneDimenFile = value;
                if (value != null)
                {
                    DbTableTwoDIDlink.OneDimenFileId = _oneDimenFile.Id;
                }
                RaisePropertyChanged("OneDimenFile");
            }
        }

        public DBBlock OneDimenBlock
        {
            get { return _oneDimenBlock; }
            set
            {
                _oneDimenBlock = value;
                if (value != null)
                {
                    DbTableTwoDIDlink.OneDimenBlockId = _oneDimenBlock.Id;
                }
                RaisePropertyChanged("OneDimenBlock");
            }
        }

        //1维表格型名称参数  
        public DBParam OneDimennameparam
        {
            get { return _oneDimennameparam; }
            set
            {
                _oneDimennameparam = value;
                if (value != null)
                {
                    DbTableTwoDIDlink.OneDimennameparamid = _oneDimennameparam.Id;
                }
                RaisePropertyChanged("OneDimennameparam");
            }
        }

        #endregion
        #region New Property
        private string _productName;
        public string ProductName
        {
            get { return _productName; }
            set
            {
                _productName = value;
                // ProductName and DbTableTwoDIDlink notify only for non-null values, so setting
                // either to null changes it without notification.
                if (value != null)
                {
                    RaisePropertyChanged("ProductName");
                }
            }
        }
        private DBTableTwoDlink _dbTableTwoDIDlink;
        public DBTableTwoDlink DbTableTwoDIDlink
        {
            get { return _dbTableTwoDIDlink; }
            set
            {
                _dbTableTwoDIDlink = value;
                if (value != null)
                {
                    RaisePropertyChanged("DbTableTwoDIDlink");
                }
            }
        }
        #endregion
        /// <summary>
        /// Fields are set directly, not through the setters, so the new objects' ids are not
        /// written into DbTableTwoDIDlink here; its ids stay 0 until a setter or CopyData runs.
        /// </summary>
        public UIDBTableTwoDlink()
        {
            _twoDimenFile=new DBFile();
            _twoDimenBlock=new DBBlock();
            _oneDimenFile=new DBFile();
            _oneDimenBlock=new DBBlock();
            _oneDimennameparam=new DBParam();
            _dbTableTwoDIDlink=new DBTableTwoDlink();
        }
        /// <summary>
        /// Takes values from link without sharing its objects: missing targets are created first,
        /// then CopyBlock, CopyFile and CopyParam fill them. A null link throws.
        /// </summary>
        public void CopyData(UIDBTableTwoDlink link)
        {
            TableTwoDlinkDataId = link.TableTwoDlinkDataId;
            ProductName = link.ProductName;
            // Only missing objects are replaced; existing ones are filled in place, so references
            // to them held elsewhere see the copied values.
            if (OneDimenBlock ==null)
            {
                OneDimenBlock=new DBBlock();
            }
            if (TwoDimenBlock == null)
            {
                TwoDimenBlock = new DBBlock();
            }
            if (OneDimenFile==null)
            {
                OneDimenFile=new DBFile();
            }
            if (TwoDimenFile == null)
            {
                TwoDimenFile = new DBFile();
            }
            OneDimenBlock.CopyBlock(link.OneDimenBlock);
            TwoDimenBlock.CopyBlock(link.TwoDimenBlock);
            OneDimenFile.CopyFile(link.OneDimenFile);
            TwoDimenFile.CopyFile(link.TwoDimenFile);
            if (OneDimennameparam == null)
            {
                OneDimennameparam=new DBParam();
            }
            OneDimennameparam.CopyParam(link.OneDimennameparam);
            // Needed because the copy calls above change Id inside the held objects, which the
            // setters never see; without these lines DbTableTwoDIDlink would keep the old ids.
            // TableTwoDlinkDataId was already synced by its own setter.
            DbTableTwoDIDlink.OneDimenBlockId = OneDimenBlock.Id;
            DbTableTwoDIDlink.TwoDimenBlockId = TwoDimenBlock.Id;
            DbTableTwoDIDlink.OneDimenFileId = OneDimenFile.Id;
            DbTableTwoDIDlink.TwoDimenFileId = TwoDimenFile.Id;
            DbTableTwoDIDlink.OneDimennameparamid = OneDimennameparam.Id;
        }
    }
}
