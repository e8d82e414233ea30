/*
 * Wraps one boxed value (int, uint, short, byte, float, double, string or anything else) so event
 * conditions can build values from text and then add, multiply, compare and test them without
 * knowing the types in advance. The factory methods pick the boxed type from a data unit type or a
 * CLR type together with the text. The operators check the runtime types of both Values and take
 * the first branch that matches, trying same-type pairs first and mixed pairs after. Arithmetic
 * returns null for a null operand or for a pair no branch handles, and ordering comparisons return
 * false for a null operand. A double on either side parses the other value's text as a double,
 * comparisons fall back to ordinal text comparison when no numeric rule fits, and the
 * equality-style double checks treat differences below MinDiff as equal.
 */
using System;
using DBService.Common.EnumsDefine;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// define common object that is used in event condition check
    /// </summary>
    [Serializable]
    public class CommonObject : ICloneable
    {
        /// <summary>
        /// Tolerance used by &lt;=, &gt;= and == on doubles: two doubles whose difference has an
        /// absolute value below this count as equal, so 0.1 + 0.2 against 0.3, which are about
        /// 5.6e-17 apart, compare equal. It is public, static and writable, so changing it changes
        /// every such comparison in the process.
        /// </summary>
        public static double MinDiff = 0.00000000001;

        /// <summary>
        /// value stored in commom object
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// constructor, init commonobject with data
        /// </summary>
        /// <param name="data"> data used to init commonobject</param>
        public CommonObject(object data)
        {
            // Value is stored as given, boxed if it is a value type. The operators dispatch on its
            // exact runtime type, so an int and a long holding the same number take different
            // branches.
            Value = data;
        }

        /// <summary>
        /// get common object data
        /// </summary>
        /// <returns></returns>
        public object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// create intobject by specified data type and data
        /// </summary>
        /// <param name="dataUnitType"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static CommonObject CreateIntObejct(DataUnitType dataUnitType, string data)
        {
            // Stays null for discrete output units and for text that neither integer parse
            // accepts.
            CommonObject pValue = null;
            // DOUT and FrameDout units get no object at all, and callers receive null.
            if (dataUnitType == DataUnitType.DOUT || dataUnitType == DataUnitType.FrameDout)
                return pValue;
            // F32 is converted before the try block, so text that Convert.ToSingle can't parse
            // throws out of this method instead of being logged and turned into null.
            if (dataUnitType == DataUnitType.F32)
            {
                pValue = new CommonObject(Convert.ToSingle(data, NumberExtension.Culture));
                return pValue;
            }
            try
            {

                int intValue;
                // int.TryParse uses the current culture and accepts only whole numbers, so "1.5"
                // fails here and also fails the uint parse below, which leaves the result null.
                if (int.TryParse(data, out intValue))
                {
                    // Negative text becomes an int whatever the unit type is, because a uint can't
                    // hold it; for example, "-5" with an unsigned unit still gives int -5.
                    if (intValue < 0)
                    {
                        pValue = new CommonObject(Convert.ToInt32(data));
                    }
                    else if (dataUnitType == DataUnitType.S32 || dataUnitType == DataUnitType.S16 || dataUnitType == DataUnitType.S8)
                    {
                        // The signed units S32, S16 and S8 also keep non-negative values as int.
                        // The value is not narrowed to a smaller type, so "7" with S8 gives int 7.
                        pValue = new CommonObject(Convert.ToInt32(data));
                    }
                    else
                    {
                        // Any other unit type boxes a non-negative value as uint, so "7" gives
                        // uint 7, and later operators then take their uint or mixed int/uint
                        // branches.
                        pValue = new CommonObject(Convert.ToUInt32(data));
                    }

                }
                else
                {
                    uint uintValue;
                    // Text above int.MaxValue, such as "3000000000", fails the int parse but fits
                    // a uint and is stored as one. Text that fits neither leaves pValue null.
                    if (uint.TryParse(data, out uintValue))
                    {
                        pValue = new CommonObject((Convert.ToUInt32(data)));
                    }
                }
            }
            catch (Exception ex)
            {
                // A conversion failure inside the try is logged as a warning with the unit type
                // and the text. No object has been assigned by then, so null is returned.
                Logger.Warn("[Excepiton]: CreateObject,dataType:" + dataUnitType + " data:" + data + Environment.NewLine + string.Format("{0}", ex));
            }
            return pValue;
        }

        /// <summary>
        /// create common object by type and data
        /// </summary>
        /// <param name="t"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static CommonObject CreateIntObejct(Type t, string data)
        {
            // Makes the same int-or-uint choice as the DataUnitType overload, but keyed on a CLR
            // Type: only typeof(int) keeps a non-negative value as int.
            CommonObject pValue = null;
            try
            {
                int intValue;
                bool result = int.TryParse(data, out intValue);
                // When the int parse fails, the uint parse gets a chance, and if it succeeds a
                // uint is returned at once.
                if (!result)
                {
                    uint uintValue;
                    result = uint.TryParse(data, out uintValue);
                    if (result)
                    {
                        pValue = new CommonObject(Convert.ToUInt32(data));
                        return pValue;
                    }
                }
                // If neither parse succeeded, intValue is 0 at this point, so control reaches the
                // Convert calls below. They throw on text they can't parse, and the catch logs the
                // error and returns null.
                if (intValue < 0)
                {
                    // A negative number becomes an int even when t names some other type.
                    pValue = new CommonObject(Convert.ToInt32(data));
                }
                else if (t == typeof(int))
                {
                    pValue = new CommonObject(Convert.ToInt32(data));
                }
                else
                {
                    // Any t other than typeof(int), such as typeof(uint) or typeof(long), gets a
                    // uint here, so "42" with typeof(long) yields uint 42.
                    pValue = new CommonObject(Convert.ToUInt32(data));
                }
                
            }
            catch (Exception ex)
            {
                // The warning records the requested type and the raw text, and pValue is still
                // null when it is returned.
                Logger.Warn("[Excepiton]: CreateObject,dataType:" + t + " data:" + data + Environment.NewLine + string.Format("{0}", ex));
            }
            return pValue;
        }

        /// <summary>
        /// Wraps a double without parsing. The operators' double branches then compare it with
        /// other values using the MinDiff tolerance where that applies.
        /// </summary>
        public static CommonObject CreateDoubleObject(double newdata)
        {
            CommonObject pValue = null;
            try
            {
                pValue = new CommonObject(newdata);
               }
            catch (Exception)
            {
                Logger.Warn("[Excepiton]: CreateObject,dataType:double");
            }
            return pValue;
        }

        public static CommonObject CreateStringObject(string data)
        {
                 // Interns the text so equal strings share one instance. string.Intern throws on
                 // null, so data must not be null.
                 return  new CommonObject(string.Intern(data));
        }

        #region CommonObject operator
        /// <summary>
        /// operator +
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static CommonObject operator +(CommonObject data1, CommonObject data2)
        {
            // Either operand being null makes the sum null. Equals here is the static
            // object.Equals, so none of this class's overloaded operators runs during the check.
            if (Equals(data1, null) || Equals(data2, null))
            {
                return null;
            }
            CommonObject pData = null;
            object obj = null;
            // Dispatch is on exact boxed types, and the first matching branch wins. Same-type int
            // pairs keep their type: int 2 + int 3 gives int 5.
            if (typeof(int).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                obj = (int)data1.Value + (int)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                obj = (uint)data1.Value + (uint)data2.Value;
            }
            else if (typeof(int).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value) ||
                     typeof(uint).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                // Mixed int and uint are widened to long so neither side wraps. A non-negative sum
                // is stored as uint and a negative one as int: int -10 + uint 3 gives int -7,
                // while int 10 + uint 3 gives uint 13.
                long sum = Convert.ToInt64(data1.Value) + Convert.ToInt64(data2.Value);
                obj = sum >= 0 ? (object)(uint)sum : (int)sum;
            }
            else if (typeof(short).IsInstanceOfType(data1.Value) && typeof(short).IsInstanceOfType(data2.Value))
            {
                // C# promotes short and byte operands to int before adding, so this branch and the
                // byte one box an int. For example, short 30000 + short 30000 gives int 60000.
                obj = (short)data1.Value + (short)data2.Value;
            }
            else if (typeof(byte).IsInstanceOfType(data1.Value) && typeof(byte).IsInstanceOfType(data2.Value))
            {
                obj = (byte)data1.Value + (byte)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                // Only float with float is handled. A float with an int matches no branch in this
                // operator and ends as null.
                obj = (float)data1.Value + (float)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                obj = (double)data1.Value + (double)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double temp;
                // A double meets any other type by turning the other value into text and parsing
                // it back as a double in the current culture. For example, double 1.5 + int 2
                // parses "2" and gives 3.5, while text like "abc" leaves obj null.
                if (double.TryParse(data2.Value.ToString(), out temp))
                    obj = (double)data1.Value + temp;
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double temp;
                // Mirrors the branch above with the double on the right, keeping the operand order
                // of the sum.
                if (double.TryParse(data1.Value.ToString(), out temp))
                    obj = temp + (double)data2.Value;
            }

            // Pairs that no branch matched, such as int with short or string with string, leave
            // obj null, so the operator returns null rather than throwing.
            if (obj != null)
                pData = new CommonObject(obj);
            return pData;
        }


        /// <summary>
        /// operator *
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static CommonObject operator *(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                // A null operand gives a null product.
                return null;
            }
            CommonObject pData = null;
            object obj = null;
            // Everything below runs inside the try, so overflow from the Convert calls, or a null
            // Value reaching GetType, ends in a logged error and a null product.
            try
            {
                var v1 = data1.Value.GetType();
                var v2 = data2.Value.GetType();
                // When the right operand is a boxed int, it is unboxed once into d2 and reused by
                // the mixed branches below. Otherwise d2 stays 0, and every branch that reads it
                // also requires isV2Int.
                var isV2Int = typeof(int).Equals(v2);
                var d2 = 0;
                if (isV2Int)
                    d2 = (int)data2.Value;

                if (IsTypeEquals<int>(v1, v2))
                {
                    obj = (int)data1.Value * (int)data2.Value;
                }
                else if (typeof(int).Equals(v1) && isV2Int)
                {
                    obj = (int)data1.Value * d2;
                }
                else if (IsTypeEquals<uint>(v1, v2))
                {
                    // uint times uint is computed in uint arithmetic, and the Convert call keeps
                    // it a uint.
                    obj = Convert.ToUInt32((uint)data1.Value * (uint)data2.Value);
                }
                else if (typeof(uint).Equals(v1) && isV2Int)
                {
                    // uint times int promotes both sides to long, so the product itself is exact.
                    // A non-negative multiplier converts back to uint and a negative one to int,
                    // so uint 5 * int -3 is long -15, stored as int -15. Convert throws
                    // OverflowException when the long doesn't fit, and the catch turns that into
                    // null.
                    if (d2 >= 0)
                    {
                        obj = Convert.ToUInt32((uint)data1.Value * d2);
                    }
                    else
                    {
                        obj = Convert.ToInt32((uint)data1.Value * d2);
                    }
                }
                else if (IsTypeEquals<short>(v1, v2))
                {
                    // short and byte products are computed as int and then passed through
                    // Convert.ToInt16 or Convert.ToByte, which throw when the product leaves the
                    // narrow range. byte 16 * byte 16 is 256, so the result is null. Products that
                    // fit keep the short or byte type, unlike with operator +.
                    obj = Convert.ToInt16((short)data1.Value * (short)data2.Value);
                }
                else if (typeof(short).Equals(v1) && isV2Int)
                {
                    // A short times an int is narrowed the same way, so short 300 * int 200, which
                    // is 60000, overflows and gives null.
                    obj = Convert.ToInt16((short)data1.Value * d2);
                }
                else if (IsTypeEquals<byte>(v1, v2))
                {
                    obj = Convert.ToByte((byte)data1.Value * (byte)data2.Value);
                }
                else if (typeof(byte).Equals(v1) && isV2Int)
                {
                    // A byte times an int must also fit in 0..255. A negative int multiplier
                    // therefore always overflows unless the byte is 0.
                    obj = Convert.ToByte((byte)data1.Value * d2);
                }
                else if (IsTypeEquals<float>(v1, v2))
                {
                    obj = Convert.ToSingle((float)data1.Value * (float)data2.Value, NumberExtension.Culture);
                }
                else if (typeof(float).Equals(v1) && isV2Int)
                {
                    // float times int is worked out twice, once in float arithmetic and once
                    // through decimal. When the two floats differ, the decimal-derived one is
                    // kept.
                    var answer1 = Convert.ToSingle((float)data1.Value * d2, NumberExtension.Culture);
                    // Convert.ToDecimal on a float keeps at most seven significant digits, so this
                    // route multiplies that rounded decimal form by d2 before turning it back into
                    // a float.
                    var answer2 = Convert.ToSingle(Convert.ToDecimal(data1.Value) * d2, NumberExtension.Culture);
                    if (answer1 != answer2)
                    {
                        obj = answer2;
                    }
                    else
                    {
                        obj = answer1;
                    }
                }
                else if (IsTypeEquals<double>(v1, v2))
                {
                    // Two doubles multiply normally, and the Convert call leaves the double
                    // unchanged.
                    obj = Convert.ToDouble((double)data1.Value * (double)data2.Value, NumberExtension.Culture);
                }
                else if (typeof(double).Equals(v1) && isV2Int)
                {

                    // double times int gives a double. A double times a float, uint or any other
                    // type than double or int ends with obj null, because the branch below also
                    // needs an int on the right.
                    obj = Convert.ToDouble((double)data1.Value * d2, NumberExtension.Culture);

                }
                else if (typeof(double).Equals(v1))
                {
                    if (isV2Int)
                    {
                        obj = Convert.ToDouble((double)data1.Value * d2, NumberExtension.Culture);
                    }
                }

                if (obj != null)
                    pData = new CommonObject(obj);
            }
            catch (Exception e)
            {
                // Errors here are logged at Error level rather than as warnings, and pData stays
                // null.
                Logger.Error("[Exception]CommonObject operator * exception:", e);
            }
            return pData;
        }

        /// <summary>
        /// Returns true only when both types are exactly T; any other type on either side gives
        /// false.
        /// </summary>
        static bool IsTypeEquals<T>(Type t1, Type t2)
        {
            if (typeof(T).Equals(t1) && typeof(T).Equals(t2))
            {
                return true;
            }
            return false;
        }

        public Object Clone()
        {
            // MemberwiseClone makes a shallow copy, so the new CommonObject refers to the same
            // Value object as the original.
            return MemberwiseClone() as CommonObject;
        }

        /// <summary>
        /// operator -
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static CommonObject operator -(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                // A null operand gives a null difference.
                return null;
            }
            CommonObject pData = null;
            object obj = null;
            // Branch order and result types follow operator +, so int 7 - int 9 gives int -2.
            if (typeof(int).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                obj = (int)data1.Value - (int)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                obj = (uint)data1.Value - (uint)data2.Value;
            }
            else if (typeof(int).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value) ||
                     typeof(uint).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                // Mixed int and uint are subtracted as long. A non-negative difference is stored
                // as uint and a negative one as int: int 3 - uint 5 gives int -2, and uint 5 - int
                // 3 gives uint 2.
                long diff = Convert.ToInt64(data1.Value) - Convert.ToInt64(data2.Value);
                obj = diff >= 0 ? (object)(uint)diff : (int)diff;
            }
            else if (typeof(short).IsInstanceOfType(data1.Value) && typeof(short).IsInstanceOfType(data2.Value))
            {
                // short and byte differences are promoted to int, so short 1 - short 2 gives int
                // -1.
                obj = (short)data1.Value - (short)data2.Value;
            }

            else if (typeof(int).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                obj = (int)data1.Value - (uint)data2.Value;
            }
            else if (typeof(byte).IsInstanceOfType(data1.Value) && typeof(byte).IsInstanceOfType(data2.Value))
            {
                obj = (byte)data1.Value - (byte)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                // float minus int converts the int to float and yields a float. The reverse order,
                // int minus float, matches no branch and returns null.
                obj = (float)data1.Value - (int)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                obj = (float)data1.Value - (float)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                obj = (double)data1.Value - (double)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double temp;
                // double minus a value that parses from its text gives a double, so double 5.5 -
                // string "2" gives 3.5. Text that doesn't parse leaves obj null.
                if (double.TryParse(data2.Value.ToString(), out temp))
                    obj = (double)data1.Value - temp;
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double temp;
                if (double.TryParse(data1.Value.ToString(), out temp))
                    obj = temp - (double)data2.Value;
            }

            // Any unmatched pair returns null, just as with + and *.
            if (obj != null)
                pData = new CommonObject(obj);
            return pData;
        }

        /// <summary>
        /// operator /
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static CommonObject operator /(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                // A null operand gives a null quotient.
                return null;
            }
            CommonObject pData = null;
            object obj = null;
            // Same-type integer pairs divide with truncation toward zero, so int 7 / int 2 gives
            // int 3 and int -7 / int 2 gives int -3. There is no try block here, so an integer
            // divisor of 0 throws DivideByZeroException to the caller.
            if (typeof(int).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                obj = (int)data1.Value / (int)data2.Value;
            }
            else if (typeof(uint).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                obj = (uint)data1.Value / (uint)data2.Value;
            }
            else if (typeof(short).IsInstanceOfType(data1.Value) && typeof(short).IsInstanceOfType(data2.Value))
            {
                // short and byte quotients are promoted to int, so short 9 / short 2 gives int 4.
                obj = (short)data1.Value / (short)data2.Value;
            }
            else if (typeof(byte).IsInstanceOfType(data1.Value) && typeof(byte).IsInstanceOfType(data2.Value))
            {
                obj = (byte)data1.Value / (byte)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(int).IsInstanceOfType(data2.Value))
            {
                // A float divided by an int yields a float. A zero divisor gives infinity or NaN
                // rather than an exception, as with the double branches.
                obj = (float)data1.Value / (int)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                obj = (float)data1.Value / (float)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                obj = (double)data1.Value / (double)data2.Value;
            }
            else if (typeof(long).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                // A long dividend over a uint divisor widens the divisor to long and yields a
                // long. This is the only branch in the file that names long.
                obj = (long)data1.Value / (long)(uint)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double temp;
                // double divided by a parseable value gives a double, so double 3.0 / int 2 parses
                // "2" and gives 1.5.
                if (double.TryParse(data2.Value.ToString(), out temp))
                    obj = (double)data1.Value / temp;
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double temp;
                if (double.TryParse(data1.Value.ToString(), out temp))
                    obj = temp / (double)data2.Value;
            }

            // Pairs no branch matched, such as int with float, give null.
            if (obj != null)
                pData = new CommonObject(obj);
            return pData;
        }


        /// <summary>
        /// operator <
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static bool operator <(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                // Comparing with null returns false in either direction.
                return false;
            }
            bool result = false;
            // Same-type numeric pairs compare directly, and the first matching branch decides.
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
                // uint against int promotes both sides to long, so the sign is respected: uint 5 <
                // int -1 is false.
                result = (uint)data1.Value < (int)data2.Value;
            }
            else if (typeof(int).IsInstanceOfType(data1.Value) && typeof(uint).IsInstanceOfType(data2.Value))
            {
                // int against uint is also compared as long, so int -1 < uint 5 is true.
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
                // float against int converts the int to float before comparing.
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
                double temp;
                // A double against anything else parses the other value's text. If that text isn't
                // a number, both sides are compared as ordinal text instead.
                if (double.TryParse(data2.Value.ToString(), out temp))
                    result = (double)data1.Value < temp;
                else
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) < 0;
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double temp;
                // Mirrors the branch above with the double on the right.
                if (double.TryParse(data1.Value.ToString(), out temp))
                    result = temp < (double)data2.Value;
                else
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) < 0;

            }
            else
            {
                // Pairs with no numeric branch, such as two strings, compare their ToString text
                // ordinally by character code, so string "apple" < string "banana" is true.
                result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) < 0;
            }


            return result;
        }


        /// <summary>
        /// operator <=
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static bool operator <=(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                // A null operand gives false.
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
                // uint against int is compared as long, so uint 0 <= int -1 is false.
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
                // For two doubles, a difference below MinDiff counts as equal before the ordinary
                // <= test, so 1.0 and 1.0 + 1e-12 satisfy <= in both orders.
                double temp = (double)data1.Value - (double)data2.Value;
                result = (Math.Abs(temp) < MinDiff);
                if (!result)
                    result = (double)data1.Value <= (double)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double temp;
                // The tolerance also applies after parsing the other operand, so double
                // 2.000000000001 <= int 2 is true: "2" parses to 2.0 and the difference is 1e-12.
                if (double.TryParse(data2.Value.ToString(), out temp))
                {
                    double temp2 = (double)data1.Value - temp;
                    result = (Math.Abs(temp2) < MinDiff);
                    if (!result)
                        result = (double)data1.Value <= temp;
                }
                else
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) <= 0;
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double temp;
                if (double.TryParse(data1.Value.ToString(), out temp))
                {
                    // Mirrors the branch above with the double on the right, keeping the MinDiff
                    // check.
                    double temp2 = temp - (double)data2.Value;
                    result = (Math.Abs(temp2) < MinDiff);
                    if (!result)
                        result = temp <= (double)data2.Value;
                }
                else
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) <= 0;
            }
            else
            {
                // Any other pair falls back to ordinal text comparison, where equal text satisfies
                // <=.
                result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) <= 0;
            }

            return result;
        }


        /// <summary>
        /// operator >
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static bool operator >(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                // A null operand gives false.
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
                // uint against int is compared as long, so uint 0 > int -1 is true.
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
                // Unlike <=, >= and ==, strict > on two doubles applies no MinDiff tolerance, so
                // double 1.0 + 1e-12 > double 1.0 is true.
                result = (double)data1.Value > (double)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double temp;
                // The other operand's text is parsed as a double, and if it doesn't parse, the
                // result comes from ordinal text comparison.
                if (double.TryParse(data2.Value.ToString(), out temp))
                    result = (double)data1.Value > temp;
                else
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) > 0;
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double temp;
                if (double.TryParse(data1.Value.ToString(), out temp))
                    result = temp > (double)data2.Value;
                else
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) > 0;
            }
            else
            {
                // Pairs with no numeric branch compare their text ordinally, so string "b" >
                // string "a" is true.
                result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) > 0;
            }

            return result;
        }

        /// <summary>
        /// operator >=
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static bool operator >=(CommonObject data1, CommonObject data2)
        {
            if (Equals(data1, null) || Equals(data2, null))
            {
                // A null operand gives false.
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
                // int against uint is compared as long, so int -1 >= uint 0 is false.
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
                // For two doubles, the MinDiff test runs first and then strict >. Together they
                // act as >= with a tolerance band around equality, so 1.0 >= 1.0 + 1e-12 is true.
                double temp = (double)data1.Value - (double)data2.Value;
                result = (Math.Abs(temp) < MinDiff);
                if (!result)
                    result = (double)data1.Value > (double)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double temp;
                if (double.TryParse(data2.Value.ToString(), out temp))
                {
                    // The tolerance also applies after parsing the other operand, so double
                    // 1.999999999999 >= string "2" is true.
                    double temp2 = (double)data1.Value - temp;
                    result = (Math.Abs(temp2) < MinDiff);
                    if (!result)
                        result = (double)data1.Value > temp;
                }
                else
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) >= 0;
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double temp;
                if (double.TryParse(data1.Value.ToString(), out temp))
                {
                    // Mirrors the branch above with the double on the right.
                    double temp2 = temp - (double)data2.Value;
                    result = (Math.Abs(temp2) < MinDiff);
                    if (!result)
                        result = temp > (double)data2.Value;
                }
                else
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) >= 0;
            }
            else
            {
                // Any other pair falls back to ordinal text comparison, where equal text satisfies
                // >=.
                result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) >= 0;
            }

            return result;
        }

        //admin = admin ok
        //'1234' == 1234 return ok
        /// <summary>
        /// operator ==
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static bool operator ==(CommonObject data1, CommonObject data2)
        {
            // Defaults to false, and each branch below sets it.
            bool result = false;
            // The static object.Equals is used for the null test, because writing data1 == null
            // here would call this same operator again. Two nulls are equal, and a single null is
            // not.
            if (Equals(data1, null) || Equals(data2, null))
            {
                result = Equals(data1, data2);
            }
            else if (data1.Equals(data2))
            {
                // When Equals reports a match, for example the same instance on both sides, no
                // type checks run.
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
                // A float against an int converts the int to float and compares exactly, without
                // the MinDiff tolerance.
                result = (float)data1.Value == (int)data2.Value;
            }
            else if (typeof(float).IsInstanceOfType(data1.Value) && typeof(float).IsInstanceOfType(data2.Value))
            {
                result = (float)data1.Value == (float)data2.Value;
            }
            else if (typeof(string).IsInstanceOfType(data1.Value) && typeof(string).IsInstanceOfType(data2.Value))
            {
                // Two strings compare by content through the string == operator.
                result = (string)data1.Value == (string)data2.Value;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value) && typeof(double).IsInstanceOfType(data2.Value))
            {
                double temp = (double)data1.Value - (double)data2.Value;
                // Two doubles are equal when they differ by less than MinDiff.
                result = Math.Abs(temp) < MinDiff;
            }
            else if (typeof(double).IsInstanceOfType(data1.Value))
            {
                double temp;
                // A double against a value whose text parses is compared within MinDiff, so double
                // 2.0 == string "2" is true.
                if (double.TryParse(data2.Value.ToString(), out temp))
                {
                    double temp2 = (double)data1.Value - temp;
                    result = (Math.Abs(temp2) < MinDiff);
                }
                else
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) == 0;
            }
            else if (typeof(double).IsInstanceOfType(data2.Value))
            {
                double temp;
                // Mirrors the branch above with the double on the right.
                if (double.TryParse(data1.Value.ToString(), out temp))
                {
                    double temp2 = temp - (double)data2.Value;
                    result = (Math.Abs(temp2) < MinDiff);
                }
                else
                    result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) == 0;
            }
            else
            {
                // Any other pair compares text ordinally, so uint 5 == int 5 is true by comparing
                // "5" with "5", since no numeric branch here covers uint with int.
                result = string.CompareOrdinal(data1.Value.ToString(), data2.Value.ToString()) == 0;
            }

            return result;
        }

        /// <summary>
        /// operator !=
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static bool operator !=(CommonObject data1, CommonObject data2)
        {
            // Defined as the negation of ==, so it inherits the null rules: two nulls are not
            // unequal, and one null is unequal to anything. Doubles within MinDiff count as not
            // unequal.
            return !(data1 == data2);
        }
        #endregion
    }
}
