/*
 * Keeps dial-number parameters of radio templates consistent with the active numbering plan,
 * either MPT1343 or CPSX. It tags each parameter with its rule and id type, sets its UI type and
 * lookup delegates, and replaces values that fall outside the plan with the plan's first valid
 * number or a fixed default string. A single lazily created instance holds those defaults. Every
 * public method works either on parameters picked by Id from a passed collection or on block
 * tables found through BlockDataFactory, and queries QueryMPT1343Scheme or QueryCPSXScheme. Row
 * deletions, row replacements and sub-table refreshes are handed to
 * ComplexLinkService.TryAppliedLink as BatchDeleteRowArgs, RowChangedArgs or UpdateVirtualArgs.
 * Many methods run SetDialParamAidedInfo on a parameter before assigning its new value.
 */
using CommonBase.BaseDefine;
using DBService.Common;
using BlockType = DBService.Common.EnumsDefine.BlockType;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.Helpers
{
  /// <summary>
  /// GUI特殊处理 呼叫别名等
  /// </summary>
  internal class MPTRuleHelper
  {
    #region property
    /// <summary>
    /// Backing field for Instance; it is filled on the first read and reused by every later call.
    /// </summary>
    private static MPTRuleHelper _instance;

    public static MPTRuleHelper Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new MPTRuleHelper();
        }
        return _instance;
      }
    }

    #endregion property

    #region AirsoftParamId
    /// <summary>
    /// Block and parameter ids used to read fields from numbering-scheme rows, and to pick the
    /// radio-level parameters by Id out of the passivity collections.
    /// </summary>
    private const int _MPT1343SchemeBlockId = 732;
    private const int _MPT1343Scheme_FleetNumber = 3033; //底层协议字段：编队号
    private const int _MPT1343Scheme_BaseID = 3034;      //底层协议字段：基地ID
    private const int _MPT1343Scheme_StartNumber = 3035;//底层协议字段：起始号
    private const int _MPT1343Scheme_FleetLength = 3036;//底层协议字段：编队长度
    private const int _MPT1343Scheme_CallType = 3037;//底层协议字段：呼叫类型
    private const int _MPT1343Scheme_FleetSize = 3039;//底层协议字段：编队个数

    private const int _MPTRadioId = 2978;
    private const int _MPTEmergencyId = 3848;
    private const int _MPTGatewayId = 3597;
    private const int _MPTGroupFleetNum = 2983;

    #endregion AirsoftParamId

    /// <summary>
    /// Fallback UI values. The CPSX ids are assigned when a value fails the CPSX plan check.
    /// _defaultNpUiValue is the prefix of the MPT1343 radio id built in UpdateRadioId. The phone
    /// values reset phone-number fields to a PSTN or PABX example.
    /// </summary>
    private string _defaultCpsxRaidoId = "20020200";
    private string _defaultCpsxPrivateContactId = "20020201";
    private string _defaultNpUiValue = "200";
    private string _defaultCpsxGroupContactId = "20020901";
    private string _defaultPSTNIdUiValue = "00000000";
    private string _defaultPABXIdUiValue = "1000";
    private string _defaultPSTNPhoneUiValue = "0";
    private string _defaultPABXPhoneUiValue = "0";

    /// <summary>
    /// Private so that Instance is the only way to obtain the helper.
    /// </summary>
    private MPTRuleHelper()
    {

    }

    /// <summary>
    /// 设置拨号参数的规则类型、编号类型、显示方式及编号计划查询
    /// </summary>
    /// <param name="ruleType"></param>
    /// <param name="dialIdType"></param>
    /// <param name="paramBase"></param>
    public void SetDialParamAidedInfo(DialRuleType ruleType, DialIdType dialIdType, ParamBase paramBase)
    {
      // A null parameter is ignored and nothing is changed.
      if (paramBase == null)
      {
        return;
      }

      paramBase.DialRuleType = ruleType;
      paramBase.DialIdType = dialIdType;

      // Control ids get a read-only choice list filled from MptCommonData for the given rule;
      // every other id type becomes a free-text input.
      if (dialIdType == DialIdType.Control)
      {
        var values = MptCommonData.Instance.GetAllCgalsaRexs(ruleType);
        paramBase.SetRange(values);
        paramBase.SetUiType(ParamUiType.CString_choiceReadable);
      }
      else
      {
        paramBase.SetUiType(ParamUiType.CString_input);
      }

      // The lookup delegates for both plans are wired whatever the rule, so the parameter can
      // query either plan later.
      paramBase.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
      paramBase.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
      paramBase.DialIdIsUseable = QueryMPT1343Scheme.Instance.DialIdIsUsable;
    }
    /// <summary>
    /// 网关ID不在编号计划内时设为第一个可用编号
    /// </summary>
    /// <param name="template"></param>
    /// <param name="ID"></param>
    public void UpdateGateWayID(TemplateBase template, ParamBase ID)
    {
      if (ID == null)
      {
        return;
      }

      // A value already valid for the parameter's own DialIdType is kept as it is.
      if (QueryMPT1343Scheme.Instance.IsInSchemePlan(ID.UiValue, ID.DialIdType))
      {
        return;
      }

      var firstValue = QueryMPT1343Scheme.Instance.GetFirstDialId(ID.DialIdType);

      // When the plan yields no first id (empty string), the old value is left in place instead of
      // being blanked.
      if (!string.IsNullOrEmpty(firstValue))
      {
        ID.SetUIValue(firstValue);
      }
    }
    /// <summary>
    /// Works like UpdateGateWayID, but checks and picks the replacement against the passed dialType
    /// instead of the parameter's own DialIdType.
    /// </summary>
    public void UpdateEmergyID(TemplateBase template, DialIdType dialType, ParamBase ID)
    {
      if (ID == null)
      {
        return;
      }

      if (QueryMPT1343Scheme.Instance.IsInSchemePlan(ID.UiValue, dialType))
      {
        return;
      }

      var firstValue = QueryMPT1343Scheme.Instance.GetFirstDialId(dialType);

      if (!string.IsNullOrEmpty(firstValue))
      {
        ID.SetUIValue(firstValue);
      }
    }
    /// <summary>
    /// 按MPT1343编号计划整理联系人列表
    /// </summary>
    /// <param name="template"></param>
    /// <param name="blockId"></param>
    /// <param name="paramId"></param>
    public void UpdateMPT1343Contact(TemplateBase template, int blockId, int paramId)
    {
      // Brings a one-dimensional contact table in line with the MPT1343 plan. It deletes rows that
      // fail the plan, guarantees at least one row, fixes the first row, and then fixes the
      // table's DataTemplate value.
      var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
      
      if (blockData == null || blockData.Table == null)
      {
        return;
      }

      #region 删除不符合的数据

      // Each row must contain paramId, since its UiValue is read directly. The indices are sorted
      // descending, e.g. [3, 1], so removing them in list order does not shift the positions of
      // those still pending.
      var contactNoIndex = blockData.Table.RowParams
        .Where(x => !QueryMPT1343Scheme.Instance.IsInSchemePlan(x.GetParamByParamId(paramId).UiValue, x.GetParamByParamId(paramId).DialIdType))
        .Select(x => blockData.Table.GetIndex(x))
        .OrderByDescending(x => x)
        .ToList();

      if (contactNoIndex.Any())
      {
        var batchDeleteRowArgs = new BatchDeleteRowArgs(contactNoIndex, new List<RowItemParam>(), blockData.Table);

        // The delete goes through the link service with the table and indices, instead of being
        // done on the table here.
        ComplexLinkService.Instance.TryAppliedLink(template, batchDeleteRowArgs);
      }
      #endregion 删除不符合的数据

      // If every row was deleted, one default row is added so that RowParams[0] below exists.
      if (blockData.Table.Count == 0)
      {
        blockData.Table.AddDefaultRow(true);
      }

      #region 第一个符合编号计划检测

      var firstRow = blockData.Table.RowParams[0];
      var firstContactParam = firstRow.GetParamByParamId(paramId);
      if (firstContactParam == null)
      {
        return;
      }
      // The first row is replaced by a deep clone carrying the plan's first id, not edited in
      // place. This lets RowChangedArgs hand both the new row and the original row to the link
      // service.
      if (!QueryMPT1343Scheme.Instance.IsInSchemePlan(firstContactParam.UiValue, firstContactParam.DialIdType))
      {
        var newRow = firstRow.DeepClone(false);
        var firstNewContactParam = newRow.GetParamByParamId(paramId);
        var firstValue = QueryMPT1343Scheme.Instance.GetFirstDialId(firstContactParam.DialIdType);
        firstNewContactParam.UiValue = firstValue;
        blockData.Table.RowParams[0] = newRow;
        ComplexLinkService.Instance.TryAppliedLink(template, new RowChangedArgs(blockData.Table, newRow, firstRow)); 
      }

      #endregion 第一个符合编号计划检测

      #region 更新所有处于默认范围的数据
      // The DataTemplate parameter is checked separately from the rows, so its example value also
      // lies inside the plan.
      var dataListParamB = blockData.Table.DataTemplate.GetParamByParamId(paramId);

      if (!QueryMPT1343Scheme.Instance.IsInSchemePlan(dataListParamB.UiValue, dataListParamB.DialIdType))
      {
        var contactExampleValue = QueryMPT1343Scheme.Instance.GetFirstDialId(dataListParamB.DialIdType);
        dataListParamB.SetUIValue(contactExampleValue);
      }
      #endregion 更新所有处于默认范围的数据
    }

    /// <summary>
    /// Rebuilds a two-dimensional sub-group table. It flattens the rows of every sub-table, removes
    /// those failing the plan of ruleType, refills sub-tables left empty up to their minimum row
    /// count, and then resets the DataTemplate value and notifies the link service.
    /// </summary>
    public void UpdateSubGroup(TemplateBase template, int blockId, int paramId, int typeParamId, DialRuleType ruleType, int defaltDialIdSourceBlockId, int defaltDialIdSourceParamId)
    {
      var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);

      if (blockData == null || blockData.Table2D == null)
      {
        return;
      }

      var defaultDialNo = string.Empty;
      List<RowItemParam> tableParamRowWichToDelete = new List<RowItemParam>();
      var allTableRowParams = blockData.Table2D.TableParams.SelectMany(x => x.RowParams).ToList();

      // Any rule other than MPT1343 is judged against the CPSX plan.
      if (ruleType== DialRuleType.MPT1343)
      {
        defaultDialNo = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.Group);
        tableParamRowWichToDelete = allTableRowParams.Where(x => !QueryMPT1343Scheme.Instance.IsInSchemePlan(x.GetParamByParamId(paramId).UiValue, x.GetParamByParamId(paramId).DialIdType)).ToList();
      }
      else
      {
        defaultDialNo = QueryCPSXScheme.Instance.GetFirstDialId(DialIdType.Group);
        tableParamRowWichToDelete = allTableRowParams.Where(x => !QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(x.GetParamByParamId(paramId).UiValue, x.GetParamByParamId(paramId).DialIdType)).ToList();
      }

      #region 删除不符合的数据
      // Each failing row is tried against every sub-table, because the flattened list no longer
      // records which sub-table it came from.
      foreach (var delWichTableParamRow in tableParamRowWichToDelete)
      {
        foreach (var tableParam in blockData.Table2D.TableParams)
        {
          tableParam.RowParams.Remove(delWichTableParamRow);
        }
      }

      #endregion 删除不符合的数据

      // Only sub-tables that became completely empty are refilled; a sub-table keeping even one
      // row is not topped up.
      foreach (var tableParamEmpty in blockData.Table2D.TableParams.Where(x => x.Count == 0))
      {
        var tableParamEmptyCount = tableParamEmpty.GetMinRowCount();
        for (int i = 0; i < tableParamEmptyCount; i++)
        {
          var newRow= tableParamEmpty.AddDefaultRow(false);
          var paramBase = newRow.GetParamByParamId(paramId);
          SetDialParamAidedInfo(ruleType,DialIdType.Group, paramBase);

          // New row i copies the dial id from row i of the source block and falls back to the
          // plan's first group id when that is empty. Example: a source with 2 rows and a minimum
          // count of 3 gives rows 0 and 1 the source ids and row 2 defaultDialNo.
          var defaultItemDialId =GetDefaultDialId(defaltDialIdSourceBlockId, defaltDialIdSourceParamId, template,i);

          if(paramBase!=null)
            paramBase.UiValue = string.IsNullOrEmpty(defaultItemDialId)? defaultDialNo: defaultItemDialId;
          var typeParamBase = newRow.GetParamByParamId(typeParamId);
          if (typeParamBase != null)
            typeParamBase.Value = "1";

          // The row is expected to hold the phone-number parameter, since it is used without a
          // null check. It first gets the Group setup, then its id type is switched to Pstn with
          // free input and the PSTN default value.
          var phoneNumParamBase = newRow.GetParamByParamId(_MptSubGroupPhoneNumId);
          SetDialParamAidedInfo(ruleType, DialIdType.Group, phoneNumParamBase);
          phoneNumParamBase.DialRuleType = ruleType;
          phoneNumParamBase.DialIdType = DialIdType.Pstn;
          phoneNumParamBase.SetUiType(ParamUiType.CString_input);
          phoneNumParamBase.SetUIValue(this._defaultPSTNPhoneUiValue);
          phoneNumParamBase.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
          phoneNumParamBase.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
        }
      }
      // The DataTemplate value comes from row 0 of the source block and has no plan fallback, so a
      // missing or empty source leaves it as the empty string.
      var defaultDialId = GetDefaultDialId(defaltDialIdSourceBlockId, defaltDialIdSourceParamId, template, 0);
      blockData.Table2D.DataTemplate.GetParamByParamId(paramId).SetUIValue(defaultDialId);
      // Only the first sub-table is passed in the virtual-update notification.
      if (blockData.Table2D.TableParams.Any())
      {
        var updateVirtualArgs = new UpdateVirtualArgs(blockData.Table2D.TableParams.FirstOrDefault());
        ComplexLinkService.Instance.TryAppliedLink(template, updateVirtualArgs);
      }
    }

    /// <summary>
    /// Returns the UiValue of a parameter in a given row of an IdList or GroupList block. It
    /// returns the empty string when the block, its table or rows are missing, the block type
    /// differs, the row is beyond the end, or the row or parameter is null.
    /// </summary>
    private string GetDefaultDialId(int defaltDialIdSourceBlockId, int defaltDialIdSourceParamId, TemplateBase template,int rowIndex)
    {
      var returnDialId = string.Empty;

      var blockData = BlockDataFactory.Instance.FindBlockData(defaltDialIdSourceBlockId, template);
      if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null)
      {
        return returnDialId;
      }

      if ((blockData.BlockType!= BlockType.IdList && blockData.BlockType != BlockType.GroupList))
      {
        return returnDialId;
      }

      // rowIndex + 1 > Count means rowIndex is past the last row. For example, Count 2 with
      // rowIndex 2 returns the empty string.
      if (rowIndex+1 > blockData.Table.RowParams.Count)
      {
        return returnDialId;
      }
      var rowItemParam = blockData.Table.RowParams[rowIndex];
      if (rowItemParam == null)
      {
        return returnDialId;
      }
      var paramBase = rowItemParam.GetParamByParamId(defaltDialIdSourceParamId);
      if (paramBase == null)
      {
        return returnDialId;
      }
      returnDialId = paramBase.UiValue;
      return returnDialId; 
    }


    #region  CPSX
    /// <summary>
    /// CPSX counterpart of UpdateMPT1343Contact, with no DataTemplate step. Row removal judges
    /// every row against the passed dialIdType; the first-row check uses the parameter's own
    /// DialIdType, but its replacement is taken for dialIdType.
    /// </summary>
    public void UpdateCpsxContact(TemplateBase template, int blockId, int paramId, DialIdType dialIdType)
    {
      var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);

      if (blockData == null || blockData.Table == null)
      {
        return;
      }

      #region 删除不符合的数据

      var contactNoIndex = blockData.Table.RowParams
        .Where(x => !QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(x.GetParamByParamId(paramId).UiValue, dialIdType))
        .Select(x => blockData.Table.GetIndex(x))
        .OrderByDescending(x => x)
        .ToList();

      if (contactNoIndex.Any())
      {
        var batchDeleteRowArgs =new BatchDeleteRowArgs(contactNoIndex, new List<RowItemParam>(), blockData.Table);
        ComplexLinkService.Instance.TryAppliedLink(template, batchDeleteRowArgs);
      }
      #endregion 删除不符合的数据

      if (blockData.Table.Count == 0)
      {
        blockData.Table.AddDefaultRow(true);
      }

      #region 第一个符合编号计划检测

      var firstRow = blockData.Table.RowParams[0];
      var firstContactParam = firstRow.GetParamByParamId(paramId);

      // A missing contact parameter only skips the first-row fix here; the method ends normally
      // either way.
      if (firstContactParam!=null&&!QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(firstContactParam.UiValue, firstContactParam.DialIdType))
      { 
        var newRow = firstRow.DeepClone(false);
        var firstNewContactParam = newRow.GetParamByParamId(paramId);
        var firstValue = QueryCPSXScheme.Instance.GetFirstDialId(dialIdType);
        firstNewContactParam.UiValue = firstValue;
        blockData.Table.RowParams[0] = newRow;
        ComplexLinkService.Instance.TryAppliedLink(template, new RowChangedArgs(blockData.Table, newRow, firstRow));
      }

      #endregion 第一个符合编号计划检测
    }

    /// <summary>
    /// Under MPT1343, an invalid value is replaced by the plan's first id for the parameter's id
    /// type. Under CPSX, only Contact and Group ids have fixed defaults. Any other rule leaves the
    /// parameter untouched.
    /// </summary>
    public void UpdateEmergencyCallId(ICollection<ParamBase> passivityParamBases, DialRuleType ruleType,int paramId)
    {
      var emergencyCallIdParamBase = passivityParamBases.FirstOrDefault(x => x.Id == paramId);
      if (emergencyCallIdParamBase == null)
      {
        return;
      }

      if (ruleType == DialRuleType.MPT1343)
      {
        if (!QueryMPT1343Scheme.Instance.IsInSchemePlan(emergencyCallIdParamBase.UiValue, emergencyCallIdParamBase.DialIdType))
        {
          var firstValue = QueryMPT1343Scheme.Instance.GetFirstDialId(emergencyCallIdParamBase.DialIdType);
          this.SetDialParamAidedInfo(DialRuleType.MPT1343, emergencyCallIdParamBase.DialIdType, emergencyCallIdParamBase);
          emergencyCallIdParamBase.SetUIValue(firstValue);
        }
      }
      else if (ruleType == DialRuleType.CPSX)
      {
        if(!QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(emergencyCallIdParamBase.UiValue, emergencyCallIdParamBase.DialIdType))
        {
          var firstValue = string.Empty;
          if (emergencyCallIdParamBase.DialIdType == DialIdType.Contact)
          {
            firstValue = this._defaultCpsxPrivateContactId;
          }
          else if (emergencyCallIdParamBase.DialIdType == DialIdType.Group)
          {
            firstValue = this._defaultCpsxGroupContactId;
          }
          // The aided info is reapplied even when no default exists for the id type; in that case
          // the method returns with the value unchanged.
          this.SetDialParamAidedInfo(DialRuleType.CPSX, emergencyCallIdParamBase.DialIdType, emergencyCallIdParamBase);
          if (string.IsNullOrWhiteSpace(firstValue))
          {
            return;
          }
          emergencyCallIdParamBase.SetUIValue(firstValue);
        }  
      }

    }
    public void UpdateGreateId(ICollection<ParamBase> passivityParamBases, DialRuleType ruleType)
    {
      // First MPT1343 contact id; only the MPT1343 branch uses it.
      var contactExampleParams1 = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.Contact);
      var gatewayParamBase = passivityParamBases.FirstOrDefault(x => x.Id == _MPTGatewayId);
      if (gatewayParamBase == null)
      {
        return;
      }
      // Under MPT1343 the gateway value is overwritten without a plan check. Under CPSX it is
      // replaced only when it fails the CPSX contact check.
      if (ruleType == DialRuleType.MPT1343)
      {
        SetDialParamAidedInfo(DialRuleType.MPT1343, DialIdType.Contact, gatewayParamBase);
        gatewayParamBase.SetUIValue(contactExampleParams1);
      }
      else if (ruleType == DialRuleType.CPSX)
      {
        if (!QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(gatewayParamBase.UiValue, DialIdType.Contact))
        {
          SetDialParamAidedInfo(DialRuleType.CPSX, DialIdType.Contact, gatewayParamBase);
          gatewayParamBase.SetUIValue(this._defaultCpsxPrivateContactId);
        }         
      }
    }
    /// <summary>
    /// 当规则切换时更新图形化参数的默认值
    /// </summary>
    public void UpdateRadioId(ICollection<ParamBase> passivityParamBases, DialRuleType ruleType)
    {
      var radioIdParamBase = passivityParamBases.FirstOrDefault(x => x.Id == _MPTRadioId);
      if (radioIdParamBase == null)
      {
        return;
      }
      if (ruleType == DialRuleType.MPT1343)
      {
        var oneRowSchemeParams = new List<RowItemParam>();
        // Takes the first valid scheme row for contacts. A null result means there is no usable
        // scheme, and the radio id is left as it is.
        var firstMpt1343SchemeData = QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref oneRowSchemeParams, DialIdType.Contact);
        if (firstMpt1343SchemeData == null)
        {
          return;
        }
        // Both fields are read without null checks, so the scheme row must hold the fleet number
        // and the start number.
        var fleteNumParamBase = firstMpt1343SchemeData.GetParamByParamId(_MPT1343Scheme_FleetNumber);
        var fleteTierBase = firstMpt1343SchemeData.GetParamByParamId(_MPT1343Scheme_StartNumber);
        var radioValue = fleteNumParamBase.Value;
        var startNo = fleteTierBase.Value;
        if (!QueryMPT1343Scheme.Instance.IsInSchemePlan(radioIdParamBase.UiValue, radioIdParamBase.DialIdType))
        {
          SetDialParamAidedInfo(DialRuleType.MPT1343, DialIdType.Contact, radioIdParamBase);
          // The default radio id is the prefix followed by fleet number and start number. For
          // example, fleet "12" and start "34" give "2001234".
          var defaltRadio = string.Concat(_defaultNpUiValue, radioValue, startNo);
          radioIdParamBase.SetUIValue(defaltRadio);
        }
      }
      else if (ruleType == DialRuleType.CPSX)
      {
        // Under CPSX the fixed radio id is used only when the current value fails the contact
        // check.
        if (!QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(radioIdParamBase.UiValue, DialIdType.Contact))
        {
          this.SetDialParamAidedInfo(DialRuleType.CPSX, DialIdType.Contact, radioIdParamBase);
          radioIdParamBase.SetUIValue(this._defaultCpsxRaidoId);
        }
      }        
    }
    public void UpdateOwnFleetGroupNumber(ICollection<ParamBase> passivityParamBases)
    {
      var oneRowSchemeParams = new List<RowItemParam>();
      // Called for the rows it writes into oneRowSchemeParams through ref; its return value is not
      // needed here.
      QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref oneRowSchemeParams, DialIdType.Group);

      var getOwnFleetGroupNumParam = passivityParamBases.FirstOrDefault(x => x.Id == _MPTGroupFleetNum);

      if (getOwnFleetGroupNumParam == null)
      {
        return;
      }

      // Maps each fleet number to itself. Blank and null values are skipped, and repeats are
      // dropped by the ContainsValue check. Example: "5", "5", " ", "7" gives {5:5, 7:7}.
      var reslutsOwnFleeNum = new Dictionary<string, string>();

      var allFleetNumParamBases = oneRowSchemeParams.Select(x => x.GetParamByParamId(_MPT1343Scheme_FleetNumber)).ToList();

      for (int i = 0; i < allFleetNumParamBases.Count(); i++)
      {
        if (allFleetNumParamBases[i] != null && !string.IsNullOrWhiteSpace(allFleetNumParamBases[i].Value) && !reslutsOwnFleeNum.ContainsValue(allFleetNumParamBases[i].Value))
        {
          reslutsOwnFleeNum.Add(allFleetNumParamBases[i].Value, allFleetNumParamBases[i].Value);
        }
      }
      // The distinct fleet numbers become a read-only choice list for the group fleet parameter.
      getOwnFleetGroupNumParam.SetRange(reslutsOwnFleeNum);
      getOwnFleetGroupNumParam.SetUiType(ParamUiType.CString_choiceReadable);
      // With no fleet numbers in the scheme the current value is kept.
      if (reslutsOwnFleeNum.Count > 0 && !reslutsOwnFleeNum.ContainsValue(getOwnFleetGroupNumParam.Value))
      {
        // A current value that is not among the choices is replaced with the first entry's key
        // through SetRamValue.
        getOwnFleetGroupNumParam.SetRamValue(reslutsOwnFleeNum.First().Key.ToString());
      }
      // The parameter is enabled whether or not its value changed.
      getOwnFleetGroupNumParam.Enable = true;
    }

    #region  私密呼叫
    /// <summary>
    /// Block and parameter ids of the private-call block's DataTemplate.
    /// </summary>
    const int _MptPrivateCallBlockId = 723;
    const int _MptPrivateCallType = 2969;
    const int _MptPrivateCallId = 2971;
    const int _MptPrivateCallPhoneNum = 2972;


    /// <summary>
    /// Does nothing unless all three parameters are non-null; templateTypePb is only null-checked.
    /// For Pstn or Pabx dialing, the phone-number parameter gets the aided setup and the contact id
    /// becomes a plain Contact input. Otherwise the contact id gets the setup and the phone number
    /// becomes a PSTN input reset to its default.
    /// </summary>
    public void SetPrivateContactDialParams(DialRuleType currentDialRule, DialIdType templateDialType, ParamBase templateTypePb, ParamBase templateContactIdPb, ParamBase templatePhoneNumPb)
    {
      if (templateTypePb != null && templateContactIdPb != null && templatePhoneNumPb != null)
      {
        if (templateDialType == DialIdType.Pstn || templateDialType == DialIdType.Pabx)
        {
          Instance.SetDialParamAidedInfo(currentDialRule, templateDialType, templatePhoneNumPb);
          templateContactIdPb.DialRuleType = currentDialRule;
          templateContactIdPb.DialIdType = DialIdType.Contact;
          templateContactIdPb.SetUiType(ParamUiType.CString_input);

          templateContactIdPb.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
          templateContactIdPb.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
        }
        else
        {
          Instance.SetDialParamAidedInfo(currentDialRule, templateDialType, templateContactIdPb);
          templatePhoneNumPb.DialRuleType = currentDialRule;
          templatePhoneNumPb.DialIdType = DialIdType.Pstn;
          templatePhoneNumPb.SetUiType(ParamUiType.CString_input);
          templatePhoneNumPb.SetUIValue(this._defaultPSTNPhoneUiValue);

          templatePhoneNumPb.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
          templatePhoneNumPb.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
        }

      }
    }

    /// <summary>
    /// 私密呼叫块的呼叫标识发生变化时刷新模板内容
    /// </summary>
    /// <param name="currentDialRule"></param>
    /// <param name="template"></param>
    public void UpdatePrivateCallTemplate(DialRuleType currentDialRule, TemplateBase template)
    {
      // The private-call block and its table must exist, since both are dereferenced without
      // checks.
      var dataTemplate = BlockDataFactory.Instance.FindBlockData(_MptPrivateCallBlockId, template).Table.DataTemplate;
      var templateContactId = dataTemplate.GetParamByParamId(_MptPrivateCallId);
      var templateCallType = dataTemplate.GetParamByParamId(_MptPrivateCallType);
      var templatePhoneNum = dataTemplate.GetParamByParamId(_MptPrivateCallPhoneNum);

      // The dial id type is parsed from the call-type parameter's raw Value, and it decides both
      // the setup branch and the plan lookup.
      var templateDialType = MPTDialExtend.AnalyzingDialIdType(templateCallType.Value);
      SetPrivateContactDialParams(currentDialRule, templateDialType, templateCallType, templateContactId, templatePhoneNum);
      var contactExampleValue = string.Empty;

      if (currentDialRule == DialRuleType.MPT1343)
      {
        contactExampleValue = QueryMPT1343Scheme.Instance.GetFirstDialId(templateDialType);
      }
      else
      {
        contactExampleValue = QueryCPSXScheme.Instance.GetFirstDialId(templateDialType);
      }


      templateContactId.SetUIValue(contactExampleValue);
      // After SetPrivateContactDialParams the phone parameter's id type is either Pstn or the
      // template's Pstn or Pabx type. Pstn takes the PSTN example and any other type the PABX one.
      var templateContactIdExampleValue = templatePhoneNum.DialIdType == DialIdType.Pstn ? this._defaultPSTNPhoneUiValue : this._defaultPABXPhoneUiValue;
      templatePhoneNum.SetUIValue(templateContactIdExampleValue);
    }

    #endregion 私密呼叫

    #region 组呼髙级
    /// <summary>
    /// Ids of the group-call block and its group-call parameter.
    /// </summary>
    const int _MptGroupCallBlockId = 724;
    const int _MptGroupCgalsaRexs = 2973;
    const int _MptGroupCallId = 2974;


    /// <summary>
    /// 组呼块的呼叫标识发生变化时刷新模板内容
    /// </summary>
    public void UpdateGroupCallTemplate(DialRuleType currentDialRule, TemplateBase template, int blockId, int paramId)
    {
      var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
      if (blockData == null)
      {
        return;
      }

      // Editing is left on only for the group-call block; any other blockId makes its DataTemplate
      // read-only.
      var cancelEdit = blockId == _MptGroupCallBlockId;
      // The block is expected to have a one-dimensional Table here.
      var dataTemplate = blockData.Table.DataTemplate;
      var templateGroupCallId = dataTemplate.GetParamByParamId(paramId);
      Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.Group, templateGroupCallId);
      var contactExampleValue = string.Empty;
      if (currentDialRule == DialRuleType.MPT1343)
      {
        contactExampleValue = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.Group);
      }
      else
      {
        contactExampleValue = QueryCPSXScheme.Instance.GetFirstDialId(DialIdType.Group);
      }
      // The group-call template always receives the plan's first group id for the current rule,
      // whether or not its previous value was valid.
      templateGroupCallId.SetUIValue(contactExampleValue);
      dataTemplate.CanEdit = cancelEdit;

    }

    #endregion 组呼髙级

    #region 组呼次级成员
    /// <summary>
    /// Ids of the sub-group member block and its DataTemplate parameters.
    /// </summary>
    const int _MptSubGroupContactId = 2964;
    const int _MptSubGroupContactType = 2965;
    const int _MptSubGroupPhoneNumId = 2967;
    const int _MptSubGroupBlockId = 722;
    /// <summary>
    /// Refreshes the sub-group member DataTemplate in its two-dimensional table. Unlike the
    /// private-call refresh, it resets only the phone number and not the contact id, and then makes
    /// the template read-only.
    /// </summary>
    public void UpdateSubGroupTemplate(DialRuleType currentDialRule, TemplateBase template)
    {
      var blockData = BlockDataFactory.Instance.FindBlockData(_MptSubGroupBlockId, template);

      if (blockData == null)
      {
        return;
      }

      var dataTemplate = blockData.Table2D.DataTemplate;
      var templateContactId = dataTemplate.GetParamByParamId(_MptSubGroupContactId);
      var templateCallType = dataTemplate.GetParamByParamId(_MptSubGroupContactType);
      var templatePhoneNum = dataTemplate.GetParamByParamId(_MptSubGroupPhoneNumId);

      var templateDialType = MPTDialExtend.AnalyzingDialIdType(templateCallType.Value);
      SetPrivateContactDialParams(currentDialRule, templateDialType, templateCallType, templateContactId, templatePhoneNum);

      var templateContactIdExampleValue = templatePhoneNum.DialIdType == DialIdType.Pstn ? this._defaultPSTNPhoneUiValue : this._defaultPABXPhoneUiValue;
      templatePhoneNum.SetUIValue(templateContactIdExampleValue);
      dataTemplate.CanEdit = false;

    }
    #endregion 组呼次级成员
    #endregion  CPSX
  }
}
