/*
 * Ties a source block of systems to two dependent blocks. One parameter in each row of the first
 * block is limited to the source IDs. One parameter in rows of the second block is limited to
 * those IDs plus a "0" entry labelled with the localized "None", and only rows whose
 * signaling-type parameter equals "1" are touched. The link supplies the source ID and alias at
 * initiative indices 0 and 1. It also supplies the first block and its parameter at passivity
 * index 0, the second block and its parameter at index 1, and the signaling-type parameter at
 * index 2. Triggers match the contact rule, and both overrides return an empty list after editing
 * in place.
 */
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule {
  public class TwoToneSystemRule : ComlpexRuleBase {
    public override int GetLinkType() {
      // Link type this rule answers to; 20116 belongs to the contact rule.
      return 20115;
    }

    public override LinkProductType GetProdcutType() {
      return LinkProductType.CPS30;
    }

    /// <summary>
    /// Returns null on any null or empty input, on args that are not a row value change, and on a
    /// default-row change.
    /// </summary>
    protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null) {
      if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any()) {
        return null;
      }
      if (args == null || !(args is CommonBase.BaseDefine.RowValueChangedArgs)) {
        return null;
      }
      if ((args as CommonBase.BaseDefine.RowValueChangedArgs).IsDefaultRow) {
        return null;
      }


      //主方变化了
      //依赖的ID
      int initiativeID = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

      //依赖的别名
      int initiativeAlias = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
      // Only the index-0 initiative entry gives the source block; entry 1 contributes just the
      // alias column.
      int initiativeBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
      BlockData dependBlockData = BlockDataFactory.Instance.FindBlockData(initiativeBlockId, template);


      //受制约的呼叫列表
      int passivityId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
      int passivityBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

      BlockData dependPassivityBlock = BlockDataFactory.Instance.FindBlockData(passivityBlockId, template);

      // Entries 1 and 2 carry param ids inside the second block. Entry 1 also names that block,
      // while entry 2's block id is not read.
      int passivityAlias = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
      int passivitySignalingTypeId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
      int passivityTwotoneBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).BlockId;
      BlockData dependtwotoneBlock = BlockDataFactory.Instance.FindBlockData(passivityTwotoneBlockId, template);


      List<RowItemParam> passivityRows = new List<RowItemParam>(dependPassivityBlock.Table.RowParams);
      passivityRows.Add(dependPassivityBlock.Table.DataTemplate);
      //Key:主方id Value:主方别名
      Dictionary<string, string> dic = new Dictionary<string, string>();
      // First pass: with no preset entry, an unknown value falls back to the first source ID, or
      // to null if the source block is empty.
      SetParamBaseRanges(dependBlockData, passivityRows, initiativeID, initiativeAlias, passivityId, dic);
      List<RowItemParam> templist = new List<RowItemParam>(dependtwotoneBlock.Table.RowParams);
      templist.Add(dependtwotoneBlock.Table.DataTemplate);
      // The filter also covers the appended template row, so the template is constrained only when
      // its own signaling type is "1".
      templist = templist.Where(x => x.GetParamByParamId(passivitySignalingTypeId).Value == "1").ToList();
      // Because dic1 starts with "0", the fallback lands on "0" (None) rather than on a system ID.
      // Example: source IDs "3" and "4" give keys 0, 3 and 4, so a value of "9" becomes "0". A
      // source row whose ID is "0" makes Add throw.
      Dictionary<string, string> dic1 = new Dictionary<string, string>() {{"0", LanguagePackage.FindKey("None")}};
      SetParamBaseRanges(dependBlockData, templist, initiativeID, initiativeAlias, passivityAlias, dic1);

      // The changes were written in place; this empty list differs from the null returned by the
      // early exits.
      return new List<ParamBase>();
    }

    protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null) {
      if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any()) {
        return null;
      }

      // Only null args, or batch add, batch delete and single delete events, get past this check.
      if (args != null && !(args is CommonBase.BaseDefine.BatchAddRowArgs) && !(args is CommonBase.BaseDefine.BatchDeleteRowArgs) && !(args is CommonBase.BaseDefine.DeleteRowArgs)) {
        return null;
      }
      int initiativeID = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
      int initiativeAlias = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
      int initiativeBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
      BlockData dependBlockData = BlockDataFactory.Instance.FindBlockData(initiativeBlockId, template);
      // Same layout, read from the block entries: passivityParamId holds a block id, and
      // passivityCallListId holds the first-pass parameter id.
      int passivityParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
      int passivityCallListId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
      BlockData dependPassivityBlock = BlockDataFactory.Instance.FindBlockData(passivityParamId, template);
      int passivityAlias = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
      int passivitySignalingTypeId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
      int passivityTwotoneBlockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).BlockId;
      BlockData dependtwotoneBlock = BlockDataFactory.Instance.FindBlockData(passivityTwotoneBlockId, template);
      List<RowItemParam> passivityRows = new List<RowItemParam>(dependPassivityBlock.Table.RowParams);
      passivityRows.Add(dependPassivityBlock.Table.DataTemplate);
      //Key:主方id Value:主方别名
      Dictionary<string, string> dic = new Dictionary<string, string>();


      SetParamBaseRanges(dependBlockData, passivityRows, initiativeID, initiativeAlias, passivityCallListId, dic);
      List<RowItemParam> templist = new List<RowItemParam>(dependtwotoneBlock.Table.RowParams);
      templist.Add(dependtwotoneBlock.Table.DataTemplate);
      templist = templist.Where(x => x.GetParamByParamId(passivitySignalingTypeId).Value == "1").ToList();
      Dictionary<string, string> dic1 = new Dictionary<string, string>() {{"0", LanguagePackage.FindKey("None")}};
      SetParamBaseRanges(dependBlockData, templist, initiativeID, initiativeAlias, passivityAlias, dic1);


      return new List<BlockData>();
    }

    /// <summary>
    /// Adds the source rows to whatever dic already holds, then applies it to exactly one parameter
    /// per dependent row.
    /// </summary>
    private void SetParamBaseRanges(BlockData systemBlock, List<RowItemParam> passivityRows, int systemIDId, int systemAliasId, int passivityParamId, Dictionary<string, string> dic) {
      foreach (var t in new List<RowItemParam>(systemBlock.Table.RowParams)) {
        var id = t.GetParamByParamId(systemIDId);
        var alias = t.GetParamByParamId(systemAliasId);
        // Duplicate ID values, including one equal to a preset key, make Add throw
        // ArgumentException.
        dic.Add(id.Value, alias.Value);
      }

      foreach (RowItemParam passivityRow in passivityRows) {
        var passivityParam = passivityRow.GetParamByParamId(passivityParamId);
        // The same dic instance is handed to every row's parameter.
        passivityParam.SetRange(dic, true);
        if (!dic.ContainsKey(passivityParam.Value)) {
          // FirstOrDefault takes the first key enumerated; on an empty map it yields a default
          // pair with a null key.
          passivityParam.Value = dic.FirstOrDefault().Key;
        }
      }
    }
  }
}
