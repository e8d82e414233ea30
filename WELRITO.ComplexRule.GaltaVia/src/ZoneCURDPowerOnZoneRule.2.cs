/*
 * Keeps a power-on zone selector in step with a zone table block. GetDictionary lists the zones as
 * index-to-name entries after a "None" entry keyed 65535, and SetRange installs that list as a
 * combobox range on the passive parameter. After a delete, batch delete or move of zone tables,
 * the selection follows the zone's name to its new index key. It is reset to 65535 instead when
 * the selected zone itself was removed. CalculateRulePattern always sets RulePattern to 0, while
 * CalculateTableRulePattern sets it to 1 when given a relation or arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using WELRITO.Config;
using WELRITO.Data.Utilities;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
  public class ZoneCURDPowerOnZoneRule : ComlpexRuleBase
  {
    /// <summary>
    /// Key of the "None" entry, and the value written when the selected zone is removed.
    /// </summary>
    private const int DefaultValue = 65535;

    public override LinkProductType GetProdcutType()
    {
      return LinkProductType.A2;
    }

    public override int GetLinkType()
    {
      return 2505;
    }

    public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
    {
      //如果是参考值改变了, 不对被动块做记录.
      RulePattern = 0;
    }

    public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
    {
      //只有当有表格Zone更改之后才进行这个规则
      RulePattern = 0;
      // Because of ||, either a non-null relation or non-null args sets the pattern to 1.
      if (relation != null || e != null)
      {
        RulePattern = 1;
      }
    }

    protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
    {
      return null;
    }

    protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
    {
      if (initiativeParamBases == null ||
        passivityParamBases == null ||
        relation == null ||
        !initiativeParamBases.Any() ||
        !passivityParamBases.Any())
      {
        return null;
      }

      // Zones are read from the block of the first initiative entry; the passive parameter is
      // located from the first passive entry.
      var dic = GetDictionary(relation.InitiativeParamCollection[0].BlockId, relation, template);
      SetParamBaseRange(relation, dic, template, args);

      return passivityParamBases;
    }

    /// <summary>
    /// Set range of the parambase using zone list.
    /// </summary>
    /// <param name="relation"></param>
    /// <param name="zoneList"></param>
    /// <param name="template"></param>
    /// <param name="args"></param>
    private void SetParamBaseRange(ComplexLink relation, Dictionary<string, string> zoneList, TemplateBase template, BaseSourceArgs args)
    {
      int blockId = relation.PassivityParamCollection[0].BlockId;
      //获取要设置的被动参考. 
      var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
      var pb =
          blockData.GetAllBasicParams().FirstOrDefault(
          pm => pm.Id == relation.PassivityParamCollection[0].ParamId);
      SetRange(pb, zoneList, args);
    }
    /// <summary>
    /// The selection is kept by name rather than by key, since keys are zone indexes that shift
    /// when tables are removed or reordered. For example, take zones Z1, Z2, Z3 with Z3 selected
    /// under key "2". After Z1 is deleted, the list is {"65535":"None","0":"Z2","1":"Z3"}, and "1"
    /// is written.
    /// </summary>
    private void SetRange(ParamBase pb, Dictionary<string, string> dic, BaseSourceArgs args)
    {
      int powerZone = 0;
      //对于删除操作, 特殊设置, 首先要判断删除的table和pb是否是同一个名称的值
      if (args is DeleteTableArgs)
      {
        //对于Delete操作, 判断删除的Table的名称是否和Pb显示的名称一致
        var deleteArgs = args as DeleteTableArgs;

        // On a match, the value is reset to 65535 and control falls through to the combobox and
        // range setup at the end of the method.
        if (deleteArgs.DeletedTable.Name.Equals(pb.UiValue))
        {
          powerZone = DefaultValue;
          pb.SetRamValue(powerZone.ToString(), false);
        }
        else
        {
          var lastSelectValue = pb.UiValue;
          pb.SetUiType(ParamUiType.Combobox);
          pb.SetRange(dic);

          //重新设置Selected, 按之前显示的名称找到新的Key并且返回
          pb.SetRamValue(dic.FirstOrDefault(x => x.Value == lastSelectValue).Key, false);
          return;
        }
      }
      else if (args is BatchDeleteTableArgs)
      {
        //对于批量Delete操作, 判断删除的Table中是否有和Pb显示的名称一致的
        var batchDeleteArgs = args as BatchDeleteTableArgs;

        // A batch delete resets to None only when one of the removed tables is the selected zone;
        // otherwise the same name is selected again by its new key.
        var deletedTable = batchDeleteArgs.DeletedTables.FirstOrDefault(table => table.Name.Equals(pb.UiValue));
        if (deletedTable != null)
        {
          powerZone = DefaultValue;
          pb.SetRamValue(powerZone.ToString(), false);
        }
        else
        {
          var lastSelectValue = pb.UiValue;
          pb.SetUiType(ParamUiType.Combobox);
          pb.SetRange(dic);
          var selectedItem = dic.FirstOrDefault(x => x.Value == lastSelectValue);
          // An empty key means the name was not found, and the current value is left unchanged.
          if (!string.IsNullOrEmpty(selectedItem.Key))
          {
            pb.SetRamValue(selectedItem.Key, false);
          }
          return;
        }
      }
      else if (args is Table2DMoveArgs)
      {
        //对于移动操作, 判断移动的Table的名称是否和Pb显示的名称一致
        var sortArgs = args as Table2DMoveArgs;

        // Any move can shift the selected zone's index, so its new index is written so the same
        // name stays selected.
        if (sortArgs != null)
        {
          var lastSelectValue = pb.UiValue;
          pb.SetUiType(ParamUiType.Combobox);
          pb.SetRange(dic);
          var item = dic.FirstOrDefault(x => x.Value == lastSelectValue);
          if (!string.IsNullOrEmpty(item.Key))
          {
            pb.SetRamValue(item.Key, false);
          }
          return;
        }
      }

      // Reached for other argument types and for null args, and after either reset to 65535.
      pb.SetUiType(ParamUiType.Combobox);
      pb.SetRange(dic);
    }
    private Dictionary<string, string> GetDictionary(int blockId, ComplexLink relation, TemplateBase template)
    {
      //返回的Table List
      Dictionary<string, string> result = new Dictionary<string, string>();

      // The "None" entry is added first and is always present, even when the block or its tables
      // are missing.
      result.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

      //获取Initiative 参考的表格, 因为Zone是表格
      BlockData block = BlockDataFactory.Instance.FindBlockData(blockId, template);

      if (block != null && block.Table2D != null && block.Table2D.TableParams != null)
      {
        //遍历所有的Zone
        for (int i = 0; i < block.Table2D.TableParams.Count; i++)
        {
          var zoneName = block.Table2D.TableParams[i].Name;
          //只添加名称不为空的Zone
          if (!string.IsNullOrEmpty(zoneName) && !result.ContainsKey(i.ToString()))
            result.Add(i.ToString(), zoneName);
        }
      }

      return result;
    }
  }
}
