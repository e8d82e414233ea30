/*
 * Backs a model-number library editor. The list is filled from the factory at construction and
 * then edited through commands that import rows from a two-column CSV, export the checked rows,
 * delete the checked rows and toggle selection. Each item carries a 1-based Index that is
 * renumbered after every import or delete. Save writes the whole list to ModelNumber.csv and sends
 * true on the Messenger token ModelLibSaveOrCancel. Cancel sends false on the same token.
 */
using DotNet.Language;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.DataManager;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace WELRITO.ParamTemplateBiz.ViewModel
{
    public class SettingMNViewModel : ViewModelBase
    {
        public SettingMNViewModel()
        {
            ImportCommand = new RelayCommand<string>(Import);
            ExportCommand = new RelayCommand<string>(Export);
            SaveCommand = new RelayCommand(Save);
            CancelCommand = new RelayCommand(Cancel);
            DeleteCommand = new RelayCommand(Delete);
            SelectOrUnSelectAllCommand = new RelayCommand<bool>(OnSelectOrUnSelectAllCommand);
            CheckDataCommand = new RelayCommand(OnCheckDataCommand);
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Takes a snapshot of the factory's model numbers and wraps each one unchecked with
            // Index i+1, so the first entry gets 1.
            List<G2ModelNumber> mnList = ModelNumberFactory.Instance.ModelNumbers.ToList();
            for (int i = 0; i < mnList.Count; i++)
            {
                G2ModelNumberItem item = new G2ModelNumberItem()
                {
                    Index = i + 1,
                    IsChecked = false,
                    ModelNumber = mnList[i]
                };
                ModelNumbers.Add(item);
            }
        }

        private ObservableCollection<G2ModelNumberItem> _modelNumbers;
        public ObservableCollection<G2ModelNumberItem> ModelNumbers
        {
            get
            {
                
                // The collection is created lazily, so Init can add items before any assignment,
                // and the getter never returns null.
                if (_modelNumbers == null)
                    _modelNumbers = new ObservableCollection<G2ModelNumberItem>();
                return _modelNumbers;
            }
            set
            {
                if (_modelNumbers != value)
                {
                    _modelNumbers = value;
                    RaisePropertyChanged(() => ModelNumbers);
                }
            }
        }
        
        /// <summary>
        /// Rewrites each Index to match its position. For example, after deleting the second of
        /// three items, the old third item becomes 2.
        /// </summary>
        private void ModelNumbersRefresh()
        {
            for (int i = 0; i < ModelNumbers.Count; i++)
            {
                ModelNumbers[i].Index = i + 1;
            }
        }
        public ICommand ImportCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public RelayCommand<bool> SelectOrUnSelectAllCommand { get; private set; }

      
        public RelayCommand CheckDataCommand { get; private set; }

        //导入
        public void Import(string path)
        {

            OpenFileDialog Dig = new OpenFileDialog();
            Dig.Filter = "Import Template(*.csv)|*.csv";
            if (Dig.ShowDialog().Value)
            {
              
                int repeatCount = 0;
                int addSucessCount = 0;
                string filePath = Dig.FileName;

                var mList = ReadCsv(filePath);
                
                // Null means ReadCsv hit a malformed line and has already shown an error, so
                // nothing from the file is added.
                if (mList == null) return;
                

                foreach (var m in mList)
                {
                    //判断是否重复
                    if (ModelNumbers.Where(x => x.ModelNumber.Equals(m.ModelNumber)).Count() > 0)
                    {
                        continue;
                    }

                    //判断是否重复
                    if (ModelNumbers.Where(p => p.ModelNumber.CurrentModelNumber.Equals(m.ModelNumber.CurrentModelNumber)).Count() == 0)
                    {
                        ModelNumbers.Add(m);
                        addSucessCount++;

                    }
                    else
                        repeatCount++;
                }
                // The summary appears only when something was rejected. Its format receives the
                // repeat count and then the added count. Any failure while building or showing it
                // is swallowed.
                if (repeatCount > 0)
                {
                    try
                    {
                        string msg = string.Format(LanguagePackage.FindKey("AddModelNumberMsg")
                       , repeatCount, addSucessCount);

                        AutoCloseWindow.ShowDialog(msg, 100, 300);
                    }
                    catch
                    { }
                }
                ModelNumbersRefresh();
            }
        }
     
        
      
      
    
        //导出
        public void Export(string path)
        {
          // Nothing is written unless at least one row is checked, and cancelling the save dialog
          // also returns without writing.
          if (ModelNumbers.Where(p => p.IsChecked).Count() == 0)
            {
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("SelectModelNone"), 100, 300);
                return;
            }
         
            var saveDlg = new SaveFileDialog();
            saveDlg.Filter = "Import Template(*.csv)|*.csv";
            if (saveDlg.ShowDialog() != true)
                return;
            string savePath = saveDlg.FileName;

            List<G2ModelNumberItem> saveObjs = ModelNumbers.Where(p => p.IsChecked).ToList();
            if (saveObjs.Count == 0)
                return;
            SaveCsv(saveObjs, savePath);
          
        }

        //保存到机种库
        public void Save()
        {
            List<G2ModelNumber> saveMns = ModelNumbers.Where(p => p.IsChecked).Select(p=>p.ModelNumber).ToList ();

         
            #region 备份csv
            //保存到csv 
            SaveCsv(ModelNumbers, "ModelNumber.csv");

            #endregion
            // Every row, checked or not, has already been written to ModelNumber.csv in the
            // current directory. If that write throws, no message is sent.
            Messenger.Default.Send(true, MessageToken.ModelLibSaveOrCancel);
        }

        public void Cancel()
        {
            Messenger.Default.Send(false, MessageToken.ModelLibSaveOrCancel);
        }

        public void Delete()
        {
            var selectItem = ModelNumbers.Where(p => p.IsChecked);
           

            if (selectItem == null || selectItem.Count() == 0)
            {
                CMessageBox.Show(LanguagePackage.FindKey("SelectModelNone"), CMessageBoxButton.OKCancel);
                return;
            }

            var result = CMessageBox.Show(string.Format(LanguagePackage.FindKey("SureToDel"), ""), CMessageBoxButton.OKCancel);
            if (result != CMessageBoxResult.OK && result != CMessageBoxResult.Yes)
                return;

            // ToList copies the selection first, because the query is lazy over ModelNumbers and
            // removing items while it enumerates would throw.
            selectItem.ToList ().ForEach(p =>{ 
            
                ModelNumbers.Remove(p);
            });
            ModelNumbersRefresh();
        }

         //选中
        private void OnCheckDataCommand()
        {
            // Becomes true only when no row is unchecked, so an empty list also sets it true.
            IsCheckAll = !ModelNumbers.Any(x => !x.IsChecked);
        }

        //全选方法
        private void OnSelectOrUnSelectAllCommand(bool isSelectAll)
        {
            // Sets each row's flag but does not update IsCheckAll.
            foreach (var item in ModelNumbers)
            {
                item.IsChecked = isSelectAll;
            }
        }

        private bool _isCheckAll;
        public bool IsCheckAll
        {
            get
            {
                return _isCheckAll;
            }
            set
            {
                // Raises PropertyChanged on every assignment, even when the value has not changed.
                _isCheckAll = value;
                RaisePropertyChanged(() => IsCheckAll);
            }
        }
       
        public void CheckAll(object obj)
        {
            // Unboxes the argument, so a null or non-bool value throws.
            bool isCheck = (bool)obj;
            foreach (var m in ModelNumbers)
            {
                m.IsChecked = isCheck;
            }
        }
        private void ReadExcle(string path)
        {
        }

        //读取csv文件为机种
        private List<G2ModelNumberItem> ReadCsv(string path)
        {
            string[] sources = File.ReadAllLines(path);
            List<G2ModelNumberItem> mList = new List<G2ModelNumberItem>();
            foreach (var line in sources)
            {
                // Skips the header row that SaveCsv writes, and also skips any data line
                // containing that text.
                if (line.Contains("ModelNumber"))
                    continue;
                string[] sp = line.Split(new char[] { ',' });
                // Every other line must split into exactly two comma-separated fields. A blank
                // line or an extra comma aborts the whole read with an error message and returns
                // null.
                if (sp.Length != 2)
                {
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("ModelNumbersReadingError"), 100, 300);
                    return null;
                }
                G2ModelNumber m = new G2ModelNumber();
                // Product type and sub product type are derived from the number column through
                // ModelNumberAdapter. For a line M1,N1, Model and ModelEn become M1 and
                // CurrentModelNumber becomes N1.
                m.ProductType = ModelNumberAdapter.Instance.GetModelNumber_ProductType(sp[1]).ToString();
                m.SubProductType = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(sp[1]).ToString();
                m.Model = sp[0];
                m.ModelEn = sp[0];
                m.CurrentModelNumber = sp[1];
                // New rows start checked or unchecked to match the current IsCheckAll.
                mList.Add(new G2ModelNumberItem(m, this.IsCheckAll));
            }
            return mList;

        }

        private void XmlSerializerHelper<T>(T obj, string filepath)
        {
            using (StreamWriter outstream = new StreamWriter(filepath))
            {
                // Serializes using the runtime type of obj. The StreamWriter overwrites any
                // existing file and is disposed when done.
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(obj.GetType());
                serializer.Serialize(outstream, obj);
            }
        }
        //保存为CSV.目前暂定导入导出机种规则一致
        private void SaveCsv(IEnumerable<G2ModelNumberItem> items, string path = "ModelNumber.csv")
        {
            StringBuilder sb = new StringBuilder();
            // The header contains the text ReadCsv skips, so an exported file can be imported
            // back.
            sb.AppendLine("Model,ModelNumber");
            foreach (var m in items)
            {
                // Fields are not quoted, so a Model containing a comma produces a line that
                // ReadCsv rejects.
                string strLine = string.Format("{0},{1}"

                 , m.ModelNumber.Model
                 , m.ModelNumber.CurrentModelNumber);

                sb.AppendLine(strLine);
            }
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }
    }
}
