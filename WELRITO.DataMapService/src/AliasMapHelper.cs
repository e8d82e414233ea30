/*
 * Keeps one shared, two-language map from parameter ids, block ids and terminal data types to an
 * export name and a set of accepted names. The single instance reads a Chinese and an English XML
 * config file when it is created, and fills three dictionaries from them. LoadTemplateAliasData
 * then merges names taken from a template's product files and from database blocks. Config export
 * names take priority over those template names, unless the config asks for the template names to
 * be ignored. Lookups work both ways: from an id to its export name in a given or the current
 * language, and from an alias back to an id, filtered by template type and block. The dictionaries
 * only grow; nothing shown ever removes an entry.
 */
namespace WELRITO.DataMapService
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using DBService.DBData;
    using DBService.Services.ModelNumberServices;
    using DataBaseService;
    using DotNet.Language;
    using DotNet.Log4Net.LogBuilder;
    using Data.BusinessData;
    using Data.ProductDataService;

    /// <summary>
    ///     参数名别名帮助类
    /// </summary>
    public class AliasMapHelper
    {

        /// <summary>
        ///     v1.0.0.11增加：存储当前已处理完毕模板的模板标识符
        /// </summary>
        private string _currentGUID;

        /// <summary>
        /// 配置文件路径
        /// </summary>
        private const string AliasConfigPath_CN = @"AliasTranslate(zh-CN).config";
        /// <summary>
        /// English config file name. Like the Chinese one, it is resolved against the application
        /// base directory, and both files must exist before either is loaded.
        /// </summary>
        private const string AliasConfigPath_EU = @"AliasTranslate(en-US).config";

        /// <summary>
        /// Private, so the only instance comes from Instance. The result of LoadConfig is ignored
        /// here, so a missing or unreadable config file leaves the dictionaries empty or partly
        /// filled. Lookups then return empty strings or null until template data is merged in.
        /// </summary>
        private AliasMapHelper()
        {
            LoadConfig();
        }

        #region // Public Methods

        private static AliasMapHelper _instance = null;

        /// <summary>
        /// Lock object that guards only the creation of the single instance; the dictionaries are
        /// not locked.
        /// </summary>
        private static object _thisLock = new object();

        /// <summary>
        /// 别名帮助类的单例属性
        /// </summary>
        public static AliasMapHelper Instance
        {
            // Double-checked creation. The outer null check avoids taking the lock once the
            // instance exists. The inner check stops two threads that both saw null from each
            // building an instance and reading the config files twice.
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AliasMapHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        ///     获取当前环境语言类型
        /// </summary>
        public LanguageType GetCurrentLanguageType()
        {
            // Only the exact string "zh-CN" selects Chinese; any other value, such as "zh-TW" or
            // "en-GB", falls through to English.
            if (LanguagePackage.CurrentLanguageType == "zh-CN")
            {
                return LanguageType.Chinese;
            }
            return LanguageType.English;
        }

        /// <summary>
        ///     加载模版别名数据
        /// </summary>
        public void LoadTemplateAliasData(TemplateBase template)
        {
            if (template == null)
            {
                return;
            }
           
            // A template with the same Guid as the last one loaded returns at once. A different
            // Guid triggers a full merge. The dictionaries are never cleared, so entries from
            // earlier templates stay, and the new template overwrites BlockId, IsAttach and
            // non-config export names for any ids they share.
            if (template.Guid == _currentGUID)
            {
                return;
            }
            _currentGUID = template.Guid;

            // Order matters. Ordinary and table params are inserted first and virtual params after
            // them, so for an id found in both, the virtual-param pass sets BlockId and IsAttach
            // last. Table names come last and use a separate dictionary.
            LoadParamAlias(template);

            LoadVirtualParamAlias(template);

            LoadTableAlias(template);
        }

        /// <summary>
        ///     获取参数别名
        /// </summary>
        public string GetParamAlias(int paramId, LanguageType? languageType = null)
        {
            // An unknown id gives an empty string rather than null.
            if (!_paramAliasItems.ContainsKey(paramId))
            {
                return string.Empty;
            }
            if (languageType == null)
            {
                languageType = GetCurrentLanguageType();
            }
            // Only Chinese selects the Cn name; English and any other enum value return the En
            // name.
            switch (languageType)
            {
                case LanguageType.Chinese:
                    return _paramAliasItems[paramId].ExportAliasCn;
                default:
                    return _paramAliasItems[paramId].ExportAliasEn;
            }
        }

        /// <summary>
        ///     获取块别名
        /// </summary>
        public string GetTableAlias(int blockId, LanguageType? languageType = null)
        {
            // Same rule as GetParamAlias, but over the block dictionary, which is keyed by block
            // id.
            if (!_tableAliasItems.ContainsKey(blockId))
            {
                return string.Empty;
            }
            if (languageType == null)
            {
                languageType = GetCurrentLanguageType();
            }
            switch (languageType)
            {
                case LanguageType.Chinese:
                    return _tableAliasItems[blockId].ExportAliasCn;
                default:
                    return _tableAliasItems[blockId].ExportAliasEn;
            }
        }

        /// <summary>
        /// Reverse lookup from an alias to a parameter id. An item whose MapTemplateType is None
        /// matches any templateType; any other item matches only an equal one. For example, an item
        /// limited to one template type is not found when the caller leaves templateType at its
        /// default None.
        /// </summary>
        public int? GetParamId(string alias, LanguageType languageType, TemplateType templateType = TemplateType.None, int? blockId = null, bool isInTable = false)
        {
            if (string.IsNullOrEmpty(alias))
            {
                return null;
            }

            // The alias must be a member of the accepted-name set for the chosen language only; a
            // Chinese alias is not found when English is requested.
            var aliasMatches = LanguageType.Chinese == languageType
                           ? _paramAliasItems.Where(p => p.Value.AliasesCn.Contains(alias) && (p.Value.MapTemplateType == TemplateType.None || templateType == p.Value.MapTemplateType)).ToList()
                           : _paramAliasItems.Where(p => p.Value.AliasesEn.Contains(alias) && (p.Value.MapTemplateType == TemplateType.None || templateType == p.Value.MapTemplateType)).ToList();

            if (!aliasMatches.Any())
            {
                return null;
            }
            // With no block id, the first match in dictionary enumeration wins, so an alias shared
            // by several ids resolves to one of them without further choice.
            if (blockId == null)
            {
                return aliasMatches.FirstOrDefault().Key;
            }

            // Parsed as (Key < 0) == isInTable. It is used only in the branch where isInTable is
            // false, so there it picks the first match whose key is zero or positive. For example,
            // with matches keyed -5 and 12, it gives 12.
            Func<KeyValuePair<int, AliasItem>, bool> condition = keyValuePair => keyValuePair.Key < 0 == isInTable;

            // Keeps only the matches recorded under the requested block. The query is lazy and is
            // counted again below.
            var blockMatches = aliasMatches.Where(p => p.Value.BlockId == blockId.Value);
            if (blockMatches == null || !alias.Any())
            {
                return null;
            }
            var paramMapItem = new KeyValuePair<int, AliasItem>();
            // A single match in the block is taken whatever its IsAttach flag or key sign.
            if (blockMatches.Count() == 1)
            {
                paramMapItem = blockMatches.FirstOrDefault();
            }
            else if (blockMatches.Count() > 1)
            {
                // In a table, the first entry not inserted as attach data is preferred. For
                // example, if a 2D table's data param and its attach param share an alias, the
                // data param is chosen.
                if (isInTable)
                {
                    paramMapItem = blockMatches.FirstOrDefault(x => !x.Value.IsAttach);
                }
                else
                {
                    paramMapItem = blockMatches.FirstOrDefault(x => condition(x));
                }
            }
            // A default KeyValuePair has Key 0 and a null Value. So no block match, or no
            // candidate passing the filter, ends here as null, and a real id of 0 would also come
            // back null.
            if (paramMapItem.Value == null || paramMapItem.Key == 0)
            {
                return null;
            }
            return paramMapItem.Key;
        }

        /// <summary>
        /// Reverse lookup for block ids, with the same template-type rule as GetParamId; the first
        /// match wins.
        /// </summary>
        public int? GetBlockId(string alias, LanguageType languageType, TemplateType templateType = TemplateType.None)
        {
            if (string.IsNullOrEmpty(alias))
            {
                return null;
            }
            KeyValuePair<int, AliasItem> paramMapItem = LanguageType.Chinese == languageType
                                                            ? _tableAliasItems.FirstOrDefault(p => p.Value.AliasesCn.Contains(alias) && (p.Value.MapTemplateType == TemplateType.None || templateType==p.Value.MapTemplateType))
                                                            : _tableAliasItems.FirstOrDefault(p => p.Value.AliasesEn.Contains(alias) && (p.Value.MapTemplateType == TemplateType.None || templateType == p.Value.MapTemplateType));
            // When nothing matches, FirstOrDefault yields a pair with a null Value, which marks no
            // match.
            if (paramMapItem.Value == null)
            {
                return null;
            }
            return paramMapItem.Key;
        }

        /// <summary>
        ///     获取终端数据别名
        /// </summary>
        public string GetTerminalDataAlias(TerminalDataAliasType dataType)
        {
            // Unlike the param and table lookups, there is no language argument; the current
            // language is always used.
            if (!_terminalDataAliasItems.ContainsKey(dataType))
            {
                return string.Empty;
            }
            LanguageType languageType = GetCurrentLanguageType();
            switch (languageType)
            {
                case LanguageType.Chinese:
                    return _terminalDataAliasItems[dataType].ExportAliasCn;
                default:
                    return _terminalDataAliasItems[dataType].ExportAliasEn;
            }
        }

        /// <summary>
        ///     根据别名获取终端数据类型
        /// </summary>
        public TerminalDataAliasType? GetTerminalDataType(string alias, LanguageType languageType)
        {
            if (string.IsNullOrEmpty(alias))
            {
                return null;
            }
            // Terminal items have no template-type restriction, so only the alias and the language
            // decide the match.
            KeyValuePair<TerminalDataAliasType, AliasItem> item = LanguageType.Chinese == languageType
                                                                      ? _terminalDataAliasItems.FirstOrDefault(p => p.Value.AliasesCn.Contains(alias))
                                                                      : _terminalDataAliasItems.FirstOrDefault(p => p.Value.AliasesEn.Contains(alias));
            if (item.Value == null)
            {
                return null;
            }
            return item.Key;
        }

        /// <summary>
        ///     判断是否终端数据关键字
        /// </summary>
        internal bool IsTerminalDataAlias(string alias, TerminalDataAliasType terminalDataAliasType)
        {
            if (string.IsNullOrEmpty(alias))
            {
                return false;
            }
            // The dictionary indexer is used directly. A type defined in neither config file
            // throws KeyNotFoundException rather than returning false. Both language sets are
            // checked, so an alias in either language counts.
            AliasItem item = _terminalDataAliasItems[terminalDataAliasType];
            if (item.AliasesCn.Contains(alias))
            {
                return true;
            }
            if (item.AliasesEn.Contains(alias))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        ///     判断是否终端信息关键字
        /// </summary>
        internal bool IsTerminalInformationAlias(string alias)
        {
            if (string.IsNullOrEmpty(alias))
            {
                return false;
            }
            // Same test as IsTerminalDataAlias, fixed to TerminalInformation, with the same
            // exception if that type was never loaded.
            AliasItem item = _terminalDataAliasItems[TerminalDataAliasType.TerminalInformation];
            if (item.AliasesCn.Contains(alias))
            {
                return true;
            }
            if (item.AliasesEn.Contains(alias))
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        ///     单项参数或表格定义
        /// </summary>
        private class AliasItem
        {
            /// <summary>
            /// Set when the entry appears in a config file. Template and block loads then leave its
            /// export names alone but still add their names to the accepted sets.
            /// </summary>
            public bool IsConfigItem;
            /// <summary>
            /// Block the parameter was last inserted under, or 0 if it never had one; GetParamId
            /// filters on it.
            /// </summary>
            public int BlockId;
            /// <summary>
            ///     导出别名
            /// </summary>
            public string ExportAliasCn = string.Empty;

            /// <summary>
            /// English export name; it stays empty until a config file or the template supplies
            /// one.
            /// </summary>
            public string ExportAliasEn = string.Empty;
            /// <summary>
            ///     别名集合
            /// </summary>
            public SortedSet<string> AliasesCn = new SortedSet<string>();

            /// <summary>
            /// English accepted names. Being a set, each name is held once.
            /// </summary>
            public SortedSet<string> AliasesEn = new SortedSet<string>();

            /// <summary>
            /// True only when the id was last inserted from a 2D table's attach data template; any
            /// later insertion of the same id resets it to false.
            /// </summary>
            public bool IsAttach;

            /// <summary>
            ///     忽略原始名
            /// </summary>
            public bool IgnoreOriginalName;

            /// <summary>
            ///     限制模板类型
            /// </summary>
            public TemplateType MapTemplateType;
        }

        /// <summary>
        /// 参数别名项集合
        /// </summary>
        private Dictionary<int, AliasItem> _paramAliasItems = new Dictionary<int, AliasItem>();

        /// <summary>
        /// 块别名项集合
        /// </summary>
        private Dictionary<int, AliasItem> _tableAliasItems = new Dictionary<int, AliasItem>();

        /// <summary>
        /// 终端数据项集合
        /// </summary>
        private Dictionary<TerminalDataAliasType, AliasItem> _terminalDataAliasItems = new Dictionary<TerminalDataAliasType, AliasItem>();

        #region // 加载配置

        /// <summary>
        ///     加载配置
        /// </summary>
        private bool LoadConfig()
        {
            // Both paths are built from the application base directory, not the current working
            // directory.
            string chineseFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AliasConfigPath_CN);
            string englishFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AliasConfigPath_EU);
            // The Chinese file is checked first. If it is missing, the method returns before the
            // English file is checked, and nothing is loaded.
            if (!File.Exists(chineseFilePath))
            {
                Logger.Error(string.Format("Can not find the '{0}' file!", chineseFilePath));
                return false;
            }
            if (!File.Exists(englishFilePath))
            {
                Logger.Error(string.Format("Can not find the '{0}' file!", englishFilePath));
                return false;
            }
            try
            {
                // Chinese loads before English. Each LoadAlias call overwrites IgnoreOriginalName
                // and MapTemplateType, so for an id defined in both files, the English file's
                // values for these two flags are the ones kept.
                using (var reader = new StreamReader(chineseFilePath))
                {
                    var serializer = new XmlSerializer(typeof(AliasMapConfig));
                    var config = (AliasMapConfig)serializer.Deserialize(reader);
                    LoadAlias(config,LanguageType.Chinese);
                }
                using (var reader = new StreamReader(englishFilePath))
                {
                    var serializer = new XmlSerializer(typeof(AliasMapConfig));
                    var config = (AliasMapConfig)serializer.Deserialize(reader);
                    LoadAlias(config, LanguageType.English);
                }
            }
            catch (Exception ex)
            {
                // An exception from either file is logged and swallowed. Entries read from the
                // Chinese file before an English failure stay in the dictionaries.
                Logger.Error("LoadConfig error : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        ///     根据语言类型加载配置
        /// </summary>
        private bool LoadAlias(AliasMapConfig config, LanguageType languageType)
        {
            // An empty or missing item list returns early, which also skips that file's terminal
            // data items.
            if (config == null || config.AliasItems == null || !config.AliasItems.Any())
            {
                return false;
            }

            foreach (global::WELRITO.DataMapService.AliasItem aliasItem in config.AliasItems)
            {
                // An entry without an export name is skipped entirely, its aliases included.
                if (!string.IsNullOrEmpty(aliasItem.ExportAlias))
                {
                    // Empty alias strings are dropped, so an empty string never becomes an
                    // accepted name.
                    if (aliasItem.Aliases.Exists(p => string.IsNullOrEmpty(p)))
                    {
                        aliasItem.Aliases = aliasItem.Aliases.Where(p => !string.IsNullOrEmpty(p)).ToList();
                    }
                    AliasItem targetItem = null;
                    // ParamId takes precedence: an entry with both ids nonzero goes only to the
                    // parameter map. If both are zero, targetItem stays null and the entry is
                    // ignored.
                    if (aliasItem.ParamId != 0)
                    {
                        if (!_paramAliasItems.ContainsKey(aliasItem.ParamId))
                        {
                            _paramAliasItems.Add(aliasItem.ParamId, new AliasItem());
                        }
                        targetItem = _paramAliasItems[aliasItem.ParamId];
                    }
                    else if (aliasItem.BlockId != 0)
                    {
                        if (!_tableAliasItems.ContainsKey(aliasItem.BlockId))
                        {
                            _tableAliasItems.Add(aliasItem.BlockId, new AliasItem());
                        }
                        targetItem = _tableAliasItems[aliasItem.BlockId];
                    }
                    if (targetItem != null)
                    {
                        targetItem.IgnoreOriginalName = aliasItem.IgnoreOriginalName;
                        targetItem.MapTemplateType = aliasItem.MapTemplateType;
                        // Marks the entry so InsertParamAlias and LoadTableAlias do not replace
                        // its export names.
                        targetItem.IsConfigItem = true;
                        if (LanguageType.Chinese == languageType)
                        {
                            // The export name is also added to the accepted set, so an exported
                            // name resolves back to the same id.
                            targetItem.ExportAliasCn = aliasItem.ExportAlias;
                            if (!targetItem.AliasesCn.Contains(aliasItem.ExportAlias))
                            {
                                targetItem.AliasesCn.Add(aliasItem.ExportAlias);
                            }
                            aliasItem.Aliases.ForEach(p =>
                                                          {
                                                              if (!targetItem.AliasesCn.Contains(p))
                                                              {
                                                                  targetItem.AliasesCn.Add(p);
                                                              }
                                                          });
                        }
                        else
                        {
                            targetItem.ExportAliasEn = aliasItem.ExportAlias;
                            if (!targetItem.AliasesEn.Contains(aliasItem.ExportAlias))
                            {
                                targetItem.AliasesEn.Add(aliasItem.ExportAlias);
                            }
                            aliasItem.Aliases.ForEach(p =>
                                                          {
                                                              if (!targetItem.AliasesEn.Contains(p))
                                                              {
                                                                  targetItem.AliasesEn.Add(p);
                                                              }
                                                          });
                        }
                    }
                }
            }
            
            // Terminal entries are keyed by their enum value and take no template-type or ignore
            // flag; otherwise they merge in the same way as above.
            foreach (TerminalDataAliasItem terminalDataAliasItem in
                config.TerminalDataAliasItems)
            {
                if (!string.IsNullOrEmpty(terminalDataAliasItem.ExportAlias))
                {
                    if (terminalDataAliasItem.Aliases.Exists(p => string.IsNullOrEmpty(p)))
                    {
                        terminalDataAliasItem.Aliases = terminalDataAliasItem.Aliases.Where(p => !string.IsNullOrEmpty(p)).ToList();
                    }
                    if (!_terminalDataAliasItems.ContainsKey(terminalDataAliasItem.TerminalDataAliasType))
                    {
                        _terminalDataAliasItems.Add(terminalDataAliasItem.TerminalDataAliasType, new AliasItem());
                    }
                    AliasItem targetItem = _terminalDataAliasItems[terminalDataAliasItem.TerminalDataAliasType];
                    targetItem.IsConfigItem = true;
                    if (LanguageType.Chinese == languageType)
                    {
                        targetItem.ExportAliasCn = terminalDataAliasItem.ExportAlias;
                        if (!targetItem.AliasesCn.Contains(terminalDataAliasItem.ExportAlias))
                        {
                            targetItem.AliasesCn.Add(terminalDataAliasItem.ExportAlias);
                        }
                        terminalDataAliasItem.Aliases.ForEach(p =>
                                                                  {
                                                                      if (!targetItem.AliasesCn.Contains(p))
                                                                      {
                                                                          targetItem.AliasesCn.Add(p);
                                                                      }
                                                                  });
                    }
                    else
                    {
                        targetItem.ExportAliasEn = terminalDataAliasItem.ExportAlias;
                        if (!targetItem.AliasesEn.Contains(terminalDataAliasItem.ExportAlias))
                        {
                            targetItem.AliasesEn.Add(terminalDataAliasItem.ExportAlias);
                        }
                        terminalDataAliasItem.Aliases.ForEach(p =>
                                                                  {
                                                                      if (!targetItem.AliasesEn.Contains(p))
                                                                      {
                                                                          targetItem.AliasesEn.Add(p);
                                                                      }
                                                                  });
                    }
                }
            }
            return true;
        }

        #endregion

        #region // Load Data

        /// <summary>
        ///     加载参数别名
        /// </summary>
        private void LoadParamAlias(TemplateBase template)
        {
            // Flattens every product file from every parameter store of the template.
            IEnumerable<ProductFile> productFiles =
                    template.ParamStores.SelectMany(p => p.ProductFiles);
            var paramList = productFiles.SelectMany(p => p.Params).ToList();
            var tableList = productFiles.SelectMany(p => p.Tables).ToList();
            // Each product file has at most one 2D table, which may be null; nulls are filtered
            // out here.
            var table2dList = productFiles.Select(p => p.Table2D).Where(p => p != null).ToList();

            // Top-level params are inserted with no block id, so any BlockId set for them earlier
            // is kept.
            InsertParamAlias<ParamBase>(paramList);
            foreach (TableParam table in tableList)
            {
                InsertParamAlias<ParamBase>(table.DataTemplate.GetParamList(), table.BlockID);
                // A table's attached data is inserted with isAttach false; only the 2D attach
                // template below sets it to true.
                InsertParamAlias<ParamBase>(table.AttachedData, table.BlockID);
            }
            foreach (Table2dParam table in table2dList)
            {
                InsertParamAlias<ParamBase>(table.DataTemplate.GetParamList(), table.BlockID);
                InsertParamAlias<ParamBase>(table.AttachDataTemplate, table.BlockID,true);
            }
        }

        /// <summary>
        ///     加载虚拟参数参数别名
        /// </summary>
        private void LoadVirtualParamAlias(TemplateBase template)
        {
            IEnumerable<ProductFile> productFiles =
                    template.ParamStores.SelectMany(p => p.ProductFiles);
            var tableList = productFiles.SelectMany(p => p.Tables).ToList();
            var table2dList = productFiles.Select(p => p.Table2D).Where(p => p != null).ToList();

            foreach (TableParam table in tableList)
            {
                // Virtual params of both table kinds are inserted with their table's block id.
                InsertParamAlias<VirtualParam>(table.DataTemplate.VirtualParams, table.BlockID);
            }
            foreach (Table2dParam table in table2dList)
            {
                InsertParamAlias<VirtualParam>(table.DataTemplate.VirtualParams, table.BlockID);
            }
        }

        /// <summary>
        ///     插入参数映射项
        /// </summary>
        private void InsertParamAlias<T>(IList<T> @params, int? blockId=null,bool isAttach=false) where T : ParamBase
        {
            // A null list is skipped; an empty list adds nothing.
            if (@params == null)
            {
                return;
            }
            foreach (T param in @params)
            {
                if (!_paramAliasItems.ContainsKey(param.Id))
                {
                    _paramAliasItems.Add(param.Id, new AliasItem());
                }
                AliasItem aliasItem = _paramAliasItems[param.Id];
                // A null blockId leaves any BlockId recorded earlier.
                if (blockId != null)
                {
                    aliasItem.BlockId = blockId.Value;
                }
                aliasItem.IsAttach = isAttach;
                // IgnoreOriginalName comes only from the config files. When it is set, template
                // names neither replace export names nor join the accepted sets.
                if (!aliasItem.IgnoreOriginalName)
                {
                    // Config export names win; otherwise the latest param's names overwrite them.
                    // Accepted names always accumulate. For example, a config export name "A" for
                    // id 7 plus a param named "B" keeps the export name "A" and gives the accepted
                    // set {A, B}.
                    if (!aliasItem.IsConfigItem)
                    {
                        aliasItem.ExportAliasCn = param.AliasCn;
                        aliasItem.ExportAliasEn = param.AliasEn;
                    }
                    if (!aliasItem.AliasesCn.Contains(param.AliasCn))
                    {
                        aliasItem.AliasesCn.Add(param.AliasCn);
                    }
                    if (!aliasItem.AliasesEn.Contains(param.AliasEn))
                    {
                        aliasItem.AliasesEn.Add(param.AliasEn);
                    }
                }
            }
        }

        /// <summary>
        ///     加载块别名
        /// </summary>
        private void LoadTableAlias(TemplateBase template)
        {
            IEnumerable<ProductFile> productFiles =
                    template.ParamStores.SelectMany(p => p.ProductFiles);
            var tableList = productFiles.SelectMany(p => p.Tables).ToList();
            var table2dList = productFiles.Select(p => p.Table2D).Where(p => p != null).ToList();

            // The product is found by the template's model number; with no product, no block names
            // are added.
            DBProduct product = ModelNumberProductRelationManager.Instance.GetModelNumberProduct(template.ModelNumber);
            if (product == null)
            {
                return;
            }
            // The product's own block list serves only as a gate. The loops below look blocks up
            // in the full database block list, so any table block id known to the database is
            // named, whether or not it appears in the product's list.
            ObservableCollection<DBBlock> dbBlocks = product.GetBlocks();
            if (dbBlocks == null || !dbBlocks.Any())
            {
                return;
            }
            ObservableCollection<DBBlock> allBlocks = DataBaseAdapter.Instance.Blocks;
            foreach (TableParam table in tableList)
            {
                // A table whose block id is not in the database list gets no entry.
                DBBlock block = allBlocks.FirstOrDefault(p => p.Id == table.BlockID);
                if (block != null)
                {
                    if (!_tableAliasItems.ContainsKey(table.BlockID))
                    {
                        _tableAliasItems.Add(table.BlockID, new AliasItem());
                    }
                    AliasItem aliasItem = _tableAliasItems[table.BlockID];
                    // For these tables the database block names replace the export names only on
                    // entries that do not come from a configuration file.
                    if (!aliasItem.IgnoreOriginalName)
                    {
                        if (!aliasItem.IsConfigItem)
                        {
                            aliasItem.ExportAliasCn = block.AliasCn;
                            aliasItem.ExportAliasEn = block.AliasEn;
                        }
                        if (!aliasItem.AliasesCn.Contains(block.AliasCn))
                        {
                            aliasItem.AliasesCn.Add(block.AliasCn);
                        }
                        if (!aliasItem.AliasesEn.Contains(block.AliasEn))
                        {
                            aliasItem.AliasesEn.Add(block.AliasEn);
                        }
                    }
                }
            }
            // 2D tables differ from plain tables: export names are set only when this loop creates
            // the entry. An existing entry, whether from config or from an earlier table, keeps
            // its export names.
            foreach (Table2dParam table in table2dList)
            {
                DBBlock block = allBlocks.FirstOrDefault(p => p.Id == table.BlockID);
                if (block != null)
                {
                    if (!_tableAliasItems.ContainsKey(table.BlockID))
                    {
                        _tableAliasItems.Add(table.BlockID, new AliasItem());
                        _tableAliasItems[table.BlockID].ExportAliasCn = block.AliasCn;
                        _tableAliasItems[table.BlockID].ExportAliasEn = block.AliasEn;
                    }
                    AliasItem aliasItem = _tableAliasItems[table.BlockID];
                    // Accepted names from the block are added unless the config set
                    // IgnoreOriginalName.
                    if (!aliasItem.IgnoreOriginalName)
                    {
                        if (!aliasItem.AliasesCn.Contains(block.AliasCn))
                        {
                            aliasItem.AliasesCn.Add(block.AliasCn);
                        }
                        if (!aliasItem.AliasesEn.Contains(block.AliasEn))
                        {
                            aliasItem.AliasesEn.Add(block.AliasEn);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
