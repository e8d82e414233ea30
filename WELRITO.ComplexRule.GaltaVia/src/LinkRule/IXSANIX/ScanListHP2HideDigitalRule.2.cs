/*
 * For model numbers whose sixth character is 'A', locks parameter 1191 of the initiative 2D table
 * block to "1", disabled and hidden. This is done both in the block's attached-data template list
 * and in the attached data of every existing table. Other models are left untouched, and the
 * passive list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data;


namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
  public class ScanListHP2HideDigitalRule : ComlpexRuleBase
  {
    public override int GetLinkType()
    {
      return 2504;
    }

    public override LinkProductType GetProdcutType()
    {
      return LinkProductType.A6;
    }

    protected override ICollection<ParamBase> AppliedPassivityParamRule(
      ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
      BaseSourceArgs args, TemplateBase template = null)
    {
      if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
          !initiativeParamBases.Any() || !passivityParamBases.Any())
      {
        return null;
      }

      // The initiative entry with Index 0 names the table block; template must also be non-null,
      // since its ModelNumber is read next.
      int theModeBlockId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).BlockId;
      int theModeParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId;

      if (IsHP2(template.ModelNumber) == true)
      {
        var tableBlock = BlockDataFactory.Instance.FindBlockData(theModeBlockId, template);
        var listOfBasicParms = tableBlock.Table2D.AttachDataTemplate;
        var designatedChannel = listOfBasicParms.FirstOrDefault(p => p.Id == 1191);
        //make sure designated channel is 1
        if (designatedChannel != null)
        {
          designatedChannel.Value = "1";
          designatedChannel.Enable = false;
          designatedChannel.Visiable = false;
        }

        // With no tables, null is returned, although the template list has already been updated.
        if (tableBlock.Table2D.TableParams == null || tableBlock.Table2D.TableParams.Count == 0)
          return null;

        // Iterates a ToList snapshot; in each table, the attached entry 1191 is locked the same
        // way when present.
        tableBlock.Table2D.TableParams.ToList().ForEach(table =>
        {
          designatedChannel = table.AttachedData.FirstOrDefault(p => p.Id == 1191);
          if (designatedChannel != null)
          {
            designatedChannel.Value = "1";
            designatedChannel.Enable = false;
            designatedChannel.Visiable = false;
          }
        });
      }

      return passivityParamBases;
    }


    /// <summary>
    /// True only when index 5 holds 'A', as in "XXXXXA..."; null or empty gives false, and a
    /// non-empty string shorter than six characters throws on the index.
    /// </summary>
    private bool IsHP2(string modelNumber)
    {
      if (string.IsNullOrEmpty(modelNumber))
        return false;

      if (modelNumber[5] == 'A')
      {
        return true;
      }


      return false;
    }

  }

}
