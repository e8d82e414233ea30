/*
 * Keeps two drop-down columns of a fixed-station table in step with a folder table and a scan-list
 * table, and copies a GPS state between rows that share a group value. AppliedPassivityParamRule
 * picks the work by event type. With no event it builds both lists. A value change, table add or
 * table delete rebuilds only the affected list. A row edit or row insert runs the GPS copy.
 * SetFolderList and SetScanList follow the same pattern: build a key-to-name dictionary that
 * starts with the "-1"/None entry, give it to the passive parameter and every row, then reset row
 * values that are no longer keys.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// 固定台速报/固定台扫描名单关联规则
    /// </summary>
    public class DRANONOFixedLAApplicationRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// 无文件夹和扫描名列表时，显示的默认值
        /// </summary>
        private const int DefaultValue = -1;

        /// <summary>
        /// 获取当前环节关联的产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        /// <summary>
        /// 获取当前关联类型
        /// </summary>
        /// <returns>当前关联类型</returns>
        public override int GetLinkType()
        {
            return 4244;
        }

        /// <summary>
        /// 改参规则：文件夹列表（固定台速报编号表/文件夹表）
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        private void SetFolderList(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template)
        {
            // Initiative slot 0 gives the attached-data id that holds each folder's key. Slot 1
            // gives the row's enable flag, and slot 2's block identifies the folder table when
            // tables are added or removed.
            var folderIFormula = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0);
            int _StaticFolderID = folderIFormula.ParamId;
            var dic = new Dictionary<string, string>();
            // The "-1" to localized None entry always comes first, so a row reset to DefaultValue
            // still shows a valid choice.
            dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            var folderBlockData = BlockDataFactory.Instance.FindBlockData(folderIFormula.BlockId, template);
            // Example: a row named "Folder A" with key attachment "3" and a slot-1 value of "2"
            // adds the entry "3" to "Folder A". Rows with an empty name are skipped whatever their
            // attachments.
            for (int i = 0; i < folderBlockData.Table2D.TableParams.Count; i++)
            {
                var p = folderBlockData.Table2D.TableParams[i];
                string name = p.Name;
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                // Slot 1 names the attached value that marks a row as usable. When that value is
                // missing or equals "0", the row is left out of the list.
                var no = p.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);
                if (no != null && !no.Value.Equals("0"))
                {
                    var folderId = p.AttachedData.FirstOrDefault(x => x.Id == _StaticFolderID);
                    // A row without a key attachment maps to "-1", which already exists, so the
                    // ContainsKey check drops it. When keys repeat, the first row's name wins.
                    string key = folderId == null ? DefaultValue.ToString() : folderId.Value;
                    if(!dic.ContainsKey(key))
                        dic.Add(key,name);
                }
            }
            // DGNA folder names from the helper are appended after the table entries, so both
            // sources feed the same drop-down.
            var dgnalist = DgnaFloderHelper.Instance.GetDgnaFloderTableNameDic(template);
            foreach (var item in dgnalist)
            {
                dic.Add(item.Key, item.Value);
            }
            // Passive slot 0 is the fixed-station folder column that receives the rebuilt list.
            var fixedlaId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0);
            var pm = passivityParamBases.FirstOrDefault(u => u.Id == fixedlaId.ParamId);
            // The matching passive parameter gets the new range and is reset to "-1" before the
            // table rows are handled.
            pm.SetRange(dic);
            pm.SetRamValue(DefaultValue.ToString());
            // Each row's parameter gets the range and a per-row value check, because rows can
            // point to different keys.
            var rowlist = BlockDataFactory.Instance.FindBlockData(fixedlaId.BlockId, template).Table.RowParams;//被动参数列表重置下拉数据源
            foreach (var r in rowlist)
            {
                var c = r.GetParamByParamId(fixedlaId.ParamId);
                c.SetRange(dic);
                string v = c.Value == DefaultValue.ToString() ? DefaultValue.ToString() : c.Value;//可能存在文件夹被删除的情况
                //下拉值重置会导致value为空
                if (!dic.ContainsKey(v))
                {
                    c.SetRamValue(DefaultValue.ToString());
                    continue;
                }
                c.SetRamValue(v.ToString());
            }
        }

        /// <summary>
        /// 改参规则：扫描名列表（固定台速报编号表/扫描名单表）
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        private void SetScanList(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template)
        {
            // This uses the same steps as SetFolderList with the scan slots. Slot 3 gives the key
            // attachment id, slot 4 the enable flag and passive slot 1 the target column. No DGNA
            // entries are added to this list.
            var scanListIFormula = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3);
            int _ScanID = scanListIFormula.ParamId; //扫描名作为下拉数据，名称列的参数项id；
            var dic = new Dictionary<string, string>();
            dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            var scanListBlockData = BlockDataFactory.Instance.FindBlockData(scanListIFormula.BlockId, template);
            for (int i = 0; i < scanListBlockData.Table2D.TableParams.Count; i++)
            {
                var p = scanListBlockData.Table2D.TableParams[i];
                string name = p.Name;
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                var no = p.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 4).ParamId);
                if (no != null && !no.Value.Equals("0"))
                {
                    var scanId = p.AttachedData.FirstOrDefault(x => x.Id == _ScanID);
                    string key = scanId == null ? DefaultValue.ToString() : scanId.Value;
                    if (!dic.ContainsKey(key))
                        dic.Add(key, name);
                }
            }
            var fixedScaId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1);
            var pm = passivityParamBases.FirstOrDefault(u => u.Id == fixedScaId.ParamId);
            pm.SetRange(dic);
            pm.SetRamValue(DefaultValue.ToString());
            var rowlist = BlockDataFactory.Instance.FindBlockData(fixedScaId.BlockId, template).Table.RowParams;//被动参数列表重置下拉数据源
            foreach (var r in rowlist)
            {
                var c = r.GetParamByParamId(fixedScaId.ParamId);
                c.SetRange(dic);
                string v = c.Value == DefaultValue.ToString() ? DefaultValue.ToString() : c.Value;//可能存在扫描名单被删除的情况
                //下拉值重置会导致value为空
                if (!dic.ContainsKey(v))
                {
                    c.SetRamValue(DefaultValue.ToString());
                    continue;
                }
                c.SetRamValue(v.ToString());
            }
        }
        /// <summary>
        /// 改参规则：GPS工作状态(同步上报GPS工作状态，反控激活GPS短信)
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="row"></param>
        /// <param name="template"></param>
        private void SetGPSAction(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,RowItemParam row, TemplateBase template)
        {
            // Passive slot 2 is the grouping column and initiative slot 6 the GPS state. Both are
            // read from the given row, so that row must carry both parameters.
            var passivityId = relation.PassivityParamCollection.FirstOrDefault(y=>y.Index==2);
            var passivityBlockData = BlockDataFactory.Instance.FindBlockData(passivityId.BlockId, template);
            var currentPassivityParam = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x=>2==x.Index).ParamId);
            var currentInitiativeParam = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId);
            // Nothing changes if the block or either parameter of the given row cannot be found.
            if (passivityBlockData == null || currentPassivityParam == null || currentInitiativeParam == null)
                return;
            // Example: if the given row has group "5" and GPS "1", every row in the table with
            // group "5" and another GPS value is set to "1". The value is assigned through the
            // Value setter, not SetRamValue.
            foreach (var grp in passivityBlockData.Table.RowParams)
            {
                var paramPassivity = grp.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);
                var paramInitiative = grp.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId);
                if (paramPassivity.Value == currentPassivityParam.Value && currentInitiativeParam.Value != paramInitiative.Value)
                {
                    paramInitiative.Value = currentInitiativeParam.Value;
                }
            }
        }
        /// <summary>
        /// 执行被动参数关联规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="relation">基础规则</param>
        /// <param name="args">事件参数</param>
        /// <param name="template">数据模板</param>
        /// <returns>被动参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing or empty input gives null instead of the passive collection.
            if (initiativeParamBases == null || !initiativeParamBases.Any() || passivityParamBases == null || !passivityParamBases.Any() || relation == null || template == null)
            {
                return null;
            }
            // With no event both lists are built. None of the later type checks match null, so the
            // call then returns the collection.
            if (args == null)   //初始关联
            {
                SetFolderList(initiativeParamBases, passivityParamBases, relation, args, template);
                SetScanList(initiativeParamBases, passivityParamBases, relation, args, template);
            }
            if (args is CommonBase.BaseDefine.ValueChangedArgs)
            {
                //参数修改事件
                var arg = args as CommonBase.BaseDefine.ValueChangedArgs;
                // Slots 0 to 2 belong to the folder table, and slots of 3 and above, which include
                // slot 6, go to the scan list. Only the first matching branch runs.
                if (relation.InitiativeParamCollection.Where(x=>x.Index<3).Any(y => arg.CurrentParamBase.Id.Equals(y.ParamId)))   //修改文件夹名称/DGNA报文名/文件编号/文件内容类型
                {
                    SetFolderList(initiativeParamBases, passivityParamBases, relation, args, template);
                }
                else if (relation.InitiativeParamCollection.Where(x=>x.Index>=3).Any(y => arg.CurrentParamBase.Id.Equals(y.ParamId)))   //修改扫描名称/台扫描编号/名单编号/扫描名单类型
                {
                    SetScanList(initiativeParamBases, passivityParamBases, relation, args, template);
                }
            }
            else if (args is CommonBase.BaseDefine.RowValueChangedArgs)
            {
                //行参数修改事件
                var arg = args as CommonBase.BaseDefine.RowValueChangedArgs;
                // Only edits to the slot-6 GPS column are spread to other rows of the same group.
                if (arg.ParamId == relation.InitiativeParamCollection.FirstOrDefault(x => 6 == x.Index).ParamId)
                {
                    SetGPSAction(initiativeParamBases, passivityParamBases, relation, arg.CurrentRow, template);
                }
                
            }
            else if (args is CommonBase.BaseDefine.BatchAddRowArgs || args is AddRowArgs)
            {
                //表添加行事件
                if (args is BatchAddRowArgs)
                {
                    TableParam table = (args as BatchAddRowArgs).CurrentTable;
                    int count = (args as BatchAddRowArgs).AddCount;
                    // rows - count points at the first added row when new rows sit at the end. For
                    // example, 10 rows after adding 3 gives index 7, whose GPS value is copied
                    // across its group.
                    int rows = table.RowParams.Count;
                    SetGPSAction(initiativeParamBases, passivityParamBases, relation, table.RowParams[rows - count], template);
                }
                else
                {
                    // A single added row is its own copy source.
                    SetGPSAction(initiativeParamBases, passivityParamBases, relation, (args as AddRowArgs).CurrentRow, template);
                }
            }

            if (args is CommonBase.BaseDefine.AddTableArgs || args is CommonBase.BaseDefine.DeleteTableArgs) //表增删
            {
                // dynamic lets a single GetBlockId call serve both table event types, bound at
                // runtime.
                dynamic obj = args;
                // Adding or removing the folder table, found by the block of initiative slot 2,
                // rebuilds the folder list. The scan table is found by the block of slot 5.
                if (obj.GetBlockId().Equals(relation.InitiativeParamCollection.FirstOrDefault(y => 2 == y.Index).BlockId))   //修改文件夹名称/DGNA报文名/文件编号/文件内容类型
                {
                    SetFolderList(initiativeParamBases, passivityParamBases, relation, args, template);
                }
                else if (obj.GetBlockId().Equals(relation.InitiativeParamCollection.FirstOrDefault(y => 5 == y.Index).BlockId))   //修改扫描名称/台扫描编号/名单编号/扫描名单类型
                {
                    SetScanList(initiativeParamBases, passivityParamBases, relation, args, template);
                }
            }
            // The same passive collection is returned after its parameters were updated in place.
            return passivityParamBases;
        }
    }
}
