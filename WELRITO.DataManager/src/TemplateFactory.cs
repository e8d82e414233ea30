using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Log4Net.LogBuilder;
using GenFile;
using Rcdb2CLR;
using UtilityHelper;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DataParseService;
using WELRITO.Data.ProductDataService;
using WELRITO.DataBaseService;

namespace WELRITO.DataManager
{
    /// <summary>
    /// Makes new templates from the model database. LoadRCDBFiles makes the default RCDB file of
    /// every database file with blocks (GenFile's MakeRcdb: the database's defaults, tables with
    /// their default rows) and parses it into a default parameter store keyed by the file id; this
    /// runs once per language and loaded database. Each new template gets deep copies of those
    /// stores.
    /// </summary>
    public class TemplateFactory
    {
        private static readonly object _lock = new object();
        private static TemplateFactory _instance;
        private List<ParamStore> _defaultParamStores;
        private List<DBService.DBData.DBFile> _defaultStoresFiles;

        public static TemplateFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new TemplateFactory();
                        }
                    }
                }
                return _instance;
            }
        }

        private TemplateFactory()
        {
        }

        /// <summary>
        /// Rebuilds the default parameter stores from the loaded model database. Their texts
        /// follow the current language, so this runs again after a language switch. A file whose
        /// RCDB file cannot be made is logged and left out.
        /// </summary>
        public void LoadRCDBFiles()
        {
            var stores = new List<ParamStore>();
            var files = DataBaseAdapter.Instance.Files.ToList();
            try
            {
                var rcdbVersion = DataBaseAdapter.Instance.GetCurrentRcdbVersion();
                foreach (var dbFile in files.Where(x => x.Blocks != null && x.Blocks.Count > 0))
                {
                    var store = new ParamStore(ParamBase.ModelNumber, dbFile.Id.ToString());
                    store.Seqo = dbFile.Name;
                    store.Type = dbFile.FileType;
                    if (!string.IsNullOrEmpty(rcdbVersion))
                    {
                        store.RcdbVersion = rcdbVersion;
                    }
                    var productFile = LoadDefaultRCDBFile(dbFile);
                    if (productFile == null)
                    {
                        Logger.Error("LoadRCDBFiles: no default RCDB file for file " + dbFile.Id);
                        continue;
                    }
                    store.ProductFiles.Add(productFile);
                    stores.Add(store);
                }
                DataParserService.Instance.UpdateTable2DLinkData(stores.SelectMany(x => x.ProductFiles).ToList(), true);
            }
            catch (Exception ex)
            {
                Logger.Error("LoadRCDBFiles error : " + ex.Message, ex);
            }

            lock (_lock)
            {
                var old = _defaultParamStores;
                _defaultParamStores = stores;
                _defaultStoresFiles = files;
                old?.ForEach(x => x.Dispose());
            }
        }

        private static ProductFile LoadDefaultRCDBFile(DBService.DBData.DBFile dbFile)
        {
            var data = new byte[128];
            var size = 0;
            if (!new MakeRcdb().CreateFile(dbFile, ref data, ref size, UserTypeId.RCPS, null))
            {
                return null;
            }
            var rcdb = new Rcdb2();
            if (rcdb.LoadRcdb(data) != 0)
            {
                return null;
            }
            return DataParserService.Instance.ParseRcdb(rcdb);
        }

        public TemplateBase CreateTemplate(string modelNumber)
        {
            return CreateDefaultTemplate(modelNumber, TemplateOperatePermission.All);
        }

        public TemplateBase CreateDefaultTemplate(string modelNumber, string rcdbVersion)
        {
            var template = CreateDefaultTemplate(modelNumber, TemplateOperatePermission.All);
            if (!string.IsNullOrEmpty(rcdbVersion))
            {
                template.RcdbVersion = rcdbVersion;
            }
            return template;
        }

        /// <summary>
        /// A new template of the model number holding copies of the default parameter stores.
        /// </summary>
        public TemplateBase CreateDefaultTemplate(string modelNumber, TemplateOperatePermission permission)
        {
            // Made again when another database has been loaded since (PlugHelper.ReloadPlug loads
            // the one of the template's RCDB version): a copy converts through the loaded one.
            if (_defaultParamStores == null || !_defaultStoresFiles.SequenceEqual(DataBaseAdapter.Instance.Files))
            {
                LoadRCDBFiles();
            }

            var template = new TemplateBase();
            template.IsCreate = true;
            template.IsFromDefaultData = true;
            template.OperatePermission = permission;
            var rcdbVersion = DataBaseAdapter.Instance.GetCurrentRcdbVersion();
            if (!string.IsNullOrEmpty(rcdbVersion))
            {
                template.RcdbVersion = rcdbVersion;
            }
            SetDefaultTemplateBase(template, modelNumber, template.Name, template.Description,
                ModelNumberAdapter.Instance.GetModelNumber_ProductType(modelNumber));

            lock (_lock)
            {
                foreach (var store in _defaultParamStores)
                {
                    var copy = store.DeepClone();
                    copy.ModelNumber = modelNumber;
                    template.ParamStores.Add(copy);
                }
            }
            return template;
        }

        /// <summary>
        /// Sets the template's identity: model number, name, description, product type and the
        /// model number's protocol standard as its sub type.
        /// </summary>
        public void SetDefaultTemplateBase(TemplateBase template, string modelNumber, string name, string description, ProductType productType)
        {
            if (template == null)
            {
                return;
            }
            template.ModelNumber = modelNumber;
            template.Name = name;
            template.Description = description;
            template.Type = productType.ToString();
            template.SubType = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(modelNumber).ToString();
        }
    }
}
