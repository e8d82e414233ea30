/*
 * Restricts up to six call-list parameters on each row of a dependent block, plus its template
 * row, to the ID values found in a source block, labelled with each source row's alias. Both
 * overrides read the same layout from the link: the source ID and alias parameters at initiative
 * indices 0 and 1, and the dependent block and its call lists at passivity indices 0 to 5. The
 * parameter override runs on a non-default row value change. The block override runs on no args or
 * on a row add or delete. Both then share one pass that edits parameters in place and return an
 * empty list.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule {
  public class TwoToneContactRule : ComlpexRuleBase {
    /// <summary>
    /// Link type this rule answers to; the system rule beside it returns 20115.
    /// </summary>
    public override int GetLinkType() {
      return 20116;
    }

    public override LinkProductType GetProdcutType() {
      return LinkProductType.CPS30;
    }

    /// <summary>
    /// Reacts only to an edit of a non-default row. Any null or empty input, any other args type,
    /// or a default row returns null before any block is looked up.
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

      // The source block comes from the index-0 initiative entry, whose param id is the ID column;
      // entry 1 supplies only the alias column.
      int initiativeBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
      BlockData dependBlockData = BlockDataFactory.Instance.FindBlockData(initiativeBlockId, template);


      //受制约的呼叫列表
      int passivityBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

      // Passivity entries 0 to 5 each name one call-list parameter, but the block is taken from
      // entry 0 alone, so all six are read from that one block.
      int passivityCallListId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;    //呼叫列表1

      int passivityCallListId1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;   //呼叫列表2

      int passivityCallListId2 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;   //呼叫列表3

      int passivityCallListId3 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;   //呼叫列表4

      int passivityCallListId4 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;   //呼叫列表5

      int passivityCallListId5 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;   //呼叫列表6


      BlockData dependPassivityBlock = BlockDataFactory.Instance.FindBlockData(passivityBlockId, template);


      //Key:主方id Value:主方别名
      Dictionary<string, string> dic = new Dictionary<string, string>();

      // The rows are copied and the template row is appended, so the template is constrained
      // together with the existing rows.
      List<RowItemParam> passivityRows = new List<RowItemParam>(dependPassivityBlock.Table.RowParams);
      passivityRows.Add(dependPassivityBlock.Table.DataTemplate);
      SetParamBaseRanges(dependBlockData, passivityRows, initiativeID, initiativeAlias, dic, passivityCallListId, passivityCallListId1, passivityCallListId2, passivityCallListId3, passivityCallListId4,
                         passivityCallListId5);

      // The work is done in place, so an empty list is returned here, unlike the null of the early
      // exits.
      return new List<ParamBase>();
    }

    protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null) {
      if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any()) {
        return null;
      }

      // Null args pass this check, as do batch add, batch delete and single delete events; any
      // other event type returns null.
      if (args != null && !(args is CommonBase.BaseDefine.BatchAddRowArgs) && !(args is CommonBase.BaseDefine.BatchDeleteRowArgs) && !(args is CommonBase.BaseDefine.DeleteRowArgs)) {
        return null;
      }
      int initiativeID = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
      int initiativeAlias = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
      int initiativeBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
      BlockData dependBlockData = BlockDataFactory.Instance.FindBlockData(initiativeBlockId, template);
      // Same layout as the parameter rule, but read from the block entries; despite its name,
      // passivityParamId holds the dependent block id from entry 0.
      int passivityParamId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
      int passivityCallListId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
      int passivityCallListId1 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
      int passivityCallListId2 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
      int passivityCallListId3 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;
      int passivityCallListId4 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4).ParamId;
      int passivityCallListId5 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5).ParamId;

      BlockData dependPassivityBlock = BlockDataFactory.Instance.FindBlockData(passivityParamId, template);

      //Key:主方id Value:主方别名
      Dictionary<string, string> dic = new Dictionary<string, string>();
      List<RowItemParam> passivityRows = new List<RowItemParam>(dependPassivityBlock.Table.RowParams);
      passivityRows.Add(dependPassivityBlock.Table.DataTemplate);
      SetParamBaseRanges(dependBlockData, passivityRows, initiativeID, initiativeAlias, dic, passivityCallListId, passivityCallListId1, passivityCallListId2, passivityCallListId3, passivityCallListId4,
                         passivityCallListId5);


      return new List<BlockData>();
    }


    /// <summary>
    /// Fills dic from the source rows first, then applies that one map to all six call lists of
    /// every dependent row.
    /// </summary>
    private void SetParamBaseRanges(BlockData contactBlock, List<RowItemParam> passivityRows, int callIDId, int cgalsaRexsId, Dictionary<string, string> dic, int callListId,
                                    int callListId1, int callListId2, int callListId3, int callListId4, int callListId5) {
      foreach (var t in new List<RowItemParam>(contactBlock.Table.RowParams)) {
        var id = t.GetParamByParamId(callIDId);
        var alias = t.GetParamByParamId(cgalsaRexsId);
        // Dictionary.Add throws ArgumentException when two source rows share an ID value, leaving
        // dic partly filled.
        dic.Add(id.Value, alias.Value);
      }

      foreach (RowItemParam passivityRow in passivityRows) {
        var callList = passivityRow.GetParamByParamId(callListId);
        var callList1 = passivityRow.GetParamByParamId(callListId1);
        var callList2 = passivityRow.GetParamByParamId(callListId2);
        var callList3 = passivityRow.GetParamByParamId(callListId3);
        var callList4 = passivityRow.GetParamByParamId(callListId4);
        var callList5 = passivityRow.GetParamByParamId(callListId5);

        // Each of the six lists is handled alike, in order, against the same dic.
        SetParamBaseRange(dic, callList);
        SetParamBaseRange(dic, callList1);
        SetParamBaseRange(dic, callList2);
        SetParamBaseRange(dic, callList3);
        SetParamBaseRange(dic, callList4);
        SetParamBaseRange(dic, callList5);
      }
    }

    /// <summary>
    /// Example: source rows ("1","A") and ("2","B") give dic {1:A, 2:B}, and a list holding "5" is
    /// reset to "1", the first key enumerated. If the source block has no rows, FirstOrDefault
    /// returns a default pair, and the value becomes null.
    /// </summary>
    private void SetParamBaseRange(Dictionary<string, string> dic, ParamBase callList) {
      callList.SetRange(dic, true);
      if (!dic.ContainsKey(callList.Value)) {
        callList.Value = dic.FirstOrDefault().Key;
      }
    }
  }
}
