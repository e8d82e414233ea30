/*
 * Rebuilds each scan list page of block 619 from imported pages. Every source row's alias is
 * matched against the template's digital channel aliases first, then the analog ones, and becomes
 * a read-only row holding the channel's index, type and alias. An alias equal to the localized
 * current-channel text becomes a row with index 65535, and a page left empty gets one such row.
 * Existing template pages are cleared and reused by position, and further pages are added as
 * needed. SetTablePriorityChannelValues then renumbers the page's real channels and maps the first
 * and second priority channel aliases onto those numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.ErrorService;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// 扫描列表表-->扫描列表表转换类
    /// </summary>
    internal class ScanListImport : ImportConvertBase
    {
        private readonly int _digitalChannelBlockId = 1;            //对应MMI 数字信道的blockId
        private readonly int _digitalChannelAliasParamId = 1;       //对应MMI 数字信道的信道别名Id
        private readonly int _analogChannelBlockId = 4;             //对应MMI 模拟信道的blockId
        private readonly int _analogChannelAliasParamId = 77;       //对应MMI 模拟信道的信道别名Id

        private readonly int _scanAliasParamId = -7;                //对应MMI 扫描列表的信道别名Param id
        private readonly int _channelTypeParamId = 1183;            //对应MMI 扫描列表的信道类型参数Id
        private readonly int _channelIndexParamId = 1182;           //对应MMI 扫描列表的信道索引参数Id
        private readonly int _firstPriorityChannelParamId = 1193;   //对应MMI 扫描列表的第一优先信道参数Id
        private readonly int _firstPriorityChannelTypeParamId = 1194;   //对应MMI 扫描列表的第一优先信道类型参数Id
        private readonly int _secondPriorityChannelParamId = 1196;      //对应MMI 扫描列表的第二优先信道参数Id
        private readonly int _secondPriorityChannelTypeParamId = 1197;  //对应MMI 扫描列表的第二优先信道类型参数Id
        private readonly int _currentChanelIndex = 65535;               //当前信道索引值

        #region └构造函数

        /// <summary>
        /// Registers the scan list's alias (virtual id -7), channel type, channel index and both
        /// priority channel parameters with their type parameters. It declares the digital and
        /// analog channel alias parameters as dependencies.
        /// </summary>
        public ScanListImport()
        {
            ParamIds.Add(_scanAliasParamId);
            ParamIds.Add(_channelTypeParamId);
            ParamIds.Add(_channelIndexParamId);
            ParamIds.Add(_firstPriorityChannelParamId);
            ParamIds.Add(_firstPriorityChannelTypeParamId);
            ParamIds.Add(_secondPriorityChannelParamId);
            ParamIds.Add(_secondPriorityChannelTypeParamId);

            BlockId = 619;

            DependencyItems.Add(new DependencyItem(_digitalChannelBlockId, _digitalChannelAliasParamId));
            DependencyItems.Add(new DependencyItem(_analogChannelBlockId, _analogChannelAliasParamId));
        }

        #endregion

        #region └公开方法

        public override void ImportConvert(object sourceData,
            FileBusinessData businessData, TemplateBase template)
        {
            if (sourceData == null ||
                businessData == null ||
                template == null )
            {
                return;
            }

            if (!(sourceData is Table2DInformation))
            {
                return;
            }

            var dstTable = sourceData as Table2DInformation;
            // Both channel blocks must be present in the business data, otherwise the import stops
            // with error 1245187. These lookups serve only this check.
            var digitalChannelInfo =
                businessData.TablesData.FirstOrDefault(p => p.BlockId == _digitalChannelBlockId);
            var analogChannelInfo =
                businessData.TablesData.FirstOrDefault(p => p.BlockId == _analogChannelBlockId);
            if (digitalChannelInfo == null || analogChannelInfo == null)
            {
                throw new ErrorCodeException(1245187, "");
            }

            //把所有数字信道的别名和值放入字典
            var digitalAliasesBlockData = BlockDataFactory.Instance.FindBlockData(_digitalChannelBlockId, template);
            if (digitalAliasesBlockData == null || digitalAliasesBlockData.Table == null)
            {
                return;
            }
            // Keys start at 1, so each key is the channel's 1-based row position. For example, the
            // third digital channel row is keyed "3".
            var digitalChannelAliases = GetAliases(digitalAliasesBlockData.Table, _digitalChannelAliasParamId, 1);

            //把所有模拟信道的别名和值放入字典
            var analogAliasesBlockData = BlockDataFactory.Instance.FindBlockData(_analogChannelBlockId, template);
            if (analogAliasesBlockData == null || analogAliasesBlockData.Table == null)
            {
                return;
            }
            var analogChannelAliases = GetAliases(analogAliasesBlockData.Table, _analogChannelAliasParamId, 1);

            var blockData = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template);
            var toTable = blockData.Table2D;
            // Falls back to the literal key text when the language package returns null or empty,
            // so current-channel rows always have a matchable alias.
            var currentChAlias = LanguagePackage.FindKey("CurrentChanel");
            if (string.IsNullOrEmpty(currentChAlias))
            {
                currentChAlias = "CurrentChanel";
            }
            
            for (var i = 0; i < dstTable.TablesData.Count; i++)
            {
                var sourceTable = dstTable.TablesData[i];
                TableParam destTable = null;

                // Reused pages lose all their rows, and their name is then overwritten from the
                // source. Template pages beyond the imported count are not touched here.
                if (i < toTable.TableParams.Count)
                {
                    destTable = toTable.TableParams[i];
                    destTable.RowParams.Clear();
                }
                else
                {
                    destTable = toTable.AddPage();
                }

                destTable.Name = sourceTable.Name;
                foreach (var item in sourceTable.TableData)
                {
                    var aliasParam =
                        item.ParamsData.FirstOrDefault(p => p.Id == _scanAliasParamId);

                    // Source rows with no alias or an empty alias produce no row.
                    if (aliasParam == null || string.IsNullOrEmpty(aliasParam.Value))
                    {
                        continue;
                    }

                    // A FirstOrDefault miss on a dictionary yields a default pair with a null
                    // Value, hence the empty check. Digital is tried first, so an alias found in
                    // both lists becomes a digital row with type 0.
                    var digitalKv = digitalChannelAliases.FirstOrDefault(p=>p.Value == aliasParam.Value);
                    if (!string.IsNullOrEmpty(digitalKv.Value))
                    {       
                        var row = new RowItemParam(toTable.DataTemplate);
                        SetRowValues(row, digitalKv.Key, aliasParam.Value, 0);
                        destTable.RowParams.Add(row);
                        continue;
                    }

                    var analogKv =analogChannelAliases.FirstOrDefault(p => p.Value == aliasParam.Value);
                    if (!string.IsNullOrEmpty(analogKv.Value))
                    {
                        var row = new RowItemParam(toTable.DataTemplate);
                        SetRowValues(row, analogKv.Key, aliasParam.Value, 1);
                        destTable.RowParams.Add(row);
                        continue;
                    }

                    // The current-channel row passes no type, so its channel type parameter keeps
                    // whatever value the new row starts with.
                    if (aliasParam.Value.Equals(currentChAlias))
                    {
                        var row = new RowItemParam(toTable.DataTemplate);
                        SetRowValues(row, _currentChanelIndex.ToString(), currentChAlias);
                        destTable.RowParams.Add(row);
                    }
                }

                // Guarantees at least one row per page. A page whose aliases all failed to match
                // gets a single current-channel row with index 65535.
                if (!destTable.RowParams.Any())
                {
                    var row = new RowItemParam(toTable.DataTemplate);
                    SetRowValues(row, _currentChanelIndex.ToString(), currentChAlias);
                    destTable.RowParams.Add(row);
                }

                // Only the alias texts are passed, because priority channels are renumbered by
                // their position on this page, not by their channel-table key.
                SetTablePriorityChannelValues(sourceTable, destTable, digitalChannelAliases.Values, analogChannelAliases.Values);
            }
        }

        #endregion

        #region └私有方法

        /// <summary>
        /// 设置表的优先信道值
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="destTable"></param>
        /// <param name="digitalChannelAliases"></param>
        /// <param name="analogChannelAliases"></param>
        private void SetTablePriorityChannelValues(
            TableInformation sourceTable,
            TableParam destTable,
            IEnumerable<string> digitalChannelAliases,
            IEnumerable<string> analogChannelAliases)
        {
            if (sourceTable == null || destTable == null)
            {
                return;
            }

            //获取指令中提供的第一、第二优先信道参数信息
            var sourceFirstPriorityChannelParam =
                sourceTable.AttachParams.SelectMany(p => p.ParamsData).FirstOrDefault(p => p.Id == _firstPriorityChannelParamId);
            var sourceSecondPriorityChannelParam =
                sourceTable.AttachParams.SelectMany(p => p.ParamsData).FirstOrDefault(p => p.Id == _secondPriorityChannelParamId);

            if (sourceFirstPriorityChannelParam == null || sourceSecondPriorityChannelParam == null)
            {
                return;
            }

            //获取指定的第一、二优先参数和类型
            var firstPriorityChannelParam = destTable.AttachedData.FirstOrDefault(p => p.Id == _firstPriorityChannelParamId);
            var firstPriorityChannelTypeParam = destTable.AttachedData.FirstOrDefault(p => p.Id == _firstPriorityChannelTypeParamId);

            var secondPriorityChannelParam = destTable.AttachedData.FirstOrDefault(p => p.Id == _secondPriorityChannelParamId);
            var secondPriorityChannelTypeParam = destTable.AttachedData.FirstOrDefault(p => p.Id == _secondPriorityChannelTypeParamId);

            if (firstPriorityChannelParam == null || firstPriorityChannelTypeParam == null 
                || secondPriorityChannelParam == null || secondPriorityChannelTypeParam == null)
            {
                return;
            }

            // The page's real channels are numbered 1, 2, ... in row order, as the scan list's
            // priority channel rules number them. Rows whose alias is not a real channel, such as
            // the current-channel row, are left out.
            var aliases = new Dictionary<string, string>();
            // Only the values of GetAliases are used, in row order, so its own keys are
            // irrelevant. For example, rows for digital "A", the current channel, and analog "B"
            // give "1"→A and "2"→B.
            foreach (var alias in GetAliases(destTable, _scanAliasParamId, 0).Values)
            {
                if (digitalChannelAliases.Contains(alias) || 
                    analogChannelAliases.Contains(alias))
                {
                    aliases.Add((aliases.Count + 1).ToString(), alias);
                }
            }
            // Adds "None" under key "0" and current channel under 65535. Channel keys start at 1,
            // so neither collides with them.
            aliases.Add(0.ToString(), LanguagePackage.FindKey("None"));
            aliases.Add(_currentChanelIndex.ToString(), LanguagePackage.FindKey("CurrentChanel"));
            // The source priority channel is matched by alias text. If it names no channel on this
            // page and is neither None nor the current channel, the destination parameter keeps
            // its old range and value.
            var firstPriorityKv =
                 aliases.FirstOrDefault(p => p.Value == sourceFirstPriorityChannelParam.Value);    
            if (!string.IsNullOrEmpty(firstPriorityKv.Value))
            {
                firstPriorityChannelParam.SetRange(aliases);
                firstPriorityChannelParam.Value = firstPriorityKv.Key.ToString();

                // The type is 1 only when the alias is in the analog list, and 0 otherwise,
                // including for None and the current channel.
                if (analogChannelAliases.Contains(sourceFirstPriorityChannelParam.Value))
                {
                    firstPriorityChannelTypeParam.Value = 1.ToString();
                }
                else
                {
                    firstPriorityChannelTypeParam.Value = 0.ToString();
                }
            }

            // The second priority channel follows the same matching and typing rules as the first,
            // against the same alias dictionary.
            var secondPriorityKv =
                 aliases.FirstOrDefault(p => p.Value == sourceSecondPriorityChannelParam.Value);
            if (!string.IsNullOrEmpty(secondPriorityKv.Value))
            {
                secondPriorityChannelParam.SetRange(aliases);
                secondPriorityChannelParam.Value = secondPriorityKv.Key.ToString();

                if (analogChannelAliases.Contains(sourceSecondPriorityChannelParam.Value))
                {
                    secondPriorityChannelTypeParam.Value = 1.ToString();
                }
                else
                {
                    secondPriorityChannelTypeParam.Value = 0.ToString();
                }
            }
        }

        /// <summary>
        /// 根据index别名、通道类型 设置信道行中预置指引和只读信道参数的值
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index">行中信道index</param>
        /// <param name="alias">行中信道别名</param>
        /// <param name="type">行中信道类型参数的值</param>
        private void SetRowValues(RowItemParam row, string index, string alias, int? type = null)
        {
            // Returns without changes if the row is null or lacks any of the type, index or
            // virtual alias parameters.
            if (row == null) return;
            var channelTypeParam = row.GetParamByParamId(_channelTypeParamId);
            var channelIndexParam = row.GetParamByParamId(_channelIndexParamId);
            var aliasParam = row.GetVirtualParamById(_scanAliasParamId);
            if (channelTypeParam == null || channelIndexParam == null || aliasParam == null) return;
            channelIndexParam.Value = index;
            aliasParam.Value = alias;
            if (type.HasValue)
            {
                channelTypeParam.Value = type.Value.ToString();
            }
            // Attaches the row's index and type parameters to its alias parameter.
            aliasParam.IndexPb = channelIndexParam;
            aliasParam.TypePb = channelTypeParam;
            // Every row built by this import is marked not editable.
            row.CanEdit = false;
        }

        /// <summary>
        /// 获取表中各行的别名和值
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        /// <param name="aliasId"></param>
        /// <param name="startIndex"></param>
        private Dictionary<string, string> GetAliases(TableParam table, int aliasId, int startIndex)
        {
            // Maps each row's position plus startIndex, as a string, to the UiValue of the
            // parameter with aliasId. Rows without that parameter are skipped, but their positions
            // stay counted. With startIndex 1 and three rows the keys are "1", "2" and "3". Keys
            // come from distinct positions, so Add never meets a duplicate key, and a null or
            // empty table yields an empty dictionary.
            var aliases = new Dictionary<string, string>();
            if (table == null || !table.RowParams.Any())
            {
                return aliases;
            }
            for (var i = 0; i < table.RowParams.Count; i++)
            {
                var row = table.RowParams[i];
                var aliasParam = row.GetParamByParamId(aliasId);
                if (aliasParam != null)
                {
                    aliases.Add((i + startIndex).ToString(), aliasParam.UiValue);
                }
            }
            return aliases;
        }
        #endregion
    }
}
