/*
 * Defines the base class for dial-rule algorithms. Its virtual methods cover converting dial
 * numbers to air IDs and back, giving min and max dial IDs, and stepping to the next air ID, and
 * here each returns a neutral default (0, an empty string or null). It also holds shared helpers:
 * one packs an air ID string into a 12-byte nibble array, one formats bytes as spaced hex, and one
 * checks for all-digit text. The class holds no state, so its calls need no particular order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using System.Text.RegularExpressions;

namespace WELRITO.Data.DialService
{
	/// <summary>
	/// 拨号规则算法基类
	/// </summary>
	public class DialBase
	{
		/// <summary>
		/// 合成一个全机唯一的接入号
		/// </summary>
		/// <param name="dialId">拨号号码</param>
		/// <param name="idType">DialIdType</param>
		/// <param name="airId">Ret 接入号</param>
		/// <param name="FormationPlan">编组计划</param>
		/// <returns></returns>
		public virtual int CalcAirId_CPSX(string dialId, DialIdType idType, ref string airId, List<CPSXSchedule> FormationPlan)
		{
			// The base returns 0 and leaves airId as it was passed in.
			return 0;
		}

		/// <summary>
		/// 产生airId
		/// </summary>
		/// <param name="dialId">拨号Id</param>
		/// <param name="idType"></param>
		/// <param name="airId"></param>
		/// <param name="isTopLevel">是否顶层开销区Id，开销区ID特殊处理</param>
		/// <param name="isInScheme">单id是否归属给定的开销区方案中</param>
		/// <returns></returns>
		public virtual int CalcAirId_MPT1343(string dialId, DialIdType idType, ref string airId, bool isTopLevel, Func<string, DialIdType, bool, bool> isInScheme)
		{
			return 0;
		}

		#region CPSX 系统拨号转换方法

		public virtual MPT1343DialRuleAttachInfo SetMPT1343IDAttachInfo(ParamBase ID, string dialId, DialIdType idType)
		{
			// The base attaches nothing and returns null.
			return null;
		}

		#endregion

		public virtual int CalcAirId(string dialId, DialIdType idType, bool isTrunk, ref string airId, bool isCustomizedPhoneDial = false)
		{
			// The base returns 0 without touching airId; the other base conversions below behave
			// the same way.
			return 0;
		}



		public virtual string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
		{
			return string.Empty;
		}

		public virtual string GetMaxDialId(DialRuleType ruleType, DialIdType dialIdType)
		{
			return string.Empty;
		}


		#region 拨号规则转换方法

		public virtual int CalcDialId(string airId, DialIdType idType, bool isTrunk, ref string dialId)
		{
			return 0;
		}

		/// <summary>
		/// 接入号转拨号号码CPSX实现
		/// </summary>
		/// <param name="airId"></param>
		/// <param name="idType"></param>
		/// <param name="dialId"></param>
		/// <param name="FormationPlan"></param>
		/// <returns></returns>
		public virtual int CalcDialId_CPSX(string airId, DialIdType idType, ref string dialId, List<CPSXSchedule> FormationPlan)
		{
			return 0;
		}

		/// <summary>
		/// 接入号转拨号号码MPT1343实现
		/// </summary>
		/// <param name="airId">接入号</param>
		/// <param name="idType">id类型</param>
		/// <param name="dialId">拨号号码</param>
		/// <param name="MPT1343Attachinfo">MPT1343拨号扩展数据ID</param>
		/// <param name="GetFormationPlan">根据车辆数获取编组类型ID的方法</param>
		/// <param name="IsBatchAdd">批量产生时，不再查询数据库进行检测</param>
		/// <returns></returns>
		public virtual int CalcDialId_MPT1343(string airId, DialIdType idType, ref string dialId,
			IParamBaseAttachInfo MPT1343Attachinfo, Func<int, DialIdType, string> GetFormationPlan = null, bool IsBatchAdd = false)
		{
			return 0;
		}

		#endregion

		/// <summary>
		/// 获得下一个airId
		/// </summary>
		/// <param name="airId">当前的airId</param>
		/// <param name="idType">idType</param>
		/// <param name="data"></param>
		/// <returns></returns>
		public virtual string GetNextAirId(string airId, DialIdType idType, object data = null)
		{
			return string.Empty;
		}

		internal string ByteArrayToString(byte[] sourceArray)
		{
			string result = string.Empty;
			if (sourceArray == null)
			{
				// Null input yields an empty string instead of throwing.
				return string.Empty;
			}
			for (int i = 0; i < sourceArray.Length; i++)
			{
				// Each byte becomes two uppercase hex digits plus a space, so {0x12, 0xAB} builds
				// "12 AB " before trimming.
				result += sourceArray[i].ToString("X2") + " ";
			}
			// With an empty character array, TrimEnd removes trailing whitespace, which drops the
			// final space.
			result = result.TrimEnd(new char[0]);
			return result;
		}

		/// <summary>
		/// 将airId转化为byte数组
		/// </summary>
		/// <param name="airId">airId字符串表达形式</param>
		/// <returns></returns>
		internal byte[] AirIdToByte(string airId)
		{
			// Spaces are stripped first, so "12 3" and "123" pack to the same bytes.
			string AirId = airId.Replace(" ", "");

			byte[] AirIdByte = new byte[12];
			int AirLength = AirId.Length;
			//先全部赋值F
			for (int i = 0; i < AirIdByte.Count(); i++)
			{
				// Positions not written below stay 0xFF, so a short ID is padded with F nibbles.
				AirIdByte[i] = 0xFF;
			}

			//开始进行转换
			for (int i = 0; i < AirLength; i++)
			{
				string value = AirId.Substring(i, 1);
				// An F in either case leaves its nibble at F. Any other character must parse as a
				// decimal number, or Convert.ToByte throws.
				if (!value.ToUpper().Equals("F"))
				{
					byte v = Convert.ToByte(value);
					// Even positions fill the high nibble and odd positions the low nibble of byte
					// i/2, by ANDing with a mask whose other nibble is F. For example, "123" gives
					// 0x12 and 0x3F, followed by 0xFF bytes.
					if (i % 2 == 0)
					{
						v *= 16;
						v = (Byte)(v | 0x0F);
						AirIdByte[i / 2] &= v;
					}
					else
					{
						v = (Byte)(v | 0xF0);
						AirIdByte[i / 2] &= v;
					}
				}
			}

			return AirIdByte;
		}

		/// <summary>
		/// 判断t是否是个有效数字串
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		protected bool IsNumbers(string text)
		{
			// Each match of the digit-run pattern is compared with the whole text, so the result
			// is true only when the text is made entirely of ASCII digits. "12a3" is false, and ""
			// is true because the pattern matches an empty string.
			Regex objNotNaturalPattern = new Regex("[0-9]*");
			MatchCollection mc = objNotNaturalPattern.Matches(text);
			var isValid = mc.Cast<Match>().Any(x => x.Value.Equals(text));
			return isValid;
		}
	}

}
