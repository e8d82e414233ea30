/*
 * Converts dial IDs of seven, nine or ten digits to and from numeric air IDs, where an air ID
 * packs a 7-bit fleet field above a 13-bit identity field. CalcAirId_MPT1343 first applies an
 * optional scheme callback. It then sends private IDs to CalcPrivate_AirId, which hands
 * seven-digit input to CalcPri_1327AirIdOr1343DispatchingDesk, and sends group IDs to
 * CalcGroup_AirId. CalcDialId_MPT1343 goes the other way, choosing between overloads that build
 * the trailing digits either from a caller-supplied lookup callback or from fleet data that
 * SetMPT1343IDAttachInfo extracts from a dial ID. The static IgnoreScheme flag is shared
 * process-wide and steers group conversion. GetNextAirId, GetMinDialId and GetMaxDialId give
 * stepping and range bounds in the same formats.
 */
using System;
using WELRITO.Data.BusinessData;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// MPT1343标识拨号
    /// </summary>
    public class MPT1343Dial : DialBase
    {
        /// <summary>
        /// 零级场景忽略
        /// </summary>
        public const string CloseIgnoreScheme = "0";

        /// <summary>
        /// 开启零级场景的忽略
        /// </summary>
        public const string OpenIgnoreScheme = "1";

        /// <summary>
        /// 零级场景的忽略标识
        /// </summary>
        public static string IgnoreScheme = CloseIgnoreScheme;

        /// <summary>
        /// Created on first access and reused afterwards; the backing field _instance is declared
        /// at the end of the class.
        /// </summary>
        public static MPT1343Dial Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MPT1343Dial();
                }

                return _instance;
            }
        }


        /// <summary>
        /// 设置MPT1343标识附加信息
        /// </summary>
        /// <param name="IDPb"></param>
        /// <returns></returns>
        public override MPT1343DialRuleAttachInfo SetMPT1343IDAttachInfo(ParamBase IDPb, string dialId, DialIdType idType)
        {
            // Derives fleet data from a dial ID for the IDAttachInfo overloads of
            // GetPrivate_DialId and GetGroup_DialId. Non-numeric input returns null. Lengths other
            // than 7, 9 and 10 return the object with whatever values it starts with.
            MPT1343DialRuleAttachInfo IDAttachInfo = new MPT1343DialRuleAttachInfo();
            long dialId_l = 0;
            if (!Int64.TryParse(dialId, out dialId_l))
            {
                return null;
            }

            if (dialId.Length == 9)
            {   //提取车队号
                // Digits four to seven of a nine-digit ID form the fleet number: 200200120 mod
                // 1000000 is 200120, and dividing by 100 gives 2001.
                IDAttachInfo.FleetNumber = (int)((dialId_l % 1000000) / 100);
                IDAttachInfo.FleetSize = FleetSize.Small;
            }

            if (dialId.Length == 10)
            {   //提取车队号
                // Same extraction for ten digits, dropping a three-digit tail: 3276050899 mod
                // 10000000 is 6050899, and dividing by 1000 gives 6050.
                IDAttachInfo.FleetNumber = (int)((dialId_l % 10000000) / 1000);
                IDAttachInfo.FleetSize = FleetSize.Large;
            }

            if (dialId.Length == 7)
            {
                // Seven-digit IDs carry no fleet. The pair 65535 with FleetSize.Invalid is what
                // the dial-ID overloads test to fall back to the plain seven-digit layout.
                IDAttachInfo.FleetNumber = 65535;
                IDAttachInfo.FleetSize = FleetSize.Invalid;
            }

            return IDAttachInfo;
        }

        /// <summary>
        /// 计算MPT1343airId的方法
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        /// <param name="isInScheme">是否在场景中</param>
        /// <param name="isTopLevel">是否是一级用户</param>
        /// <returns></returns>
        public override int CalcAirId_MPT1343(string dialId, DialIdType idType, ref string airId, bool isTopLevel, Func<string, DialIdType, bool, bool> isInScheme)
        {
            // The scheme callback is optional and receives the untrimmed dialId; a rejection
            // returns -21 before any parsing.
            if (isInScheme != null && !isInScheme(dialId, idType, isTopLevel))
            {
                return -21;
            }

            // Trimming happens before dispatch so that the length checks in the helpers are not
            // thrown off by surrounding spaces.
            dialId = dialId.Trim();
            int ret = 0;

            //私有
            if (DialIdType.Private == idType)
            {
                ret = CalcPrivate_AirId(dialId, ref airId);
            }
            //组
            else if (DialIdType.Group == idType)
            {
                ret = CalcGroup_AirId(dialId, ref airId);
            }
            //PSTN
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                // Phone-type IDs pass through unchanged, apart from the numeric normalisation
                // below.
                airId = dialId;
                ret = 0;
            }
            else
            {
                // -7 marks an unsupported ID type; airId is still normalised below.
                ret = -7;
            }

            long a_ll = 1;

            // TryParse writes 0 on failure, so an unparseable airId comes back as "0". A parseable
            // one loses its leading zeros; for example, PSTN "010000" becomes "10000".
            Int64.TryParse(airId, out a_ll);
            airId = a_ll.ToString();
            return ret;
        }


        /// <summary>
        /// 计算私有airId
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcPrivate_AirId(string dialId, ref string airId)
        {
            // Error codes from here on: -1 bad length, -22 non-numeric, -3 base call number
            // outside [2001,6050], -2 fleet outside [200,327], -4 tail outside its range, -17
            // computed call ident outside [1,8191].
            if (dialId.Length != 9 && dialId.Length != 10 && dialId.Length != 7)
            {
                return -1;
            }

            if(dialId.Length == 7)
            {
                return CalcPri_1327AirIdOr1343DispatchingDesk(dialId, ref airId);
            }

            long dialId_l = 0;
            // Checked before the Int32.Parse calls below, so that non-digit input yields -22
            // rather than an exception.
            if (!Int64.TryParse(dialId, out dialId_l))
            {
                return -22;
            }

            //车队号
            int fleetNum = Int32.Parse(dialId.Substring(0, 3));
            // 基础呼叫号码
            int fleedCallNumBase = Int32.Parse(dialId.Substring(3, 4));
            int endId = 0;
            int fleedCallNum = 0;

            if (fleedCallNumBase < 2001 || fleedCallNumBase > 6050)
            {
                return -3;
            }

            if (fleetNum < 200 || fleetNum > 327)
            {
                return -2;
            }

            //大车队
            if (dialId.Length == 10)
            {
                endId = Int32.Parse(dialId.Substring(7, 3));

                if (endId < 200 || endId > 899)
                {
                    return -4;
                }

                // Each base number covers two slots plus the tail offset. For 3276050899 this
                // gives (6050 - 2000) * 2 + 899 - 200 = 8799, which then fails the [1,8191] check
                // with -17.
                fleedCallNum = (fleedCallNumBase - 2000) * 2 + endId - 200;
            }
            //小车队
            else
            {
                endId = Int32.Parse(dialId.Substring(7, 2));

                if (endId < 20 || endId > 89)
                {
                    return -4;
                }

                // Small-fleet tails run from 20 to 89. For 201200125 this gives (2001 - 2000) * 2
                // + 25 - 20 = 7.
                fleedCallNum = (fleedCallNumBase - 2000) * 2 + endId - 20;
            }

            //Call Ident取值范围为[1,8191]
            if (fleedCallNum < 1 || fleedCallNum > 8191)
            {
                return -17;
            }

            //fleetNum的取值区间为[200,327],前3位区分
            string fleethead = Convert.ToString(fleetNum - 200, 2);
            //fleedCallNum的取值区间为[1,8191],后13位区分
            string sn = Convert.ToString(fleedCallNum, 2).PadLeft(13, '0');

            // Because fleethead is not padded, the concatenation equals (fleetNum - 200) * 8192 +
            // fleedCallNum. For 201200125 it is "1" + "0000000000111", which is 8199.
            string bits = fleethead + sn;

            airId = Convert.ToInt32(bits, 2).ToString();

            return 0;
        }

        /// <summary>
        /// 计算组airId
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcGroup_AirId(string dialId, ref string airId)
        {
            // Same layout as the private case. Seven-digit group IDs use fleet 0–127 and number
            // 1–8100 directly. Nine- and ten-digit IDs take tails 90–99 and 900–999, above the
            // private tails 20–89 and 200–899, so the same digits cannot denote both types.
            string basehead = string.Empty;
            string snbody = string.Empty;

            if (dialId.Length != 7 && dialId.Length != 9 && dialId.Length != 10)
            {
                return -1;
            }

            long dialId_l = 0;
            if (!Int64.TryParse(dialId, out dialId_l))
            {
                return -22;
            }

            int fleetNum = Int32.Parse(dialId.Substring(0, 3));
            int FleedCallNumOrGroupNum = Int32.Parse(dialId.Substring(3, 4));
            int FleedLen2 = 0;
            int FleedOrGroupNum2 = 0;

            //1327空闲集群组合法标识
            if (dialId.Length == 7)
            {
                // The seven-digit group form returns -1, not -2 or -3, when either part is out of
                // range. For example, 1270005 gives 127 * 8192 + 5 = 1040389.
                if (fleetNum < 0 || fleetNum > 127 || FleedCallNumOrGroupNum < 1 || FleedCallNumOrGroupNum > 8100)
                {
                    return -1;
                }

                basehead = Convert.ToString(fleetNum, 2);
                snbody = Convert.ToString(FleedCallNumOrGroupNum, 2).PadLeft(13, '0');
            }

            //1343空闲集群组合法标识的2种车队/组情况
            else
            {
                if (FleedCallNumOrGroupNum < 2001 || FleedCallNumOrGroupNum > 6050)
                { //Group Ident取值范围为[2001,6050]
                    return -3;
                }

                if (fleetNum < 200 || fleetNum > 327)
                {
                    return -2;
                }

                if (dialId.Length == 10)
                {//大车队
                    FleedLen2 = Int32.Parse(dialId.Substring(7, 3));

                    if (FleedLen2 < 900 || FleedLen2 > 999)
                    {
                        return -4;
                    }

                    // Example: 2002001905 gives (2001 - 2000) * 2 + 905 - 900 = 7.
                    FleedOrGroupNum2 = (FleedCallNumOrGroupNum - 2000) * 2 + FleedLen2 - 900;
                }

                if (dialId.Length == 9)
                { //小车队

                    FleedLen2 = Int32.Parse(dialId.Substring(7, 2));
                    if (FleedLen2 < 90 || FleedLen2 > 99)
                    {
                        return -4;
                    }

                    // Example: 200200197 gives (2001 - 2000) * 2 + 97 - 90 = 9.
                    FleedOrGroupNum2 = (FleedCallNumOrGroupNum - 2000) * 2 + FleedLen2 - 90;
                }

                //Group Ident取值范围为[1,8191]
                if (FleedOrGroupNum2 < 1 || FleedOrGroupNum2 > 8191)
                {
                    return -17;
                }

                // Unpadded head, as in CalcPrivate_AirId, so the result is (fleetNum - 200) * 8192
                // + FleedOrGroupNum2.
                basehead = Convert.ToString(fleetNum - 200, 2);
                //后13位区分
                snbody = Convert.ToString(FleedOrGroupNum2, 2).PadLeft(13, '0');
            }

            string bits = basehead + snbody;
            airId = Convert.ToInt32(bits, 2).ToString();
            return 0;
        }

        /// <summary>
        /// 1327的私有标识或1343的调度台标识得到空闲集群的私有标识
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcPri_1327AirIdOr1343DispatchingDesk(string dialId, ref string airId)
        {
            // Seven-digit private IDs have two accepted layouts: fleet 0–127 with number 1–8100,
            // or fleet 200–327 with number 8170–8180. Anything else returns -21. In both layouts
            // the air ID is head * 8192 + number; for example, 2058175 gives 5 * 8192 + 8175 =
            // 49135.
            long dialId_l = 0;
            if (!Int64.TryParse(dialId, out dialId_l))
            {
                return -22;
            }

            int fleetNum = Int32.Parse(dialId.Substring(0, 3));
            // 基础呼叫号码
            int fleedCallNumBase = Int32.Parse(dialId.Substring(3, 4));
            string basehead = string.Empty;
            string snbody = string.Empty;

            if(fleetNum >= 0 && fleetNum <= 127 && fleedCallNumBase >= 1 && fleedCallNumBase <= 8100)
            {
                basehead = Convert.ToString(fleetNum, 2);
                snbody = Convert.ToString(fleedCallNumBase, 2).PadLeft(13, '0');
            }
            else if (fleetNum >= 200 && fleetNum <= 327 && fleedCallNumBase >= 8170 && fleedCallNumBase <= 8180)
            {
                basehead = Convert.ToString(fleetNum - 200, 2);
                snbody = Convert.ToString(fleedCallNumBase, 2).PadLeft(13, '0');
            }
            else
            {
                return -21;
            }

            string bits = basehead + snbody;
            airId = Convert.ToInt32(bits, 2).ToString();
            return 0;
        }

        /// <summary>
        /// 计算MPT1343dialId的方法
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="idType"></param>
        /// <param name="dialId"></param>
        /// <param name="IDAttachInfo"></param>
        /// <param name="GetFormationPlan"></param>
        /// <param name="IsLimitSchmem"></param>
        /// <returns></returns>
        public override int CalcDialId_MPT1343(string airId, DialIdType idType, ref string dialId, IParamBaseAttachInfo IDAttachInfo, Func<int, DialIdType, string> GetFormationPlan = null, bool IsLimitSchmem = false)
        {
            //私有
            if (DialIdType.Private == idType)
            {
                // IsLimitSchmem selects the lookup-callback overload; otherwise fleet data in
                // IDAttachInfo shapes the digits.
                if (IsLimitSchmem)
                {
                    return GetPrivate_DialId(airId, ref dialId, GetFormationPlan);
                }
                else
                {
                    return GetPrivate_DialId(airId, ref dialId, IDAttachInfo, GetFormationPlan);
                }
            }
            //组
            else if (DialIdType.Group == idType)
            {
                // Group conversion also takes the callback route while IgnoreScheme holds
                // CloseIgnoreScheme, its initial value. Only when the flag holds something else,
                // and IsLimitSchmem is false, does IDAttachInfo drive the group digits.
                if (IsLimitSchmem || IgnoreScheme.Equals(CloseIgnoreScheme))
                {
                    return GetGroup_DialId(airId, ref dialId, GetFormationPlan);
                }
                else
                {
                    return GetGroup_DialId(airId, ref dialId, IDAttachInfo, GetFormationPlan);
                }
            }
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                // Phone IDs map one-to-one; any other type falls through to -7.
                dialId = airId;
                return 0;
            }

            return -7;
        }

        /// <summary>
        /// 获取airId对应的私有dialId
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        private int GetPrivate_DialId(string airId, ref string dialId, Func<int, DialIdType, string> GetFormationPlan = null)
        {
            string PSsn = string.Empty;
            // Air IDs are padded to seven characters, and anything longer returns -15. The value
            // is written as 20 binary digits: the top 7 give the fleet and the low 13 the
            // identity. For example, 8199 is fleet 1 and identity 7, giving base "201" plus
            // whatever the callback returns for (7, Private). Parse and conversion failures are
            // caught and returned as -17.
            airId = airId.Trim().PadLeft(7, '0');

            if (airId.Length != 7)
            {
                return -15;
            }

            try
            {
                //20位二进制不足的补齐0
                string airIdBits = Convert.ToString(Int32.Parse(airId), 2).PadLeft(20, '0');
                //船队号
                int fleetNum = Convert.ToInt32(airIdBits.Substring(0, 7), 2);

                //fleetnum必为7位二进制
                if (fleetNum < 0 || fleetNum > 127)
                {
                    return -16;
                }

                //IdNo必为13位二进制
                int IdNo = Convert.ToInt32(airIdBits.Substring(7, 13), 2);

                if (IdNo < 1 || IdNo > 8100)
                {
                    return -17;
                }

                // Shifts the fleet back into the 200–327 dial range, the inverse of the minus 200
                // in CalcPrivate_AirId.
                int fleetplus = fleetNum + 200;
                //基础车队号
                string basedialid = string.Format("{0:000}", fleetplus);

                // An absent callback or an empty answer gives -18.
                if (!LookupCalcDialId(IdNo, DialIdType.Private, ref PSsn, GetFormationPlan))
                {
                    return -18;
                }

                dialId = basedialid + PSsn;
                return 0;
            }
            catch (Exception ex)
            {
                return -17;
            }
        }

        /// <summary>
        /// 计算获取标识值
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="IDAttachInfo"></param>
        /// <returns></returns>
        private int GetPrivate_DialId(string airId, ref string dialId, IParamBaseAttachInfo IDAttachInfo, Func<int, DialIdType, string> GetFormationPlan = null)
        {
            // Builds the dial ID from fleet data instead of a callback, reversing the arithmetic
            // of CalcPrivate_AirId and CalcPri_1327AirIdOr1343DispatchingDesk.
            MPT1343DialRuleAttachInfo IDAttach = IDAttachInfo as MPT1343DialRuleAttachInfo;
            string basedialid = string.Empty;
            string PSsn = string.Empty;
            airId = airId.Trim().PadLeft(7, '0');
            if (airId.Length != 7)
            {
                return -15;
            }

            try
            {
                //20位二进制不足的补齐0
                string calcDivaId = Convert.ToString(Int32.Parse(airId), 2).PadLeft(20, '0');
                //船队号
                int fleetNum = Convert.ToInt32(calcDivaId.Substring(0, 7), 2);

                if (fleetNum < 0 || fleetNum > 127)
                {
                    return -16;
                }

                int IdNo = Convert.ToInt32(calcDivaId.Substring(7, 13), 2);
                //调度台标识
                if (IdNo >= 8170 && IdNo <= 8180)
                {
                    // Dispatching-desk identities 8170–8180 skip both the attach data and the
                    // 1–8100 check, yielding fleet + 200 followed by the four digits. For example,
                    // 49135 gives "2058175".
                    PSsn = IdNo.ToString().PadLeft(4, '0');
                    basedialid = (fleetNum + 200).ToString();
                }
                else if (IDAttachInfo != null)
                {//黑龙江大小车队独有的取值范围
                    if (IdNo < 1 || IdNo > 8100)
                    {
                        return -17;
                    }

                    if (IDAttach.FleetNumber == 65535 && IDAttach.FleetSize == FleetSize.Invalid)
                    {
                        // The 65535/Invalid pair from a seven-digit ID restores the seven-digit
                        // layout: the fleet padded to three digits plus the identity padded to
                        // four.
                        PSsn = IdNo.ToString().PadLeft(4, '0');
                        basedialid = fleetNum.ToString().PadLeft(3, '0');
                    }
                    else
                    {
                        //基础车队号
                        basedialid = string.Format("{0:000}", fleetNum + 200);
                        //黑龙江电话号码(去除基础呼叫号码正余2大车队）
                        int IdNo_left = IdNo - (IDAttach.FleetNumber - 2000) * 2;

                        if (IDAttach.FleetSize == FleetSize.Large)
                        {
                            // Reverses the forward formula. With FleetNumber 2001 and IdNo 7,
                            // IdNo_left is 7 - 2 = 5, giving "2001" + "205" for a large fleet. For
                            // any FleetSize other than Large or Small, PSsn stays empty and dialId
                            // is just the base.
                            PSsn = IDAttach.FleetNumber.ToString() + (IdNo_left + 200).ToString().PadLeft(3, '0');
                        }
                        else if (IDAttach.FleetSize == FleetSize.Small)
                        {
                            // Small fleets add 20 and use two digits. IdNo 7 with FleetNumber 2001
                            // gives "200125", so air ID 8199 maps back to "201200125".
                            PSsn = IDAttach.FleetNumber.ToString() + (IdNo_left + 20).ToString().PadLeft(2, '0');
                        }
                    }
                }
                else
                {
                    // Without attach data the plain seven-digit layout is used, with the same
                    // 1–8100 check.
                    if (IdNo < 1 || IdNo > 8100)
                    {
                        return -17;
                    }

                    PSsn = IdNo.ToString().PadLeft(4, '0');
                    basedialid = fleetNum.ToString().PadLeft(3, '0');
                }

                dialId = basedialid + PSsn;
                return 0;
            }
            catch (Exception ex)
            {
                return -17;
            }
        }

        /// <summary>
        /// 查询配置
        /// </summary>
        /// <param name="Ident"></param>
        /// <param name="UnitId"></param>
        /// <returns></returns>
        private bool LookupCalcDialId(int Ident, DialIdType dialIdType, ref string UnitId, Func<int, DialIdType, string> getFormationPlan = null)
        {
            // UnitId is written only when a callback is given. Callers pass it in empty, so a
            // missing callback means false.
            if (getFormationPlan != null)
            {
                UnitId = getFormationPlan(Ident, dialIdType);
            }

            if (!string.IsNullOrWhiteSpace(UnitId))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取组dialId
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <param name="GetFormationPlan"></param>
        /// <returns></returns>
        private int GetGroup_DialId(string airId, ref string dialId, Func<int, DialIdType, string> GetFormationPlan = null)
        {
            // Group counterpart of the lookup overload of GetPrivate_DialId, with the same bit
            // split and error codes; only the DialIdType passed to the callback differs.
            string PSsn = string.Empty;
            airId = airId.Trim();
            airId = airId.PadLeft(7, '0');

            if (airId.Length != 7)
            {
                return -15;
            }

            try
            {
                //20位二进制不足的补齐0
                string calcDivaId = Convert.ToString(Int32.Parse(airId), 2).PadLeft(20, '0');
                //空闲集群组号
                int groupNum = Convert.ToInt32(calcDivaId.Substring(0, 7), 2);

                //groupnum必为7位二进制
                if (groupNum < 0 || groupNum > 127)
                {
                    return -16;
                }

                //IdNo必为13位二进制
                int IdNo = Convert.ToInt32(calcDivaId.Substring(7, 13), 2);

                if (IdNo < 1 || IdNo > 8100)
                {
                    return -17;
                }

                int groupplus = groupNum + 200;
                string basedialid = string.Format("{0:000}", groupplus);

                if (!LookupCalcDialId(IdNo, DialIdType.Group, ref PSsn, GetFormationPlan))
                {
                    return -18;
                }

                dialId = basedialid + PSsn;
                return 0;
            }
            catch (Exception ex)
            {
                return -17;
            }
        }

        /// <summary>
        /// 计算组dialId带IDAttachInfo
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <param name="IDAttachInfo"></param>
        /// <param name="GetFormationPlan"></param>
        /// <returns></returns>
        private int GetGroup_DialId(string airId, ref string dialId, IParamBaseAttachInfo IDAttachInfo, Func<int, DialIdType, string> GetFormationPlan = null)
        {
            // Group counterpart of the IDAttachInfo private overload, using tails 900–999 and
            // 90–99 and having no dispatching-desk range. Here the null test is on the cast
            // result, so attach data of another type takes the seven-digit layout.
            MPT1343DialRuleAttachInfo IDAttach = IDAttachInfo as MPT1343DialRuleAttachInfo;
            string PSsn = string.Empty;
            string basedialid = string.Empty;
            airId = airId.Trim();
            airId = airId.PadLeft(7, '0');

            if (airId.Length != 7)
            {
                return -15;
            }

            try
            {
                //20位二进制不足的补齐0
                string calcDivaId = Convert.ToString(Int32.Parse(airId), 2).PadLeft(20, '0');
                //空闲集群组号
                int groupNum = Convert.ToInt32(calcDivaId.Substring(0, 7), 2);

                //groupnum必为7位二进制
                if (groupNum < 0 || groupNum > 127)
                {
                    return -16;
                }

                //IdNo必为13位二进制
                int IdNo = Convert.ToInt32(calcDivaId.Substring(7, 13), 2);

                if (IdNo < 1 || IdNo > 8100)
                {
                    return -17;
                }

                if (IDAttach != null)
                {
                    if (IDAttach.FleetNumber == 65535 && IDAttach.FleetSize == FleetSize.Invalid)
                    {
                        PSsn = IdNo.ToString().PadLeft(4, '0');
                        basedialid = groupNum.ToString().PadLeft(3, '0');
                    }
                    else
                    {
                        int groupplus = groupNum + 200;
                        basedialid = string.Format("{0:000}", groupplus);
                        //黑龙江电话号码(去除基础呼叫号码正余2大车队）
                        int IdNo_left = IdNo - (IDAttach.FleetNumber - 2000) * 2;

                        if (IDAttach.FleetSize == FleetSize.Large)
                        {
                            // Example: FleetNumber 2001 and IdNo 7 give IdNo_left 5 and PSsn
                            // "2001905", reversing CalcGroup_AirId for "2002001905".
                            PSsn = IDAttach.FleetNumber.ToString() + (IdNo_left + 900).ToString().PadLeft(3, '0');
                        }
                        else if (IDAttach.FleetSize == FleetSize.Small)
                        {
                            // Small fleets add 90. For example, IdNo 9 with FleetNumber 2001 gives
                            // "2001" + "97".
                            PSsn = IDAttach.FleetNumber.ToString() + (IdNo_left + 90).ToString().PadLeft(2, '0');
                        }
                    }
                }
                else
                {
                    PSsn = IdNo.ToString().PadLeft(4, '0');
                    basedialid = groupNum.ToString().PadLeft(3, '0');
                }

                dialId = basedialid + PSsn;
                return 0;
            }
            catch (Exception ex)
            {
                return -17;
            }
        }

        public override string GetNextAirId(string airId, DialIdType idType, object data = null)
        {
            // Only private and group IDs advance. The same 7/13-bit split is read back, and the
            // identity is stepped within 1–8100, rolling over into the next fleet.
            if (idType != DialIdType.Private && idType != DialIdType.Group)
            {
                return string.Empty;
            }

            airId = airId.Trim().PadLeft(7, '0');

            if (airId.Length != 7)
            {
                return string.Empty;
            }

            int basedialid = 0;
            int IdNo = 0;

            try
            {
                //20位二进制不足的补齐0
                string airIdBits = Convert.ToString(Int32.Parse(airId), 2).PadLeft(20, '0');
                //船队号
                basedialid = Convert.ToInt32(airIdBits.Substring(0, 7), 2);
                IdNo = Convert.ToInt32(airIdBits.Substring(7, 13), 2);
            }
            catch
            {
                return string.Empty;
            }

            // A fleet outside 0–127 restarts at 0.
            if (basedialid < 0 || basedialid > 127)
            {
                basedialid = 0;
            }

            int calcSnPart = -1;

            // Identities below 1 restart at 1. Identities of 8100 or above, which includes the
            // 8170–8180 desk range, roll to identity 1 of the next fleet.
            if (IdNo < 1)
            {
                calcSnPart = 1;
            }
            else if (IdNo < 8100)
            {
                calcSnPart = IdNo + 1;
            }
            else
            {  //IdNo is over
                calcSnPart = 1;
                basedialid++;

                // On rollover the fleet wraps from 126 to 0. For example, fleet 3 with identity
                // 8100 gives (4 << 13) + 1 = 32769.
                if (basedialid == 127)
                {
                    basedialid = 0;
                }
            }

            // Returned without padding, like the air IDs from CalcAirId_MPT1343.
            return ((basedialid << 13) + calcSnPart).ToString();
        }

        /// <summary>
        /// 获得标识最小值
        /// </summary>
        /// <param name="ruleType"></param>
        /// <param name="dialIdType"></param>
        /// <param name="isTrunk"></param>
        /// <returns></returns>
        public override string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
        {
            // 200200120 reads as fleet 200, base 2001 and small tail 20, the low end of each range
            // CalcPrivate_AirId accepts; the group minimum 200200190 uses tail 90. Other ID types
            // get an empty string.
            string minNumber = string.Empty;

            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    minNumber = "200200120";
                    break;

                case DialIdType.Group:
                    minNumber = "200200190";
                    break;
            }

            return minNumber;
        }

        /// <summary>
        /// 获得标识最大值
        /// </summary>
        /// <param name="ruleType"></param>
        /// <param name="dialIdType"></param>
        /// <returns></returns>
        public override string GetMaxDialId(DialRuleType ruleType, DialIdType dialIdType)
        {
            // 3276050899 takes fleet 327, base 6050 and tail 899, the upper ends of the ten-digit
            // private range checks; the group maximum ends in 998. Other ID types get an empty
            // string.
            string maxNumber = string.Empty;

            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    maxNumber = "3276050899";
                    break;

                case DialIdType.Group:
                    maxNumber = "3276050998";
                    break;
            }

            return maxNumber;
        }

        /// <summary>
        /// Backing field for Instance; null until first access.
        /// </summary>
        private static MPT1343Dial _instance = null;
    }
}
