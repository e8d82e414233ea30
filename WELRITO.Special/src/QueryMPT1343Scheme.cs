/*
 * Looks up and hands out MPT1343 dial IDs against a fleet scheme table that LoadSchemePlanTable
 * pulls from block 732 into one shared singleton. Most IDs are read as NP, a four-digit fleet
 * number and a unit number: nine digits with a two-digit unit, or ten digits with a three-digit
 * unit. Each table row supplies a call type, fleet number, base id, start number, fleet length and
 * fleet size. IsInSchemePlan decides whether an ID falls inside a row's unit range, and the
 * allocation methods step through units, NPs 200 to 327 and fleets to offer free IDs. The table
 * must be loaded before the lookup methods are called.
 */
using System;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using System.Linq;
using System.Collections.Generic;
using WELRITO.Data;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using ParamBase = WELRITO.Data.BusinessData.ParamBase;
using TableParam = WELRITO.Data.BusinessData.TableParam;
using DBService.Common;

namespace WELRITO.Special
{
	/// <summary>
	/// MPT1343第三方编队计划
	/// </summary>
	public class QueryMPT1343Scheme
	{
		/// <summary>
		/// Created on first use by Instance, so every caller shares the same loaded table and
		/// ignore flag.
		/// </summary>
		private static QueryMPT1343Scheme _instance;
		/// <summary>
		/// Only this value turns _isIgnoreScheme on in SetIsIgnoreScheme; any other string, null
		/// included, turns it off.
		/// </summary>
		private const string _unIgnore = "1";
		private const string _ignore = "0";
		/// <summary>
		/// Fixed answers of the DialIdType overload of GetFirstDialId for PSTN and PABX, given once
		/// a table is loaded.
		/// </summary>
		private const string _defaultPSTNIdUiValue = "00000000";
		private const string _defaultPABXIdUiValue = "1000";
		private const int MPT1343SchemeBlockId = 732;
		/// <summary>
		/// Set only by LoadSchemePlanTable. Only GetMPT1314FormationPlan and the DialIdType
		/// overload of GetFirstDialId check it for null; the other readers dereference it directly.
		/// </summary>
		private TableParam _schemePlanTable;
		/// <summary>
		/// Column ids read through GetParamByParamId. Their Value strings are compared as text, so
		/// a fleet number matches fn.ToString() only when written without leading zeros.
		/// </summary>
		private const int MPT1343Scheme_FleetNumber = 3033;
		private const int MPT1343Scheme_BaseID = 3034;
		private const int MPT1343Scheme_StartNumber = 3035;
		private const int MPT1343Scheme_FleetLength = 3036;
		private const int MPT1343Scheme_CallType = 3037;
		private const int MPT1343Scheme_FleetSize = 3039;
		/// <summary>
		/// Subtracted from a fleet number when mapping an ident to a unit; for fleet 2033 the term
		/// is (2033 - 2000) * 2 = 66.
		/// </summary>
		private const int MPT1343Scheme_StartNumberOffset = 2000;

		public static QueryMPT1343Scheme Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new QueryMPT1343Scheme();
				}

				return _instance;
			}
		}

		public void LoadSchemePlanTable(TemplateBase template)
		{
			var autoGetSchemData = BlockDataFactory.Instance.FindBlockData(MPT1343SchemeBlockId, template, false);
			// If the block is not one-dimensional, the earlier table, possibly null, stays in
			// place.
			if (BlockTypeBase.IsBlockOneDimen(autoGetSchemData.BlockType))
			{
				_schemePlanTable = autoGetSchemData.Table;
			}
		}

		public List<string> GetNps(DialIdType dialType, string DataTemplateID)
		{
			// The template's first three characters come first in the list, followed by 200 to 327
			// without repeats. A template starting "200" gives 128 entries, and one outside the
			// range gives 129.
			string NP = DataTemplateID.Substring(0, 3);
			List<string> NPs = new List<string>();
			NPs.Add(NP);
			for (int i = 200; i <= 327; i++)
			{
				if (!NPs.Contains(i.ToString()))
				{
					NPs.Add((i).ToString());
				}
			}
			return NPs;
		}

		public Dictionary<string, string> GetSchemeRowFns(DialIdType dialType, string DataTemplateID)
		{
			//Dictionary<车队号，车队长>，以“车队号”作为key

			Dictionary<string, string> retDic = new Dictionary<string, string>();
			// Characters 3 to 6 of the template are its fleet number, after the three-digit NP.
			string Fn = DataTemplateID.Substring(3, 4);
			// A row for the template's own fleet and this call type must exist, because its length
			// is read from the match straight away.
			var currentRowItemParam = _schemePlanTable.RowParams.FirstOrDefault(
								x => x.GetParamByParamId(MPT1343Scheme_CallType).Value == ((int)dialType).ToString()
								&& x.GetParamByParamId(MPT1343Scheme_FleetNumber).Value.Equals(Fn));
			var flength = currentRowItemParam.GetParamByParamId(MPT1343Scheme_FleetLength).Value;

			// The template's fleet goes in first, so GetUsableID_In1343scheme tries it before the
			// other fleets.
			retDic.Add(Fn, flength);
			foreach (RowItemParam rowItem in _schemePlanTable.RowParams)
			{
				if (rowItem.GetParamByParamId(MPT1343Scheme_CallType).Value == ((int)dialType).ToString() && !(rowItem.GetParamByParamId(MPT1343Scheme_FleetNumber).Value.Equals(Fn)))
				{
					string tempFn = rowItem.GetParamByParamId(MPT1343Scheme_FleetNumber).Value;
					if (!retDic.ContainsKey(tempFn))
					{
						retDic.Add(tempFn, rowItem.GetParamByParamId(MPT1343Scheme_FleetLength).Value);
					}
					else
					{
						// A repeated fleet number keeps the length from its first row.
						LogBuilder.Logger.Warn("查询编队计划(key：队号 value:队长),GetSchemeRowFns已经添加相同的值:" + tempFn);
						continue;
					}
				}
			}
			return retDic;
		}

		public string GetUsableID_In1343scheme(List<string> existIds, string DataTemplateID, int npIndex, DialIdType dialType, List<string> NPs, Dictionary<string, string> Fns)
		{
			string Fn = DataTemplateID.Substring(3, 4);
			int startUn = 0;
			if (dialType.Equals(DialIdType.PrivateCall))
			{
				// Nine-character templates use two-digit units (20 private, 90 group). Others use
				// three-digit units (200, 900), and any other type starts at 0.
				startUn = DataTemplateID.Length == 9 ? 20 : 200;
			}
			else if (dialType.Equals(DialIdType.GroupCall))
			{
				startUn = DataTemplateID.Length == 9 ? 90 : 900;
			}
			// Every fleet is tried under one NP before moving on to the next NP from the list.
			for (int i = npIndex; i < NPs.Count; i++)
			{

				foreach (var Fn2Flength in Fns)
				{
					//从不同的车队队号递推
					var res = GetDiffFNUNID_In1343scheme(existIds, Fn2Flength.Key, NPs[i], startUn, startUn + Int32.Parse(Fn2Flength.Value) - 1, DataTemplateID, dialType);
					if (!string.IsNullOrEmpty(res))
					{
						return res;
					}
				}


			}
			return string.Empty;
		}

		public string GetDiffFNUNID_In1343scheme(List<string> existIds, string FN, string NP, int startUn, int endUn, string DataTemplateID, DialIdType dialType)
		{
			// The unit width follows the template, two digits for nine-character templates and
			// three otherwise, so generated IDs match its length.
			int length = DataTemplateID.Length == 9 ? 2 : 3;
			int i;
			for (i = startUn; i <= endUn; i++)
			{
				// Example: NP "200", FN "2033", unit 201 with width 3 gives "2002033201"; null is
				// returned when every unit in range is taken or outside the plan.
				string handSetId = NP.PadLeft(3, '0') + FN.PadLeft(4, '0') + i.ToString().PadLeft(length, '0');
				if (!existIds.Contains(handSetId) && IsInSchemePlan(handSetId, dialType))
				{
					return handSetId;
				}
			}
			return null;
		}

		public string GetDiffUNID_In1343scheme(List<string> existIds, string NP, string FN, int startUn, int endUn, string DataTemplateID, DialIdType dialType)
		{
			int length = DataTemplateID.Length == 9 ? 2 : 3;
			for (int i = startUn; i < endUn; i++)
			{
				// The argument named FN fills the three-digit leading part and NP the four-digit
				// middle, and endUn itself is not tried here.
				string handSetId = FN.PadLeft(3, '0') + NP.PadLeft(4, '0') + i.ToString().PadLeft(length, '0');
				if (!existIds.Contains(handSetId) && IsInSchemePlan(handSetId, dialType))
				{
					return handSetId;
				}
			}
			return null;
		}

		public string GetMPT1314FormationPlan(int Ident, DialIdType dialIdType = DialIdType.PrivateCall)
		{
			string UnitId = string.Empty;
			TableParam d = _schemePlanTable;
			if (d == null)
			{
				return UnitId;
			}
			// The first row whose range holds Ident sets UnitId; an empty string means there was
			// no table or no match.
			foreach (var rowItem in d.RowParams)
			{
				if (GetUnitId(rowItem, Ident, ref UnitId, dialIdType))
				{
					break;
				}

			}
			return UnitId;
		}

		private bool _isIgnoreScheme;
		public void SetIsIgnoreScheme(string ignoreSchemeValue)
		{
			var result = ignoreSchemeValue == _unIgnore;
			_isIgnoreScheme = result;
		}

		public bool DialIdIsUsable(string dilaId, DialIdType idType, bool isRaidoId)
		{
			// isVerifyScheme set to true means the plan check is skipped and the ID is accepted.
			bool isVerifyScheme = false;
			if (isRaidoId)//短频点检验方案
			{
				isVerifyScheme = false;
				//ID为7位是短频点
				if (dilaId.Trim().Length == 7)
				{
					// Seven-character radio IDs are rejected before any plan check.
					return false;
				}
			}
			else//数传机不检验
			{
				// For non-radio IDs the plan check is skipped whenever SetIsIgnoreScheme last
				// received "1".
				isVerifyScheme = _isIgnoreScheme;
			}
			if (isVerifyScheme)
			{
				return true;
			}
			return IsInSchemePlan(dilaId, idType);
		}

		public bool IsInSchemePlan(string dialId, DialIdType idType)
		{
			//移动通信网
			if (idType != DialIdType.PrivateCall && idType != DialIdType.GroupCall)
			{
				return true;
			}

			// Only 9, 10 or 7 characters can be decomposed below, and the length is measured
			// before parsing.
			if (dialId.Length != 9 && dialId.Length != 10 && dialId.Length != 7)
			{
				return false;
			}

			//短频点方式
			if (dialId.Length == 7 && idType != DialIdType.PrivateCall)
			{
				// Seven-digit IDs are valid for private calls only.
				return false;
			}
			long id = 0;
			if (!long.TryParse(dialId, out id))
			{
				return false;
			}
			// Nine-digit IDs are matched to rows with FleetSize "1" and ten-digit IDs to rows with
			// FleetSize "0".
			string isBigFleet = "0";
			long np = 0, fn = 0, ui = 0, phoneId = 0;
			//转化成长整形来看
			if (dialId.Length == 9)
			{
				// Example: 200203321 gives np 200, fn 2033, ui 21.
				np = id / 1000000;
				fn = id % 1000000 / 100;
				ui = (id % 1000000) % 100;
				isBigFleet = "1";
			}

			//10位长的id分配
			if (dialId.Length == 10)
			{
				// Example: 2002033201 gives np 200, fn 2033, ui 201; (id % 1000000) % 1000 is
				// simply the last three digits.
				np = id / 10000000;
				fn = (id % 10000000) / 1000;
				ui = (id % 1000000) % 1000;
				isBigFleet = "0";
			}

			//7位短频点
			if (dialId.Length == 7)
			{
				// Example: 2018175 gives np 201 and phoneId 8175, which lies inside both ranges,
				// so it is accepted without the table.
				np = id / 10000;
				phoneId = id % 10000;
				isBigFleet = "0";
				//如果在8170~~8180  返回true --- -为了吻合检验 
				if (np < 200 || np > 327 || phoneId < 8170 || phoneId > 8180)
				{
					return false;
				}
				return true;
			}

			// Only call type, fleet size, fleet number and unit range are checked; np is not
			// compared with anything for 9- and 10-digit IDs.
			var rowsByIdType = _schemePlanTable.RowParams.Where(x => x.GetParamByParamId(MPT1343Scheme_CallType).Value == ((int)idType).ToString()
																	&& x.GetParamByParamId(MPT1343Scheme_FleetSize).Value == isBigFleet);
			var fleetNumbers = rowsByIdType.Select((x => (x.GetParamByParamId(MPT1343Scheme_FleetNumber).Value)));
			var fleetAvaliable = (fleetNumbers != null && fleetNumbers.Contains((fn.ToString())));
			if (!(fleetAvaliable))
			{
				return false;
			}
			var fleetItem = rowsByIdType.FirstOrDefault(x =>
				x.GetParamByParamId(MPT1343Scheme_FleetNumber).Value == (fn.ToString()));
			if (fleetItem == null)
			{
				return false;
			}
			var startNumber = Int64.Parse(fleetItem.GetParamByParamId(MPT1343Scheme_StartNumber).Value);
			var fleetLength = Int64.Parse(fleetItem.GetParamByParamId(MPT1343Scheme_FleetLength).Value);
			// The range is half-open: with start 200 and length 10, units 200 to 209 pass and 210
			// fails.
			if ((ui < startNumber) || (ui >= startNumber + fleetLength))
			{
				return false;
			}
			return true;
		}

		public bool CheckAirId(string airId)
		{
			long id;
			if (!(CheckAirIdString(airId, out id)))
			{
				return false;
			}
			// For a value below 2^20, the first 7 and last 13 characters are its high and low bit
			// fields. A 7-bit field is always 0 to 127, so the result depends on the low 13 bits
			// being at most 8100; 8292 has low bits 100 and passes.
			var str_32 = Convert.ToString(id, 2).PadLeft(20, '0');
			var byte_high_7 = Convert.ToInt32(str_32.Substring(0, 7), 2);
			var byte_low_13 = Convert.ToInt32(str_32.Substring(7, 13), 2);
			return !((byte_high_7 < 0 || byte_high_7 > 127) || (byte_low_13 < 0 || byte_low_13 > 8100));
		}

		private bool CheckAirIdString(string airId, out long id)
		{
			id = 0;
			if (!(long.TryParse(airId, out id)))
			{
				return false;
			}
			return true;
		}

		public string GetFirstDialId(DialIdType dialIdType)
		{

			if (_schemePlanTable == null)
			{
				return "";
			}
			if (dialIdType == DialIdType.PSTN)
			{
				return _defaultPSTNIdUiValue;
			}
			if (dialIdType == DialIdType.PABX)
			{
				return _defaultPABXIdUiValue;
			}
			if (dialIdType == DialIdType.NormalAll)
			{
				return LanguagePackage.FindKey("SystemCall");
			}
			// Every type not handled above is treated as a group call.
			CallType calltype = dialIdType == DialIdType.PrivateCall ? CallType.Private : CallType.Group;
			var rowItems = _schemePlanTable.RowParams.Where(x => x.GetParamByParamId(MPT1343Scheme_CallType).Value == ((int)calltype).ToString()).ToList();
			var fleetNumbers = rowItems.Select(x => x.GetParamByParamId(MPT1343Scheme_FleetNumber).UiValue);
			if (!fleetNumbers.Any())
			{
				return String.Empty;
			}
			// Fleet numbers are compared numerically through their UiValue, and int.Parse throws
			// if one is not an integer.
			int minFleetNumber = fleetNumbers.Min(x => int.Parse(x));
			var itemFirst = rowItems.FirstOrDefault(x => x.GetParamByParamId(MPT1343Scheme_FleetNumber).Value == minFleetNumber.ToString());
			#region 200memo
			var type = calltype == CallType.Private ? "201" : "900";
			var first = string.Format("{0}{1}{2}", "200", minFleetNumber, type);
			if (itemFirst == null)
			{
				return first;
			}
			// FleetSize "0" keeps a three-digit first unit for a ten-digit ID; any other size
			// switches to two digits.
			if (itemFirst.GetParamByParamId(MPT1343Scheme_FleetSize).Value == (0).ToString())
			{
				type = calltype == CallType.Private ? "201" : "900";
			}
			else
			{
				type = calltype == CallType.Private ? "21" : "90";
			}
			// Example: minimum fleet 2033 with FleetSize 1, private, gives "200203321".
			first = string.Format("{0}{1}{2}", "200", minFleetNumber, type);
			#endregion
			return first;
		}

		public RowItemParam GetFirstValidMpt1343SchemeData(ref List<RowItemParam> allValidFleet, DialIdType dialIdType)
		{
			RowItemParam itemParam = null;
			if (dialIdType == DialIdType.PrivateCall)
			{
				// The rows are sorted by fleet number as strings, which matches numeric order only
				// when the numbers have equal length.
				allValidFleet = _schemePlanTable.RowParams.Where(x => x.GetParamByParamId(MPT1343Scheme_CallType).Value == 0.ToString()).OrderBy(x => x.GetParamByParamId(MPT1343Scheme_FleetNumber).Value).ToList();
				// The first fleet in that order with a positive length is returned.
				// Convert.ToInt32 throws on a non-numeric length.
				itemParam = _schemePlanTable.RowParams.OrderBy(x => x.GetParamByParamId(MPT1343Scheme_FleetNumber).Value).
				  FirstOrDefault(x => (Convert.ToInt32(x.GetParamByParamId(MPT1343Scheme_FleetLength).Value)) > 0 && x.GetParamByParamId(MPT1343Scheme_CallType).Value == 0.ToString());
			}
			else if (dialIdType == DialIdType.GroupCall)
			{
				allValidFleet = _schemePlanTable.RowParams.Where(x => x.GetParamByParamId(MPT1343Scheme_CallType).Value == 1.ToString()).OrderBy(x => x.GetParamByParamId(MPT1343Scheme_FleetNumber).Value).ToList();
				itemParam = _schemePlanTable.RowParams.OrderBy(x => x.GetParamByParamId(MPT1343Scheme_FleetNumber).Value).FirstOrDefault(x => (Convert.ToInt32(x.GetParamByParamId(MPT1343Scheme_FleetLength).Value)) > 0 && x.GetParamByParamId(MPT1343Scheme_CallType).Value == 1.ToString());
			}
			// Other types return null and leave allValidFleet as passed.
			return itemParam;
		}

		private bool JudgeIdentIllegle(string airId, TableParam formationPlanTable, string FN, int stateCovert, DialIdType dialIdType)
		{
			if (string.IsNullOrEmpty(airId))
			{
				return false;
			}
			// The ident is the low 13 bits of the air id when it is below 2^20.
			var ident = Convert.ToInt32(Convert.ToString(Int32.Parse(airId), 2).PadLeft(20, '0').Substring(7, 13), 2);
			string unitId = string.Empty;
			CallType calltype = dialIdType == DialIdType.PrivateCall ? CallType.Private : CallType.Group;
			//"在编队计划中存在" 且 "不忽略编队计划"
			if (stateCovert == 0)
			{
				// Rows are considered only when stateCovert is 0; any other state returns false.
				var rowItems = formationPlanTable.RowParams.Where(x => x.GetParamByParamId(MPT1343Scheme_CallType).Value == ((int)calltype).ToString()).ToList();
				if (rowItems == null)
				{
					return false;
				}
				foreach (RowItemParam rowItem in rowItems)
				{
					//根据id计算出unitId
					string fleetNumber = rowItem.GetParamByParamId(MPT1343Scheme_FleetNumber).Value;
					// A match needs both a row whose range holds the ident and a fleet number
					// equal to FN.
					if (GetUnitId(rowItem, ident, ref unitId, dialIdType) && FN.Equals(fleetNumber))
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool GetUnitId(RowItemParam rowItem, int Ident, ref string UnitId, DialIdType dialIdType = DialIdType.PrivateCall)
		{
			string MPT1343Scheme_BaseID2 = rowItem.GetParamByParamId(MPT1343Scheme_BaseID).Value;
			string MPT1343Scheme_FleetLength2 = rowItem.GetParamByParamId(MPT1343Scheme_FleetLength).Value;
			string MPT1343Scheme_FleetNumber2 = rowItem.GetParamByParamId(MPT1343Scheme_FleetNumber).Value;
			string MPT1343Scheme_FleetSize2 = rowItem.GetParamByParamId(MPT1343Scheme_FleetSize).Value;
			string MPT1343Scheme_CallType2 = rowItem.GetParamByParamId(MPT1343Scheme_CallType).Value;
			Int32 baseId, fleetLength, fleetNumber;
			try
			{
				// A non-numeric base id, length or fleet number makes the row not match. Call type
				// and fleet size are parsed outside the try, so bad values there throw.
				baseId = int.Parse(MPT1343Scheme_BaseID2);
				fleetLength = int.Parse(MPT1343Scheme_FleetLength2);
				fleetNumber = int.Parse(MPT1343Scheme_FleetNumber2);
			}
			catch
			{
				return false;
			}
			// Example: base 60, length 20 accepts idents 60 to 79.
			if (Ident < baseId || Ident >= baseId + fleetLength)
			{
				return false;
			}
			DialIdType callType = (DialIdType)Int32.Parse(MPT1343Scheme_CallType2);
			FleetType fleetType = (FleetType)Int32.Parse(MPT1343Scheme_FleetSize2);
			//如果通播类型和配置表中不一致，则该行配置不参与查询计算，略过
			if (callType != dialIdType)
			{
				// UnitId is left unchanged whenever false is returned.
				return false;
			}
			int unitIdTemp = 0;
			if (DialIdType.PrivateCall.Equals(callType))
			{
				unitIdTemp = GetPrivateUnitIdtemp(fleetType, fleetNumber, Ident);
			}
			else if (DialIdType.GroupCall.Equals(callType))
			{
				unitIdTemp = GetGroupUnitIdtemp(fleetType, fleetNumber, Ident);
			}
			// Example: fleet "2033" with unit 204 gives "2033204".
			UnitId = MPT1343Scheme_FleetNumber2 + unitIdTemp;
			return true;
		}

		/// <summary>
		/// 获取私有呼叫20X或者200X呼叫方式
		/// </summary>
		/// <returns></returns>
		private int GetPrivateUnitIdtemp(FleetType fleetType, int teamNum, int ident)
		{
			int unitId = 0;
			if (FleetType.BigFleet.Equals(fleetType))
			{
				// Example: ident 70, fleet 2033, big fleet gives 70 - 66 + 200 = 204; a small
				// fleet gives 24, and any other FleetType gives 0.
				unitId = ident - ((teamNum - MPT1343Scheme_StartNumberOffset) * 2) + 200;
			}
			else if (FleetType.SmallFleet.Equals(fleetType))
			{
				unitId = ident - ((teamNum - MPT1343Scheme_StartNumberOffset) * 2) + 20;
			}
			return unitId;
		}

		/// <summary>
		/// 获取组播呼叫90X或者900X呼叫方式
		/// </summary>
		/// <returns></returns>
		private int GetGroupUnitIdtemp(FleetType fleetType, int teamNum, int ident)
		{
			int unitId = 0;
			if (FleetType.BigFleet.Equals(fleetType))
			{
				// Same mapping as the private form, based at 900 for big fleets and 90 for small
				// ones; ident 70 in fleet 2033 gives 904.
				unitId = ident - ((teamNum - MPT1343Scheme_StartNumberOffset) * 2) + 900;
			}
			else if (FleetType.SmallFleet.Equals(fleetType))
			{
				unitId = ident - ((teamNum - MPT1343Scheme_StartNumberOffset) * 2) + 90;
			}
			return unitId;
		}

		//通过队号，队长从编队计划中自动分配ID
		public List<string> GetNextDialId(string dialId, CallType calltype, int count, List<string> addedDialIds)
		{
			List<string> dialIds = new List<string>();
			// This is a deferred query, so ToList, Count and ElementAt below evaluate it again
			// each time. int.Parse throws on a non-numeric length.
			var rowItems = _schemePlanTable.RowParams.Where(x => x.GetParamByParamId(MPT1343Scheme_CallType).Value == ((int)calltype).ToString() && int.Parse(x.GetParamByParamId(MPT1343Scheme_FleetLength).Value) > 0);
			if (rowItems == null || !rowItems.Any())
			{
				return null;
			}
			DialIdType dialIdType = calltype == CallType.Group ? DialIdType.GroupCall : DialIdType.PrivateCall;
			MPT1343DialIdInfo info = AnalyDialId(dialId);
			if (dialId.Length != 9 || dialId.Length != 10)
			{
				// An unparseable dialId is replaced by the first plan ID, which is returned too
				// unless already in addedDialIds.
				if (!info.IsCorrect)
				{
					dialId = GetFirstDialId(dialIdType);
					if (addedDialIds == null || !addedDialIds.Contains(dialId))
					{
						dialIds.Add(dialId);
					}
					info = AnalyDialId(dialId);
				}
			}
			// If the ID's fleet is not among the rows, only what was gathered so far is returned.
			var currentItem = rowItems.FirstOrDefault(x => x.GetParamByParamId(MPT1343Scheme_FleetNumber).Value == info.FN.ToString());
			if (currentItem == null)
			{
				return dialIds;
			}

			GetCurrentItemDialIds(dialIds, count, currentItem, info, addedDialIds, dialIdType);
			// The rows are cycled with wraparound, each starting from its first unit, until count
			// is reached or the start fleet comes round again.
			while (dialIds.Count < count)
			{
				var index = rowItems.ToList().IndexOf(currentItem);
				if (index == rowItems.Count() - 1)
				{
					index = 0;
				}
				else
				{
					index++;
				}
				currentItem = rowItems.ElementAt(index);
				if (int.Parse(currentItem.GetParamByParamId(MPT1343Scheme_FleetNumber).Value) == info.FN)
				{
					break;
				}
				GetCurrentItemDialIds(dialIds, count, currentItem, addedDialIds, dialIdType);
			}
			return dialIds;
		}

		//从当前子项中得到数量大于等于count的添加id
		private void GetCurrentItemDialIds(List<string> dialIds, int count, RowItemParam currentItem, MPT1343DialIdInfo info, List<string> addedDialIds, DialIdType dialIdType)
		{
			var fleetLength = int.Parse(currentItem.GetParamByParamId(MPT1343Scheme_FleetLength).Value);
			var fleetSize = int.Parse(currentItem.GetParamByParamId(MPT1343Scheme_FleetSize).Value);
			// Big fleets (size 0) use units 200 to 199 + length and other fleets 20 to 19 +
			// length.
			int startUF = fleetSize == 0 ? 200 : 20;
			int endUF = fleetSize == 0 ? 199 + fleetLength : 19 + fleetLength;
			bool isLargetFleet = fleetSize == 0;
			bool isPublic = dialIdType == DialIdType.GroupCall;
			if (isPublic)
			{
				// 200 / 2 * 9 = 900 and 20 / 2 * 9 = 90, moving group calls into the 900 and 90
				// ranges.
				startUF = startUF / 2 * 9;
				endUF = fleetSize == 0 ? 899 + fleetLength : 89 + fleetLength;
			}
			// Generation stops at count, or once NP passes 327. If the starting unit is already
			// past the end, nothing is added.
			while (dialIds.Count < count && info.UN <= endUF && info.NP <= 327)
			{
				// The unit is incremented before use, so the first ID is the one after info's
				// unit.
				info.UN++;
				if (info.UN > endUF)
				{
					// Rolling over moves to the next NP and sets the unit one below the first, so
					// the next pass yields the first unit. Example: big private fleet 2033, length
					// 5, unit 204 becomes NP 201 and then "2012033200".
					info.NP++;
					if (isLargetFleet && !isPublic)
					{
						info.UN = 199;
					}
					else if (!isLargetFleet && !isPublic)
					{
						info.UN = 19;
					}
					else if (isLargetFleet && isPublic)
					{
						info.UN = 899;
					}
					else if (!isLargetFleet && isPublic)
					{
						info.UN = 89;
					}
				}
				else
				{
					// The parts are concatenated without padding, as plain numbers.
					var dialId = string.Format("{0}{1}{2}", info.NP, info.FN, info.UN);
					if (addedDialIds == null || !addedDialIds.Contains(dialId))
					{
						dialIds.Add(dialId);
					}
				}
			}
		}

		//从当前子项中得到数量大于等于count的添加id
		private void GetCurrentItemDialIds(List<string> dialIds, int count, RowItemParam currentItem, List<string> addedDialIds, DialIdType dialIdType)
		{
			if (currentItem == null)
			{
				return;
			}
			var fleetNumber = int.Parse(currentItem.GetParamByParamId(MPT1343Scheme_FleetNumber).Value);
			var fleetSize = int.Parse(currentItem.GetParamByParamId(MPT1343Scheme_FleetSize).Value);
			var fleetLength = int.Parse(currentItem.GetParamByParamId(MPT1343Scheme_FleetLength).Value);
			var isLargetFleet = fleetSize == 0;
			bool isPublic = dialIdType == DialIdType.GroupCall;
			int startUF = fleetSize == 0 ? 200 : 20;
			int endUF = fleetSize == 0 ? 199 + fleetLength : 19 + fleetLength;
			if (isPublic)
			{
				startUF = startUF / 2 * 9;
				endUF = fleetSize == 0 ? 899 + fleetLength : 89 + fleetLength;
			}
			// The start ID is built under NP 200. Because of the increment-first loop, the first
			// ID added there is unit start + 1, while later NPs begin at the first unit.
			string dialId = string.Format("{0}{1}{2}", "200", fleetNumber, startUF);
			MPT1343DialIdInfo info = AnalyDialId(dialId);
			while (dialIds.Count < count && info.UN <= endUF && info.NP <= 327)
			{
				info.UN++;
				if (info.UN > endUF)
				{
					info.NP++;
					if (isLargetFleet && !isPublic)
					{
						info.UN = 199;
					}
					else if (!isLargetFleet && !isPublic)
					{
						info.UN = 19;
					}
					else if (isLargetFleet && isPublic)
					{
						info.UN = 899;
					}
					else if (!isLargetFleet && isPublic)
					{
						info.UN = 89;
					}
				}
				else
				{
					var dialId1 = string.Format("{0}{1}{2}", info.NP, info.FN, info.UN);
					if (addedDialIds == null || !addedDialIds.Contains(dialId1))
					{
						dialIds.Add(dialId1);
					}
				}
			}
		}

		/// <summary>
		/// IsCorrect is false only for non-numeric text. A numeric string of another length is
		/// marked correct with NP, FN and UN left unassigned here.
		/// </summary>
		private MPT1343DialIdInfo AnalyDialId(string dialId)
		{
			MPT1343DialIdInfo info = new MPT1343DialIdInfo();
			long id = 0;
			if (!long.TryParse(dialId, out id))
			{
				info.IsCorrect = false;
				return info;
			}
			if (dialId.Length == 9)
			{
				// Same nine- and ten-digit splits as IsInSchemePlan, e.g. 2002033201 gives NP 200,
				// FN 2033, UN 201.
				info.NP = id / 1000000;
				info.FN = id % 1000000 / 100;
				info.UN = (id % 1000000) % 100;
			}
			if (dialId.Length == 10)
			{
				info.NP = id / 10000000;
				info.FN = id % 10000000 / 1000;
				info.UN = (id % 1000000) % 1000;
			}
			info.IsCorrect = true;
			return info;
		}

		//根据当前UNID返回下一个UNID
		public string GetNextDialId(string dialId, CallType calltype)
		{
			List<string> dialIds = new List<string>();
			var rowItems = _schemePlanTable.RowParams.Where(x => x.GetParamByParamId(MPT1343Scheme_CallType).Value == ((int)calltype).ToString() && int.Parse(x.GetParamByParamId(MPT1343Scheme_FleetLength).Value) > 0);
			if (rowItems == null || !rowItems.Any())
			{
				return null;
			}
			MPT1343DialIdInfo info = AnalyDialId(dialId);
			if (dialId.Length != 9 || dialId.Length != 10)
			{
				if (!info.IsCorrect)
				{
					// An unparseable ID restarts at the first row's first ID.
					return GetFirstDialId(rowItems.FirstOrDefault());
				}
			}
			bool isFinded = false;
			string retId = null;
			//得到当前行的下一车队并且车队内的起始ID
			foreach (RowItemParam item in rowItems)
			{
				// Set once the ID's fleet is exhausted, so the following row's first ID is
				// returned.
				if (isFinded)
				{
					return GetFirstDialId(item);
				}
				if (item.GetParamByParamId(MPT1343Scheme_FleetNumber).Value == info.FN.ToString())
				{
					var fleetSize = int.Parse(item.GetParamByParamId(MPT1343Scheme_StartNumber).Value);
					var fleetLength = int.Parse(item.GetParamByParamId(MPT1343Scheme_FleetLength).Value);
					// Example: start 200, length 5: unit 203 gives next 204, while unit 204 moves
					// on to the next fleet.
					if (info.UN + 1 < fleetSize + fleetLength)
					{
						string afn = item.GetParamByParamId(MPT1343Scheme_FleetNumber).UiValue;
						retId = info.NP + afn + (info.UN + 1);
						break;
					}
					isFinded = true;
				}
			}
			if (string.IsNullOrEmpty(retId))
			{
				// This covers a last-row exhaustion or an unknown fleet, and wraps to the first
				// row.
				return GetFirstDialId(rowItems.FirstOrDefault());
			}
			return retId;
		}

		private string GetFirstDialId(RowItemParam plan)
		{
			if (plan == null)
			{
				return null;
			}
			ParamBase param = plan.GetParamByParamId(MPT1343Scheme_FleetNumber);
			ParamBase param2 = plan.GetParamByParamId(MPT1343Scheme_StartNumber);
			// The ID is NP "200" followed by the row's displayed fleet number and start number.
			return "200" + param.UiValue + param2.UiValue;
		}
	}
}
