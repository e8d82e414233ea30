/*
 * When args is null (an operation outside a table), narrows a language parameter's dropdown to the
 * languages still in use in the same block, then moves the parameter off any value the narrowed
 * range no longer holds. A language counts as in use when another parameter of that block is not
 * deleted, has a value other than "0" and has a non-empty range. That parameter's alias is matched
 * against the dropdown texts: the Chinese alias when the UI language is "zh-CN", the English alias
 * otherwise. Table operations and empty input change nothing.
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
  /// <summary>
  /// 规则要求：用于Language设置规则
  /// 1. 用于设置语言是多语言时候下拉框的设置，此时我们应过滤掉相关的语言，例如IsDeleted等于True或者值等于0的语言
  /// 2. 该规则主要解决对于模板商我们添加多语言信息时的规则
  /// 3. 依赖：Language List （依赖语言对照表中的文字）
  /// 
  /// 代码要求：该特殊属性对于PowerOn的特殊属性具有借鉴作用，理解代码的时候可以参考。
  /// </summary>
  public class LanguageRangeRule : ComlpexRuleBase
  {
    public override LinkProductType GetProdcutType()
    {
      return LinkProductType.A2;
    }



    /// <summary>
    /// 规则号
    /// </summary>
    /// <returns></returns>
    public override int GetLinkType()
    {
      return 2506;
    }

    /// <summary>
    /// No block-level changes are made by this rule; all of its work is on parameters.
    /// </summary>
    protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
    {
      return null;
    }

    /// <summary>
    /// 参考值发生变化后，引用值发生如何变化，此处暂时不考虑参考值中的删除,默认基本参取值在相应参考值取值范围内，否则无效
    /// </summary>
    /// <param name="initiativeParamBases"></param>
    /// <param name="passivityParamBases"></param>
    /// <param name="relation"></param>
    /// <param name="args"></param>
    /// <param name="template"></param>
    protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
    {
      // Missing or empty input returns null instead of the passive list.
      if (initiativeParamBases == null ||
           passivityParamBases == null ||
           relation == null ||
           !initiativeParamBases.Any() ||
           !passivityParamBases.Any()
       )
      {
        return null;
      }

      //只在非表格操作时处理语言范围
      if (args == null)
      {
        // The block comes from the first passive entry, while the parameter inside it is found by
        // the first initiative entry's ParamId; both are expected to resolve before the range is
        // read.
        int blockId = relation.PassivityParamCollection[0].BlockId;

        var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
        
        //取主动参考值的取值范围，这里只关注语言Pb，因为规则应用在语言pb上
        var languagePb =blockData.GetAllBasicParams().FirstOrDefault(pm =>pm.Id == relation.InitiativeParamCollection[0].ParamId);
        //根据主动范围，得到语言pb的Value列表,如果为单语言界面，此时不影响，因为参考的当前语言，当前语言不可能被删除，或者设置为无效
        Dictionary<string, string> passLanguageDic = new Dictionary<string, string>(languagePb.CollectionRange.Values);

        //过滤得到实际不为空的语言
        List<ParamBase> allexistValidLanguagePbs = blockData.Params.Where(
              x => x.IsDeleted == false &&
                  x.Value != "0" &&
                  x.Id != languagePb.Id &&
                  x.CollectionRange != null &&
                  x.CollectionRange.Values != null &&
                  x.CollectionRange.Values.Count != 0).ToList();
        if (allexistValidLanguagePbs == null)
        {
          allexistValidLanguagePbs = new List<ParamBase>();
        }

        List<string> validLanguageTypeList = new List<string>(); //对应语言Pb的列表
        if (LanguagePackage.CurrentLanguageType == "zh-CN")
        {
          validLanguageTypeList = allexistValidLanguagePbs.Select(x => x.AliasCn.Trim()).ToList();
        }
        else
        {
          validLanguageTypeList = allexistValidLanguagePbs.Select(x => x.AliasEn.Trim()).ToList();
        }

        if (validLanguageTypeList == null)
        {
          validLanguageTypeList = new List<string>();
        }

        //根据实际不为空的语言的Value列表与参考值的Value的交集,得到引用Pb的Collection
        Dictionary<string, string> refLanguageDic = new Dictionary<string, string>();

        //这里存在pb.Value == "0"的情况，暂无影响
        foreach (var pair in passLanguageDic)
        {
          // The match is exact and case-sensitive after trimming both sides. For example, with
          // range {"1":"English","2":"French"} and aliases ["English"], only "1":"English" is
          // kept.
          if (validLanguageTypeList.Contains(pair.Value.Trim()))
          {
            refLanguageDic.Add(pair.Key, pair.Value);
          }
        }

        //配置Ref饿Collection
        languagePb.SetRange(refLanguageDic);

        //此处默认引用值在参考值中，否则例外啦
        if (refLanguageDic != null && refLanguageDic.Count != 0 &&
            !refLanguageDic.ContainsKey(languagePb.Value))
        {
          languagePb.Value = refLanguageDic.FirstOrDefault().Key;
        }

      }

      // The changes live on languagePb; the passive list itself is returned as received.
      return passivityParamBases;
    }
  }
}
