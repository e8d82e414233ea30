/*
 * Maps dial rule and dial ID type values for callers. A factory picks the DialBase subclass for a
 * rule type, and a dial-type string is turned into a negative contact-type code. That code then
 * prefixes either the phone number or the ID to form a contact key. A separate extension class
 * parses text into DialRuleType and DialIdType, and every member is static and holds no state.
 */
using System;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.Data.DialService
{
	public static class DialBaseHelper
	{
		/// <summary>
		/// 根据不同的规则期返回不同的对拨号规则处理的算法类
		/// </summary>
		/// <param name="ruleType"></param>
		/// <returns></returns>
		public static DialBase GetDialBase(DialRuleType ruleType)
		{
			// Rule types with no case, such as None, leave this null, and null is returned to the
			// caller.
			DialBase dialBase = null;
			switch (ruleType)
			{
				case DialRuleType.Flat:
					dialBase = new FlatDial();
					break;
				case DialRuleType.P3Dial:
					dialBase = new P3Dial("");
					break;
				case DialRuleType.ZJDial:
					dialBase = new ZJDial();
					break;
				case DialRuleType.MPT1343:
					dialBase = new MPT1343Dial();
					break;
				case DialRuleType.CPSX:
					dialBase = new CPSXDial();
					break;
			}

			return dialBase;
		}

		/// <summary>
		/// 把联系人类型值转换成联系人类型
		/// </summary>
		/// <param name="DialTypeValue"></param>
		/// <returns></returns>
		public static int TransDialType(string DialTypeValue)
		{
			// The value -1 also remains for a parsed value that no case matches.
			int dtype = -1;
			WELRITO.Data.DialService.DialIdType di;
			// Enum.TryParse accepts member names and numeric strings. Text it cannot parse returns
			// 0, which differs from every code set below.
			if (!Enum.TryParse(DialTypeValue, out di))
			{
				return 0;
			}
			switch (di)
			{
				case DialIdType.Private:  //个呼
					dtype = -1;
					break;
				case DialIdType.PSTN:     //PSTN呼叫
					dtype = -4;
					break;
				case DialIdType.PriorityAll: //优先级呼叫
					dtype = -8;
					break;
				case DialIdType.PABX:     //Pabx呼叫
					dtype = -5;
					break;
				case DialIdType.NormalAll:  //正常呼叫
					dtype = -3;
					break;
				case DialIdType.None:  //无效的呼叫
					dtype = -255;
					break;
				case DialIdType.Group:  //组呼
					dtype = -2;
					break;
				case DialIdType.EmergencyAll:  //紧急呼叫
					dtype = -7;
					break;
				case DialIdType.CrossTeamGroup:  //跨编组呼叫
					dtype = -9;
					break;
				case DialIdType.Alter:  //拨号别名
					dtype = -6;
					break;
				case DialIdType.NoneGroup: //无效组呼，一般只用于MPT1343中
					dtype = -254;
					break;
				default:
					break;
			}

			return dtype;
		}

		/// <summary>
		/// 获得联系人的关键虚拟ID
		/// </summary>
		public static string GetContactVirtualId(string DialTypeValue, string IdValue, string PhoneValue)
		{
			int dtype = TransDialType(DialTypeValue);  //联系人类型
			// PSTN (-4) and PABX (-5) contacts are keyed by phone number and all others by ID.
			// PSTN with phone "800" gives "-4800", and Group with ID "12" gives "-212".
			if (-4 == dtype || -5 == dtype)
			{
				return dtype.ToString() + PhoneValue;
			}
			else
			{
				return dtype.ToString() + IdValue;
			}
		}
	}

	public static class ConventionalDialExtend
	{
		/// <summary>
		/// 文本转换为DialRuleType枚举类型
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static DialRuleType AnalyzingDialRuleType(string value)
		{
			DialRuleType type = DialRuleType.None;

			// Convert.ToInt32 returns 0 for null, which gives None, and throws on non-numeric
			// text. Numbers other than 1 and 2 also give None.
			if (Convert.ToInt32(value) == 0)
			{
				type = DialRuleType.None;
			}
			else if (1 == Convert.ToInt32(value))
			{
				type = DialRuleType.P3Dial;
			}
			else if (2 == Convert.ToInt32(value))
			{
				type = DialRuleType.ZJDial;
			}
			return type;
		}

		/// <summary>
		/// 文本转换为DialIdType枚举类型
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static DialIdType AnalyzingDialIdType(string value)
		{
			DialIdType type = DialIdType.Private;

			// On failure, TryParse sets type to the enum's default value and overwrites the
			// Private initial value. A warning is logged, and that default value is returned.
			if (Enum.TryParse(value, out type) == false)
			{
				LogBuilder.Logger.Warn(String.Format("{0} can not analysy to DialIdType", value));
			}

			return type;
		}

	}
}
