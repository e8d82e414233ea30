/*
 * Wraps one object value and gives it arithmetic and comparison operators that choose a branch
 * from the runtime types of both operands. Static factories turn text into a wrapped value: int or
 * uint by sign and unit type, float for Float units, interned strings, or hex text stored as its
 * decimal string. Each operator tests type pairs in a fixed order, so the first match decides the
 * result type. Arithmetic returns null for an unhandled pair, while comparisons fall back to
 * parsing against a double or to ordinal text. The only shared state is the static MinDiff
 * tolerance.
 */
using DotNet.Language;
using static DBService.Common.EnumsDefine;
using System;
using System.Windows;

namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 对单个通用数据对象操作定义
    /// </summary>
    [Serializable]
    public class CommonObject : ICloneable
    {
        /// <summary>
        /// Absolute tolerance used by the double branches of ==, &lt;= and &gt;=. Doubles closer
        /// than this count as equal, so 0.1 + 0.2 == 0.3 is true. It is public and static, so
        /// changing it alters every such comparison in the process; &lt; and &gt; ignore it.
        /// </summary>
        public static double MinDiff = 1e-11;


        /// <summary>
        /// Set only by the constructor. The operators dispatch on its boxed runtime type, so an int
        /// 5 and a uint 5 take different paths.
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Stores data as given, without conversion or a null check, so the caller's boxed type is
        /// what the operators later dispatch on.
        /// </summary>
        public CommonObject(object data)
        {
            Value = data;
        }

        public object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// Returns null for String and HexToInt units. The Float conversion runs before the try
        /// block, so text it cannot parse throws to the caller instead of returning null. Other
        /// units yield int or uint. Negative text gives int, and non-negative text gives int only
        /// for Int, Short or Byte, otherwise uint. So "-5" gives int -5, "7" with Short gives int 7
        /// rather than a short, and "7" with a unit other than Int, Short or Byte gives uint 7.
        /// </summary>
        public static CommonObject CreateIntObejct(DataUnitType dataUnitType, string data)
        {
            CommonObject result = null;

            if (dataUnitType == DataUnitType.String || dataUnitType == DataUnitType.HexToInt)
            {
                return result;
            }

            if (dataUnitType == DataUnitType.Float)
            {
                result = new CommonObject(Convert.ToSingle(data, NumberExtension.Culture));
                return result;
            }

            try
            {
                int tbase = 0;
                // Only the sign of tbase is used; the text is converted again below.
                if (int.TryParse(data, out tbase))
                {
                    if (tbase < 0)
                    {
                        result = new CommonObject(Convert.ToInt32(data));
                    }
                    else
                    {
                        if (dataUnitType == DataUnitType.Int ||
                           dataUnitType == DataUnitType.Short || dataUnitType == DataUnitType.Byte)
                        {
                            result = new CommonObject(Convert.ToInt32(data));
                        }
                        else
                        {
                            result = new CommonObject(Convert.ToUInt32(data));
                        }
                    }
                }
                else
                {
                    // Reached when the text does not fit int or is not numeric. Values from
                    // int.MaxValue + 1 up to uint.MaxValue, such as "3000000000", become uint.
                    // Anything else leaves result null.
                    uint ubase = 0;
                    if (uint.TryParse(data, out ubase))
                    {
                        result = new CommonObject(Convert.ToUInt32(data));
                    }
                }
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Warn("[Excepiton]: CreateObject,dataType:" + dataUnitType.ToString() + " data:" + data.ToString() + Environment.NewLine + ex);
            }
            // Null here means an excluded unit or text that neither int nor uint can hold, such as
            // "abc" or "-3000000000".
            return result;
        }

        /// <summary>
        /// Overload keyed by a CLR type. Text that fits only uint becomes uint, and negative text
        /// becomes int. Non-negative text becomes int only when t is typeof(int), otherwise uint,
        /// so "12" with typeof(short) gives uint 12.
        /// </summary>
        public static CommonObject CreateIntObejct(Type t, string data)
        {
            CommonObject result = null;

            try
            {
                int tbase = 0;
                if (!int.TryParse(data, out tbase))
                {
                    uint ubase = 0;
                    if (uint.TryParse(data, out ubase))
                    {
                        result = new CommonObject(Convert.ToUInt32(data));
                        return result;
                    }
                }

                // If neither parse succeeded, TryParse has left tbase at 0, so non-numeric text
                // reaches a Convert call below. That call throws into the catch, which logs and
                // leaves result null.
                if(tbase < 0)
                {
                    result = new CommonObject(Convert.ToInt32(data));
                }
                else
                {
                    if (t == typeof(int))
                    {
                        result = new CommonObject(Convert.ToInt32(data));
                    }
                    else
                    {
                        result = new CommonObject(Convert.ToUInt32(data));
                    }
                }
                
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Warn("[Excepiton]: CreateObject,dataType:" + t.ToString() + " data:" + data.ToString() + Environment.NewLine + ex);
            }
            return result;
        }

        /// <summary>
        /// Wraps the double as is, so the result takes the double branches of every operator.
        /// </summary>
        public static CommonObject CreateDoubleObject(double newdata)
        {
            CommonObject result = null;

            try
            {
                result = new CommonObject(newdata);
            }
            catch (Exception)
            {
                DotNet.Log4Net.LogBuilder.Logger.Warn("[Excepiton]: CreateObject,dataType:double");
            }
            return result;
        }

        /// <summary>
        /// string.Intern throws ArgumentNullException for null, so data must not be null.
        /// </summary>
        public static CommonObject CreateStringObject(string data)
        {
            // 字符串在加载的时候要intern 因为很多相同的字符串 会影响比较速度
            return new CommonObject(string.Intern(data));
        }

        /// <summary>
        /// Parses data as base 16 and stores the decimal text of the result, not a number. So "1A"
        /// becomes the string "26", which later compares through the string or ordinal-text
        /// branches. Convert.ToInt32 with base 16 reads eight-digit values as two's complement, so
        /// "FFFFFFFF" becomes "-1". Invalid hex is logged and returns null.
        /// </summary>
        public static CommonObject CreateHexToIntObject(string data)
        {
            CommonObject result = null;

            try
            {
                data = Convert.ToInt32(data, 16).ToString();
                result = new CommonObject(data);
            }
            catch (Exception)
            {
                DotNet.Log4Net.LogBuilder.Logger.Warn("[Excepiton]: CreateObject,dataType:HexToInt");
            }
            return result;
        }

        /// <summary>
        /// Returns null when either operand is null or when the pair of types has no branch, such
        /// as float with int. A mixed int and uint are summed as long, and the sum is kept as uint
        /// when non-negative and as int when negative.
        /// </summary>
        public static CommonObject operator +(CommonObject data1, CommonObject data2)
        {
            // object.Equals is used so the null check does not route through the overloaded ==
            // defined below.
            if (Equals(data1, null) || Equals(data2, null))
            {
                return null;
            }

            CommonObject result = null;
            object newValue = null;
            // Branch order decides the result type. No branch covers int with short or int with
            // float, so such pairs leave newValue null.
            if (typeof(int).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                newValue = (int)data1.Value + (int)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                // uint plus uint stays uint, so unlike the mixed branch below it has no negative
                // form.
                newValue = (uint)data1.Value + (uint)data2.Value;
            }
            else if ((typeof(int).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
                || (typeof(uint).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value)))
            {
                // Example: int -7 plus uint 3 gives long -4, stored as int -4; int 7 plus uint 3
                // gives 10, stored as uint 10.
                long sum = Convert.ToInt64(data1.Value) + Convert.ToInt64(data2.Value);
                newValue = sum >= 0 ? (object)(uint)sum : (int)sum;
            }
            else if (typeof(short).IsInstanceOfType(data1.Value) && typeof(short).IsInstanceOfType(data2.Value))
            {
                // C# promotes short and byte operands to int before adding, so these two branches
                // store an int: short 30000 plus short 30000 gives int 60000.
                newValue = (short)data1.Value + (short)data2.Value;
            }
            else if (typeof(byte).IsInstanceOfType(data1.Value) && typeof(byte).IsInstanceOfType(data2.Value))
            {
                newValue = (byte)data1.Value + (byte)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                newValue = (float)data1.Value + (float)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                newValue = (double)data1.Value + (double)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                // The non-double operand is read back through its text with double.TryParse in the
                // current culture. So double 2.5 plus int 3 gives 5.5, and a float 0.1f arrives as
                // the double 0.1 rather than its exact binary value. A string such as "abc" fails
                // the parse and leaves the result null.
                double newData = 0;
                if (double.TryParse(data2.Value.ToString(), out newData))
                {
                    newValue = (double)data1.Value + newData;
                }
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double newData = 0;
                if (double.TryParse(data1.Value.ToString(), out newData))
                {
                    newValue = newData + (double)data2.Value;
                }
            }

            if (newValue != null)
            {
                result = new CommonObject(newValue);
            }
            return result;
        }

        /// <summary>
        /// Unlike + and -, only same-type pairs and a right-hand int are handled, so int times uint
        /// or double times float returns null. Narrow results go back through checked Convert
        /// calls, so a product that does not fit throws OverflowException inside the try and yields
        /// null. For example, short 200 times short 200 is 40000, beyond short. A null Value also
        /// throws at GetType and yields null.
        /// </summary>
        public static CommonObject operator *(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                return null;
            }

            CommonObject result = null;
            object newValue = null;

            try
            {
                Type dataType1 = data1.Value.GetType();
                Type dataType2 = data2.Value.GetType();
                // The right operand is unboxed once so every int-on-the-right branch below can
                // reuse tempData2. It stays 0 when data2 is not an int, but those branches are
                // then skipped.
                bool isData2Int = typeof(int).Equals(dataType2);
                int tempData2 = 0;
                if (isData2Int)
                {
                    tempData2 = (int)data2.Value;
                }
                if (IsTypeEquals<int>(dataType1, dataType2))
                {
                    newValue = (int)data1.Value * (int)data2.Value;
                }
                else if (typeof(int).Equals(dataType1) & isData2Int)
                {
                    newValue = (int)data1.Value * tempData2;
                }
                else if (IsTypeEquals<uint>(dataType1, dataType2))
                {
                    // The product is already uint, so Convert.ToUInt32 returns it unchanged.
                    newValue = Convert.ToUInt32((uint)data1.Value * (uint)data2.Value);
                }
                else if (typeof(uint).Equals(dataType1) & isData2Int)
                {
                    // uint times int multiplies as long. A non-negative factor keeps a uint result
                    // and a negative one gives an int, with Convert rejecting products outside
                    // that type. For example, uint 5 times int -3 is long -15, stored as int -15.
                    // uint 4000000000 times int 2 is 8000000000, which overflows Convert.ToUInt32
                    // and yields null.
                    if (tempData2 >= 0)
                    {
                        newValue = Convert.ToUInt32((uint)data1.Value * tempData2);
                    }
                    else
                    {
                        newValue = Convert.ToInt32((uint)data1.Value * tempData2);
                    }
                }
                else if (IsTypeEquals<short>(dataType1, dataType2))
                {
                    // short operands multiply as int, and Convert.ToInt16 keeps the result a short
                    // or throws if it is out of range.
                    newValue = Convert.ToInt16((short)data1.Value * (short)data2.Value);
                }
                else if (typeof(short).Equals(dataType1) & isData2Int)
                {
                    newValue = Convert.ToInt16((short)data1.Value * tempData2);
                }
                else if (IsTypeEquals<byte>(dataType1, dataType2))
                {
                    // byte operands multiply as int and Convert.ToByte checks the range. So byte
                    // 16 times byte 16, which is 256, yields null, and so does any negative int
                    // factor with a byte.
                    newValue = Convert.ToByte((byte)data1.Value * (byte)data2.Value);
                }
                else if (typeof(byte).Equals(dataType1) & isData2Int)
                {
                    newValue = Convert.ToByte((byte)data1.Value * tempData2);
                }
                else if (IsTypeEquals<float>(dataType1, dataType2))
                {
                    newValue = Convert.ToSingle((float)data1.Value * (float)data2.Value, NumberExtension.Culture);
                }
                else if (typeof(float).Equals(dataType1) & isData2Int)
                {
                    // Two products are computed. One is the float product. The other multiplies
                    // the float's decimal form, which Convert.ToDecimal rounds to at most seven
                    // significant digits, by the int. When they differ, the decimal-based value is
                    // kept, so the result follows the float's seven-digit decimal reading rather
                    // than its binary representation error.
                    float tempResult = Convert.ToSingle((float)data1.Value * tempData2, NumberExtension.Culture);
                    float tempResult2 = Convert.ToSingle(Convert.ToDecimal(data1.Value) * tempData2, NumberExtension.Culture);
                    if(tempResult != tempResult2)
                    {
                        newValue = tempResult2;
                    }
                    else
                    {
                        newValue = tempResult;
                    }
                }
                else if (IsTypeEquals<double>(dataType1, dataType2))
                {
                    newValue = Convert.ToDouble((double)data1.Value * (double)data2.Value, NumberExtension.Culture);
                }
                else if (typeof(double).Equals(dataType1) & isData2Int)
                {
                    newValue = Convert.ToDouble((double)data1.Value * tempData2, NumberExtension.Culture);
                }

                if (newValue != null)
                {
                    result = new CommonObject(newValue);
                }
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error("[Exception]CommonObject operator * exception:", ex);
            }
            
            return result;
        }

        private static bool IsTypeEquals<T>(Type t1, Type t2)
        {
            if (typeof(T).Equals(t1) && typeof(T).Equals(t2))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shallow copy that shares the same Value reference. For the boxed numbers and strings the
        /// factories create, this behaves like a copy, since neither can be changed in place.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as CommonObject;
        }
        /// <summary>
        /// Same dispatch as +, plus float minus int, which gives a float. A mixed int and uint are
        /// subtracted as long here too, giving a uint when non-negative and an int when negative.
        /// </summary>
        public static CommonObject operator -(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                return null;
            }

            CommonObject result = null;
            object newValue = null;

            if (typeof(int).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                newValue = (int)data1.Value - (int)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                // uint minus uint stays uint, so it never gives a negative result; only the mixed
                // int and uint branch below can.
                newValue = (uint)data1.Value - (uint)data2.Value;
            }
            else if ((typeof(int).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
                || (typeof(uint).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value)))
            {
                // Example: int 3 minus uint 5 gives long -2, stored as int -2; uint 5 minus int -3
                // gives 8, stored as uint 8.
                long diff = Convert.ToInt64(data1.Value) - Convert.ToInt64(data2.Value);
                newValue = diff >= 0 ? (object)(uint)diff : (int)diff;
            }
            else if (typeof(short).IsInstanceOfType(data1.Value) && typeof(short).IsInstanceOfType(data2.Value))
            {
                // short and byte operands subtract as int, so these branches store an int.
                newValue = (short)data1.Value - (short)data2.Value;
            }
            else if (typeof(byte).IsInstanceOfType(data1.Value) && typeof(byte).IsInstanceOfType(data2.Value))
            {
                newValue = (byte)data1.Value - (byte)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                // The int is promoted to float. int minus float has no branch and returns null.
                newValue = (float)data1.Value - (int)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                newValue = (float)data1.Value - (float)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                newValue = (double)data1.Value - (double)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                // The right operand's text is parsed as a double: double 10.5 minus int 3 gives
                // 7.5, and unparseable text gives null.
                double newData = 0;
                if (double.TryParse(data2.Value.ToString(), out newData))
                {
                    newValue = (double)data1.Value - newData;
                }
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double newData = 0;
                if (double.TryParse(data1.Value.ToString(), out newData))
                {
                    newValue = newData - (double)data2.Value;
                }
            }

            if (newValue != null)
            {
                result = new CommonObject(newValue);
            }
            return result;
        }

        /// <summary>
        /// Integer branches truncate toward zero. With no try block here, a zero int, uint, short
        /// or byte divisor throws DivideByZeroException to the caller. Float and double division by
        /// zero gives infinity or NaN instead. Mixed int and uint pairs have no branch, unlike +
        /// and -, so they return null.
        /// </summary>
        public static CommonObject operator /(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                return null;
            }

            CommonObject result = null;
            object newValue = null;

            if (typeof(int).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                // Example: int 7 divided by int 2 gives 3, and int -7 divided by int 2 gives -3.
                newValue = (int)data1.Value / (int)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                newValue = (uint)data1.Value / (uint)data2.Value;
            }
            else if (typeof(short).IsInstanceOfType(data1.Value) && typeof(short).IsInstanceOfType(data2.Value))
            {
                // short and byte operands divide as int, so the stored quotient is an int.
                newValue = (short)data1.Value / (short)data2.Value;
            }
            else if (typeof(byte).IsInstanceOfType(data1.Value) && typeof(byte).IsInstanceOfType(data2.Value))
            {
                newValue = (byte)data1.Value / (byte)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                newValue = (float)data1.Value / (int)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                newValue = (float)data1.Value / (float)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                newValue = (double)data1.Value / (double)data2.Value;
            }
            else if (typeof(long).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                // The uint divisor is widened to long, so the quotient is a long.
                newValue = (long)data1.Value / (long)(uint)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                // double divided by another type parses that operand's text: double 7.0 divided by
                // int 2 gives 3.5.
                double newData = 0;
                if (double.TryParse(data2.Value.ToString(), out newData))
                {
                    newValue = (double)data1.Value / newData;
                }
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double newData = 0;
                if (double.TryParse(data1.Value.ToString(), out newData))
                {
                    newValue = newData / (double)data2.Value;
                }
            }

            if (newValue != null)
            {
                result = new CommonObject(newValue);
            }
            return result;
        }

        /// <summary>
        /// A null operand makes every ordering operator return false, so two nulls are equal under
        /// == yet fail both &lt;= and &gt;=. A pair with a double on one side compares as ordinal
        /// text when the other side's text does not parse. Any pair with no branch, such as int
        /// with short or int with float, is compared as ordinal text. So int 10 &lt; float 9.5 is
        /// true, because "10" sorts before "9.5".
        /// </summary>
        public static bool operator <(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                return false;
            }

            bool result = false;

            if (typeof(int).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                result = (int)data1.Value < (int)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                result = (uint)data1.Value < (uint)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                // Both operands widen to long, so a negative int operand compares by value.
                result = (uint)data1.Value < (int)data2.Value;
            }
            else if (typeof(int).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                result = (int)data1.Value < (uint)data2.Value;
            }
            else if (typeof(short).IsInstanceOfType(data1.Value) && typeof(short).IsInstanceOfType(data2.Value))
            {
                result = (short)data1.Value < (short)data2.Value;
            }
            else if (typeof(byte).IsInstanceOfType(data1.Value) && typeof(byte).IsInstanceOfType(data2.Value))
            {
                result = (byte)data1.Value < (byte)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                // Only float on the left with int on the right compares numerically; float 9.5 <
                // int 10 is true here by value.
                result = (float)data1.Value < (int)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                result = (float)data1.Value < (float)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                result = (double)data1.Value < (double)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double newData = 0;
                // double 2.5 < int 3 parses "3" and gives true. double 2.5 < string "abc" fails to
                // parse and compares "2.5" with "abc" as ordinal text.
                if (double.TryParse(data2.Value.ToString(), out newData))
                {
                    result = (double)data1.Value < newData;
                }
                else
                {
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) < 0;
                }
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double newData = 0;
                if (double.TryParse(data1.Value.ToString(), out newData))
                {
                    result = newData < (double)data2.Value;
                }
                else
                {
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) < 0;
                }
            }
            else
            {
               // Pairs with no numeric branch, such as two strings, are
               // compared as ordinal text, so "10" sorts before "9".
               result  = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) < 0;
            }
            return result;
        }

        /// <summary>
        /// Same dispatch and null rule as &lt;. The double branches first treat values within
        /// MinDiff as equal, so 0.30000000000000004 &lt;= 0.3 is true even though the left side is
        /// larger.
        /// </summary>
        public static bool operator <=(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                return false;
            }

            bool result = false;

            if (typeof(int).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                result = (int)data1.Value <= (int)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                result = (uint)data1.Value <= (uint)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                result = (uint)data1.Value <= (int)data2.Value;
            }
            else if (typeof(int).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                result = (int)data1.Value <= (uint)data2.Value;
            }
            else if (typeof(short).IsInstanceOfType(data1.Value) && typeof(short).IsInstanceOfType(data2.Value))
            {
                result = (short)data1.Value <= (short)data2.Value;
            }
            else if (typeof(byte).IsInstanceOfType(data1.Value) && typeof(byte).IsInstanceOfType(data2.Value))
            {
                result = (byte)data1.Value <= (byte)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                result = (float)data1.Value <= (int)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                result = (float)data1.Value <= (float)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                result = Math.Abs((double)data1.Value - (double)data2.Value) < MinDiff;
                if (!result)
                {
                    result = (double)data1.Value <=(double)data2.Value;
                }
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double newData = 0;
                if (double.TryParse(data2.Value.ToString(), out newData))
                {
                    result = Math.Abs((double)data1.Value - newData) < MinDiff;
                    if (!result)
                    {
                        result = (double)data1.Value <= newData;
                    }
                }
                else
                {
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) <= 0;
                }
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double newData = 0;
                if (double.TryParse(data1.Value.ToString(), out newData))
                {
                    result = Math.Abs(newData - (double)data2.Value) < MinDiff;
                    if (!result)
                    {
                        result = newData <= (double)data2.Value;
                    }
                }
                else
                {
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) <= 0;
                }
            }
            else
            {
               
                result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) <= 0;
            }
            return result;
        }

        /// <summary>
        /// Mirror of &lt; with the same null rule and fallbacks. The double branches use no
        /// tolerance, so values that == treats as equal can still compare as greater here.
        /// </summary>
        public static bool operator >(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                return false;
            }

            bool result = false;

            if (typeof(int).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                result = (int)data1.Value > (int)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                result = (uint)data1.Value > (uint)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                result = (uint)data1.Value > (int)data2.Value;
            }
            else if (typeof(int).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                result = (int)data1.Value > (uint)data2.Value;
            }
            else if (typeof(short).IsInstanceOfType(data1.Value) && typeof(short).IsInstanceOfType(data2.Value))
            {
                result = (short)data1.Value > (short)data2.Value;
            }
            else if (typeof(byte).IsInstanceOfType(data1.Value) && typeof(byte).IsInstanceOfType(data2.Value))
            {
                result = (byte)data1.Value > (byte)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                result = (float)data1.Value > (int)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                result = (float)data1.Value > (float)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                result = (double)data1.Value > (double)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double newData = 0;
                if (double.TryParse(data2.Value.ToString(), out newData))
                {
                    result = (double)data1.Value > newData;
                }
                else
                {
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) > 0;
                }
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double newData = 0;
                if (double.TryParse(data1.Value.ToString(), out newData))
                {
                    result = newData > (double)data2.Value;
                }
                else
                {
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) > 0;
                }
            }
            else
            {
                result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) > 0;
            }
            return result;
        }

        /// <summary>
        /// Same dispatch as &gt;. The double branches return true within MinDiff and otherwise test
        /// strict &gt;, so 0.3 &gt;= 0.30000000000000004 is true.
        /// </summary>
        public static bool operator >=(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                return false;
            }

            bool result = false;

            if (typeof(int).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                result = (int)data1.Value >= (int)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                result = (uint)data1.Value >= (uint)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                result = (uint)data1.Value >= (int)data2.Value;
            }
            else if (typeof(int).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                result = (int)data1.Value >= (uint)data2.Value;
            }
            else if (typeof(short).IsInstanceOfType(data1.Value) && typeof(short).IsInstanceOfType(data2.Value))
            {
                result = (short)data1.Value >= (short)data2.Value;
            }
            else if (typeof(byte).IsInstanceOfType(data1.Value) && typeof(byte).IsInstanceOfType(data2.Value))
            {
                result = (byte)data1.Value >= (byte)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                result = (float)data1.Value >= (int)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                result = (float)data1.Value >= (float)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                result = Math.Abs((double)data1.Value - (double)data2.Value) < MinDiff;
                if (!result)
                {
                    result = (double)data1.Value > (double)data2.Value;
                }
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double newData = 0;
                if (double.TryParse(data2.Value.ToString(), out newData))
                {
                    result = Math.Abs((double)data1.Value - newData) < MinDiff;
                    if (!result)
                    {
                        result = (double)data1.Value > newData;
                    }
                }
                else
                {
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) >= 0;
                }
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double newData = 0;
                if (double.TryParse(data1.Value.ToString(), out newData))
                {
                    result = Math.Abs(newData - (double)data2.Value) < MinDiff;
                    if (!result)
                    {
                        result = newData > (double)data2.Value;
                    }
                }
                else
                {
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) >= 0;
                }
            }
            else
            {
                result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) >= 0;
            }
            return result;
        }

        /// <summary>
        /// A typed branch is tried only after the null and same-instance checks. Doubles are equal
        /// within MinDiff, and a double against another type is compared after parsing that
        /// operand's text.
        /// </summary>
        public static bool operator ==(CommonObject data1, CommonObject data2)
        {
            bool result = false;
            // With at least one null operand, object.Equals returns true only when both are null.
            // The next check is the reference equality inherited from object, since this class
            // does not override Equals.
            if (Equals(data1, null) || Equals(data2, null))
            {
                result = Equals(data1, data2);
            }
            else if (data1.Equals((object)data2))
            {
                result = true;
            }
            else if (typeof(int).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                result = (int)data1.Value == (int)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                result = (uint)data1.Value == (uint)data2.Value;
            }
            else if (typeof(short).IsInstanceOfType(data1.Value) && typeof(short).IsInstanceOfType(data2.Value))
            {
                result = (short)data1.Value == (short)data2.Value;
            }
            else if (typeof(byte).IsInstanceOfType(data1.Value) && typeof(byte).IsInstanceOfType(data2.Value))
            {
                result = (byte)data1.Value == (byte)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                // Numeric only in this order. int 2 == float 2.5 falls to the ordinal branch and
                // compares "2" with "2.5", which is false.
                result = (float)data1.Value == (int)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                result = (float)data1.Value == (float)data2.Value;
            }
            else if (typeof(string).IsInstanceOfType(data1.Value) && typeof(string).IsInstanceOfType(data2.Value))
            {
                // Strings use value equality here. A string against a number has no typed branch
                // and is compared by text below.
                result = (string)data1.Value == (string)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                result = Math.Abs((double)data1.Value - (double)data2.Value) < MinDiff;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double newData = 0;
                if (double.TryParse(data2.Value.ToString(), out newData))
                {
                    result = Math.Abs((double)data1.Value - newData) < MinDiff;
                }
                else
                {
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) == 0;
                }
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double newData = 0;
                if (double.TryParse(data1.Value.ToString(), out newData))
                {
                    result = Math.Abs(newData - (double)data2.Value) < MinDiff;
                }
                else
                {
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) == 0;
                }
            }
            else
            {
                // Ordinal text comparison, so int 5 == uint 5 and int 5 == string "5" are both
                // true, while int -1 == uint 4294967295 is false.
                result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) == 0;
            }
            return result;
        }

        /// <summary>
        /// The exact negation of ==, so it inherits the MinDiff tolerance and the text fallback,
        /// and two nulls are not unequal.
        /// </summary>
        public static bool operator !=(CommonObject data1, CommonObject data2)
        {
            return !(data1 == data2);
        }
    }
}
