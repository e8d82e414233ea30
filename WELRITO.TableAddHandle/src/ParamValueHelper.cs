/*
 * Produces the values that newly added table rows receive for a parameter. CreateStringParamValues
 * continues a text value's trailing number, skips used values, and shortens the prefix when a
 * value would exceed the parameter length. CreateNumberParamIncreaseValues steps a numeric value
 * within an increase range or the data type's bounds and wraps to the minimum.
 * GetNumberParamTypeValueRange supplies those type bounds, and GetValueIndex reads the number back
 * from a value with a known prefix.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using System;
using DBService.Common;
using System.Linq;
using WELRITO.Data.DialService;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// 数表添加处理ParamValueHelper类
    /// </summary>
    /// <remarks>
    /// 负责对BaseDataModel类中的参数值进行处理。
    /// </remarks> 
    class ParamValueHelper
    {
        /// <summary>
        /// Lazily created single instance. The lock plus a second null check ensures that
        /// concurrent first calls create only one.
        /// </summary>
        private static ParamValueHelper _instance = null;
        private static object _thisLock = new object();
        private ParamValueHelper()
        {

        }

        public static ParamValueHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ParamValueHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 生成连续的字符串类型value
        /// </summary>
        /// <param name="param">当前参数</param>
        /// <param name="startValue">生成value的起始值</param>
        /// <param name="usedValues">不重复检测的合集</param>
        /// <param name="addCount">需要生成value数量</param>
        /// <param name="step">生成值的step差值</param>
        internal List<string> CreateStringParamValues(ParamBase param, string startValue, SortedSet<string> usedValues, int addCount, double step = 1)
        {
            List<string> listVaule = new List<string>();
            // Only ASCII string and BCD parameters are handled; others return an empty list.
            if (DBService.Common.EnumsDefine.DataUnitType.AsciiString != param.ParamDataUnitType
                && DBService.Common.EnumsDefine.DataUnitType.BCD != param.ParamDataUnitType)
            {
                return listVaule;
            }

            string head = CommomHelper.GetTextValueHead(startValue);//起始value前面的部分
            string nextValue = startValue;//新的value
            double addValuefinal = CommomHelper.GetDoubleValue(nextValue.Remove(0, head.Length), 0);//从起始value的数字部分。
            // Digit width of the start value, used to zero-pad later numbers. A start of "CH08"
            // gives width 2, so 9 becomes "09".
            int valueNumLen = startValue.Length - head.Length;//根据已有值判断其位数长度。
            double tempValue = addValuefinal;
            for (int i = 0; i < addCount; i++)
            {
                bool bNormalAdd = true;
                bool bAddNoHeadValue = false;
                while (((usedValues != null && usedValues.Contains(nextValue))         //对比根据增加的value是否已经存在
                    || listVaule.Contains(nextValue))
                    || (nextValue.Length > param.Len))                                 //增加的value是否超出了参数的长度
                {
                    //超出长度
                    if (nextValue.Length <= param.Len)
                    {
                        addValuefinal = addValuefinal + step;
                        string strFinalValue = addValuefinal.ToString();
                        if (strFinalValue.Length < valueNumLen)
                        {
                            strFinalValue = addValuefinal.ToString().PadLeft(valueNumLen, '0'); //不足部分用0补足
                        }
                        nextValue = head + strFinalValue;
                    }
                    else if (string.IsNullOrEmpty(head) && !bAddNoHeadValue)
                    {
                        //没有前头部分的，可以加数值为0的value，例如0，01，001,0001做为第二次循环
                        addValuefinal = 0;
                        nextValue = addValuefinal.ToString();
                        bAddNoHeadValue = true;
                    }
                    else
                    {
                        // A value with no prefix that is still too long after restarting from 0
                        // cannot be shortened, so this slot adds nothing and the list can end
                        // shorter than addCount.
                        if (string.IsNullOrEmpty(head) && bAddNoHeadValue)
                        {
                            bNormalAdd = false;
                            break;
                        }
                        // While a prefix remains, one character is cut from its end and the
                        // current number is appended without padding. Example: with start "CH99",
                        // Len 4 and used {"CH99"}, 100 makes "CH100", which is five characters.
                        // The prefix becomes "C", and "C100" is returned.
                        head = head.Remove(head.Length - 1, 1);
                        if ((step > 0 && tempValue < 0) || (step < 0 && tempValue > 0))
                        {
                            addValuefinal = tempValue;
                        }
                        nextValue = head + addValuefinal.ToString();
                    }
                }

                if (bNormalAdd == true)
                {
                    listVaule.Add(nextValue);
                }
            }
            return listVaule;
        }

        /// <summary>
        /// 生成数字类型增量value
        /// </summary>
        /// <returns></returns>
        internal List<String> CreateNumberParamIncreaseValues(ParamBase paramBase, SortedSet<string> usedValues, int addCount)
        {
            // Returns exactly addCount values, or none when addCount is zero or less.
            List<string> listVaule = new List<string>();
            // A current value that belongs to the parameter's collection range is copied into
            // every slot instead of being increased.
            if (paramBase.CollectionRange != null && paramBase.CollectionRange.ContainsRamValue(paramBase.Value))
            {
                while (listVaule.Count < addCount)
                {
                    listVaule.Add(paramBase.Value);
                }
                return listVaule;
            }
            //起始value按照数值超过某个范围开始增加的数值。
            double addValue = CommomHelper.GetDoubleValue(paramBase.Value, 0);
            //一下获取数字范围的最大和最小值
            double minGetValue = double.MinValue;
            double maxGetValue = double.MaxValue;
            double increaseDefaultValue = 1;

            IncreaseRangeBase ranInfo = null;
            // Picks the first increase range that the current value is below or inside. A value
            // below that range's minimum is raised to it, and a value above the last range is
            // lowered to that range's maximum. The chosen range also supplies the step, read from
            // its Increase value with 0 as the default.
            if (paramBase.IncreaseRangeDatas != null)
            {
                List<IncreaseRangeBase> ranges = paramBase.IncreaseRangeDatas.GetRamRanges();
                foreach (IncreaseRangeBase item in ranges)
                {
                    minGetValue = CommomHelper.GetDoubleValue(item.Min.Value, 0);
                    maxGetValue = CommomHelper.GetDoubleValue(item.Max.Value, double.MaxValue);
                    if (addValue < minGetValue)
                    {
                        addValue = minGetValue;
                        ranInfo = item;
                        increaseDefaultValue = CommomHelper.GetDoubleValue(ranInfo.Increase.Value, 0);
                        break;
                    }
                    else if (addValue <= maxGetValue)
                    {
                        ranInfo = item;
                        increaseDefaultValue = CommomHelper.GetDoubleValue(ranInfo.Increase.Value, 0);
                        break;
                    }
                    else if (item.Equals(ranges.LastOrDefault()))
                    {
                        addValue = maxGetValue;
                        ranInfo = item;
                        increaseDefaultValue = CommomHelper.GetDoubleValue(ranInfo.Increase.Value, 0);
                    }
                    else
                    {
                        continue;
                    }
                }
            }

            // Without a chosen range, the data type's bounds are used with a step of 1. A type
            // without known bounds makes every slot a copy of the current value.
            if (ranInfo == null)
            {
                //没有返回数字范围的最大和最小值则用默认的
                //如果没法获取上下限则直接复制
                if (!GetNumberParamTypeValueRange(paramBase, ref minGetValue, ref maxGetValue))
                {
                    while (listVaule.Count < addCount)
                    {
                        listVaule.Add(paramBase.Value);
                    }
                    return listVaule;
                }
                increaseDefaultValue = 1;
            }
            double nextValue = addValue;
            bool bCoverageScope = false;

            // Example: for value 5, Byte type, no increase ranges, used {"5", "6"} and addCount 2,
            // 5 and 6 are used, so 7 is taken. 7 is then already listed, so 8 follows, giving 7,
            // 8.
            for (int i = addCount; i > 0; i--)
            {
                if (bCoverageScope)
                {
                    listVaule.Add(nextValue.ToString());
                    continue;
                }

                bool bRepate = false;
                // Values past the maximum wrap to the minimum. If a wrap has happened and the
                // value comes back to the start, no free value was found in a full pass.
                // bCoverageScope is then set, and this slot and all remaining slots repeat the
                // start value.
                while (usedValues.Contains(nextValue.ToString()) || listVaule.Contains(nextValue.ToString()))
                {
                    //如果一直循环结果没有生成新的值。下一个大循环开始覆盖之前的列表。
                    //需要判断当前值是不是范围起始值。一般增量都是非0，出现nextValue = value如果增量是0，则用-1替代下面的else = 1
                    if (bRepate && nextValue.Equals(addValue))
                    {
                        bCoverageScope = true;
                        break;
                    }

                    nextValue += increaseDefaultValue;
                    //覆盖增加的数值都比提供的最大值大提供的起始值是考虑了有自定义的增量，如果增量足够大就直接跳出循环返回。
                    if (nextValue > maxGetValue)
                    {
                        nextValue = minGetValue;
                        bRepate = true;
                    }
                }

                listVaule.Add(nextValue.ToString());
            }

            return listVaule;
        }

        /// <summary>
        /// 获取参数为数字时，其取值范围。
        /// </summary>
        /// <returns></returns>
        internal bool GetNumberParamTypeValueRange(ParamBase param,ref double min, ref double max)
        {
            // Returns false for any data type not listed, such as AsciiString, leaving min and max
            // at the double extremes. Listed types set their numeric bounds, with Char given the
            // ushort range.
            min = double.MinValue;
            max = double.MaxValue;
            switch (param.ParamDataUnitType)
            {
                case DBService.Common.EnumsDefine.DataUnitType.Bit:   //0,二进制位
                    min = 0;
                    max = 1;
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.Char:                   //1,无符号字符型数值
                    min = 0;
                    max = ushort.MaxValue;
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.Short:                 //2,整数型短整型数值
                    min = short.MinValue;
                    max = short.MaxValue;
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.Int:                   //3,整数型整型数值
                    min = int.MinValue;
                    max = int.MaxValue;
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.Float:                 //4,浮点数
                    min = Single.MinValue;
                    max = Single.MaxValue;
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.Byte:                    //5,无符号短字符型数值
                    min = 0;
                    max = byte.MaxValue;
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.Ushort:                  //6,无符号短整型数值
                    min = 0;
                    max = ushort.MaxValue;
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.Uint:                    //7,无符号整型数值
                    min = 0;
                    max = uint.MaxValue;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 获取id对应value的索引值
        /// </summary>
        internal double GetValueIndex(string value, string head)
        {
            // Returns the number following head in value. It returns -1 when value is empty, when
            // value does not start with head, or when the rest does not parse.
            // GetValueIndex("CH12", "CH") gives 12, and an empty head parses the whole value.
            string lastStr = string.Empty;
            if (string.IsNullOrEmpty(value))
            {
                return -1;
            }

            //获取IDdate文字序列号后面的数字部分。
            //如果为空则直接取得值
            if (string.IsNullOrEmpty(head))
            {
                lastStr = value;
            }
            else
            {
                int headIndex = value.IndexOf(head);
                // head must sit at the very start of value; a head found later counts as no match.
                if (headIndex != 0)
                {
                    return -1;
                }
                lastStr = value.Substring(head.Length);
            }

            double indexValue = -1;
            //数值的范围只可能是无符号整数。其IDdata值不会超过UINT型。
            //数值类型可能是16进制，但数值范围都只会在无符号整数以内。
            try
            {
                indexValue = double.Parse(lastStr);
            }
            catch
            {
                indexValue = -1;
            }
            return indexValue;
        }


    }
}
