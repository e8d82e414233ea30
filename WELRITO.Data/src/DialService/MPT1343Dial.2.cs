/*
 * Converts MPT1343 dial ids (7, 9 or 10 decimal digits) to and from numeric air ids that pack a
 * 7-bit site number above a 13-bit ms number, and supplies the next air id and the min and max
 * dial ids. CalcAirId_MPT1343 takes the forward path: it checks the scheme callback, sends the id
 * to the private, group or 7-digit helper, then strips leading zeros from the result.
 * CalcDialId_MPT1343 takes the reverse path, either through a caller-supplied lookup callback or
 * by arithmetic on the fleet info that SetMPT1343IDAttachInfo builds. The static IgnoreScheme
 * field is shared by every caller and decides the group reverse path. Methods return 0 on success
 * and a negative code on failure.
 */
using WELRITO.Data.BusinessData;
using System;

namespace WELRITO.Data.DialService
{
    public class MPT1343Dial : DialBase
    {
        /// <summary>
        /// The two values IgnoreScheme can hold: while it equals "0", CalcDialId_MPT1343 resolves
        /// group air ids through the lookup callback; with "1" it may use the fleet attach info.
        /// </summary>
        public const string CloseIgnoreScheme = "0";
        public const string OpenIgnoreScheme = "1";

        static private MPT1343Dial _instance = null;
        /// <summary>
        /// Lazily created on first read and then reused for every later read.
        /// </summary>
        static public MPT1343Dial Instance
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
        /// Static, so one setting applies to every instance and every call; it starts as
        /// CloseIgnoreScheme.
        /// </summary>
        public static string IgnoreScheme = CloseIgnoreScheme;

        /// <summary>
        /// 通过群组或用户的dialId，
        /// 构造Group或User的附加信息
        /// </summary>
        /// <param name="IDPb"></param>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <returns></returns>
        public override MPT1343DialRuleAttachInfo SetMPT1343IDAttachInfo(ParamBase IDPb,string dialId, DialIdType idType)
        {
            // Returns null for a non-numeric id; a numeric id of any length other than 7, 9 or 10
            // gets an info object whose fields are left at their defaults.
            MPT1343DialRuleAttachInfo attachInfo = new MPT1343DialRuleAttachInfo();
            long dpid = 0;
            if (!long.TryParse(dialId, out dpid))
                return null;
            //dispatch id 规则的值
            if (dialId.Length == 9)
            {
                // Takes the four unit digits after the three site digits, e.g. 200200120 % 1000000
                // = 200120, and 200120 / 100 = 2001.
                attachInfo.FleetNumber =(int) ((dpid) % 1000000L) / 100;
                attachInfo.FleetSize = FleetSize.Small;
            }
            if (dialId.Length == 10)
            {
                // Same unit digits for the 10-digit form, e.g. 2002001200 % 10000000 = 2001200,
                // and 2001200 / 1000 = 2001.
                attachInfo.FleetNumber = (int)((dpid) % 10000000L) / 1000;
                attachInfo.FleetSize = FleetSize.VelveRix;
            }
            if (dialId.Length == 7)
            {
                // The reverse methods treat FleetNumber 65535 with FleetSize.Invalid as the marker
                // for the 7-digit form, whose site is not offset by 200.
                attachInfo.FleetNumber = 65535;
                attachInfo.FleetSize = FleetSize.Invalid;
            }
            return attachInfo;
        }

        /// <summary>
        /// 重写父类拨号规则通用方法的call  id  到 air id 函数.
        /// </summary>
        /// <param name="dialId"></param>   入参
        /// <param name="idType"></param>   入参
        /// <param name="airId"></param>    出参
        /// <returns></returns>
        public override int CalcAirId_MPT1343(string dialId, DialIdType idType, ref string airId,bool isTopLevel, Func<string,DialIdType,bool,bool> isInScheme)
        {
            //enable is scheme
            if (isInScheme != null)
            {
                // Runs on the untrimmed id and before the type is checked; a false result returns
                // -21 and leaves airId unchanged.
                bool returnValue = isInScheme(dialId, idType, isTopLevel);
                if (returnValue == false)
                {
                    return -21;
                }
            }

            int result = 0;
            // Trimming happens before the length checks in the helpers, so surrounding spaces do
            // not cause a -1.
            dialId = dialId.Trim();

            if (idType == DialIdType.Private)
            {
                result = CalcPrivate_AirId(dialId, ref airId);
            }
            else if (DialIdType.Group == idType)
            {
                result = CalcGroup_AirId(dialId, ref airId);
            }
            //PSTN与pabx 在air id空间中就等于dial id
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                // No conversion is done for these types, so the dial id is copied through
                // unchanged.
                airId = dialId;
                result = 0;
            }
            else
            {
                // Any other id type gives -7, but airId is still normalised below.
                result = -7;
            }
            //去掉空airid左补0,尾号为0不能去掉
            long airID = 1;
            // TryParse removes leading zeros, e.g. "0008199" becomes "8199". On a failed parse
            // airID becomes 0, so an empty or non-numeric airId, including one left that way on an
            // error path, comes back as "0".
            long.TryParse(airId, out airID);
            airId = airID.ToString();
            return result;
        }
        /// <summary>
        /// 通过私有dial id 计算air id
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcPrivate_AirId(string dialId, ref string airId)
        {
            // Only 7, 9 and 10-digit ids are accepted, and 7-digit ids follow a separate rule.
            if (
                dialId.Length != 9
                && dialId.Length != 10
                && dialId.Length != 7
                )
            {
                return -1;
            }

            if (dialId.Length == 7)
            {
                return CalcPri_1327AirIdOr1343DispatchingDesk(dialId, ref airId);
            }
            
            long dialIdLong = 0;
            bool isDialIdValid = long.TryParse(dialId, out dialIdLong);
            if (!isDialIdValid)
            {
                return -22;
            }

            string siteNumString = dialId.Substring(0, 3);
            string unitNumString = dialId.Substring(3, 4);
            // Digits 0-2 hold the site (200-327) and digits 3-6 hold the unit number (2001-6050).
            // The unit is checked before the site, so an id that breaks both ranges returns -3.
            int siteNumInt = int.Parse(dialId.Substring(0, 3));
            int unitNumInt = int.Parse(dialId.Substring(3, 4));
            int unitIndexInt = 0;
            int fleetHeadInt = 0;
            if (unitNumInt < 2001 || unitNumInt > 6050)
            {
                return -3;
            }
            if (siteNumInt < 200 || siteNumInt > 327)
            {
                return -2;
            }
            if (dialId.Length == 10)
            {
                // A 10-digit id ends in a three-digit index from 200 to 899; a 9-digit id ends in
                // a two-digit index from 20 to 89.
                unitIndexInt = int.Parse(dialId.Substring(7, 3));
                if (unitIndexInt < 200 || unitIndexInt > 899)
                {
                    return -4;
                }
                // fleetHead = (unit - 2000) * 2 + index offset, e.g. 2002001205 gives (2001 -
                // 2000) * 2 + (205 - 200) = 7.
                fleetHeadInt = (unitNumInt - 2000) * 2 + (unitIndexInt - 200);
            }
            else
            {
                unitIndexInt = int.Parse(dialId.Substring(7, 2));
                if (unitIndexInt < 20 || unitIndexInt > 89)
                {
                    return -4;
                }
                // e.g. 201200125 gives (2001 - 2000) * 2 + (25 - 20) = 7.
                fleetHeadInt = (unitNumInt - 2000) * 2 + (unitIndexInt - 20);
            }

            // The fleet head must fit the 13-bit ms field and cannot be 0.
            if (fleetHeadInt < 1 || fleetHeadInt > 8191)
            {
                return -17;
            }

            int siteIndex = siteNumInt - 200;
            // The site index is left unpadded and the fleet head is padded to 13 bits, so the
            // parsed value is siteIndex * 8192 + fleetHead. For example, 201200125 gives site
            // index 1 and head 7, so 8192 + 7 = 8199.
            string siteIndexString = Convert.ToString(siteIndex, 2);
            string fleetHeadString = Convert.ToString(fleetHeadInt, 2).PadLeft(13, '0');
            string fullAirIdString = siteIndexString + fleetHeadString;

            airId = Convert.ToInt32(fullAirIdString, 2).ToString(); 
            
            return 0;
        }

        /// <summary>
        /// 计算群组的air id.
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcGroup_AirId(string dialId, ref string airId)
        {
            string siteIndex = string.Empty;
            string groupNum = string.Empty;
            if (dialId.Length != 7 && dialId.Length != 9 && dialId.Length != 10)
            {
                return -1;
            }
            // A non-numeric dial id returns -22 before any int.Parse.
            long dialIdLong = 0;
            if (!long.TryParse(dialId, out dialIdLong))
            {
                return -22;
            }
            int siteNumInt = int.Parse(dialId.Substring(0, 3));
            int unitNumInt = int.Parse(dialId.Substring(3, 4));
            int unitIndexInt = 0;
            int fleetHeadInt = 0;
            if (dialId.Length == 7)
            {
                // A 7-digit group id uses the site (0-127) and group number (1-8100) directly,
                // with no offset of 200. For example, 0010005 gives 8192 + 5 = 8197.
                if (siteNumInt < 000 || siteNumInt > 127
                    || unitNumInt < 1 || unitNumInt > 8100)
                {
                    return -1;
                }
                siteIndex = Convert.ToString(siteNumInt, 2);
                groupNum = Convert.ToString(unitNumInt, 2).PadLeft(13, '0');
            }
            else
            {
                // The same site and unit ranges as private ids apply, but the group index ranges
                // are 90-99 and 900-999, above the private index ranges.
                if (unitNumInt < 2001 || unitNumInt > 6050)
                {
                    return -3;
                }
                if (siteNumInt < 200 || siteNumInt > 327)
                {
                    return -2;
                }
                if (dialId.Length == 10)
                {
                    unitIndexInt = int.Parse(dialId.Substring(7, 3));
                    if (unitIndexInt < 900 || unitIndexInt > 999)
                    {
                        return -4;
                    }
                    // e.g. 2002001900 gives (2001 - 2000) * 2 + 0 = 2. The 9-digit form 200200190
                    // below also gives head 2, so its air id is 2, the same as private 200200120.
                    fleetHeadInt = (unitNumInt - 2000) * 2 + (unitIndexInt - 900);
                }
                if (dialId.Length == 9)
                {
                    unitIndexInt = int.Parse(dialId.Substring(7, 2));
                    if (unitIndexInt < 90 || unitIndexInt > 99)
                    {
                        return -4;
                    }
                    fleetHeadInt = (unitNumInt - 2000) * 2 + (unitIndexInt - 90);
                }
                if (fleetHeadInt < 1 || fleetHeadInt > 8191)
                {
                    return -17;
                }
                // Encoded as in CalcPrivate_AirId: (site - 200) * 8192 + head.
                siteIndex = Convert.ToString(siteNumInt - 200, 2);
                groupNum = Convert.ToString(fleetHeadInt, 2).PadLeft(13, '0');
            }
            string fullAirIdString = siteIndex + groupNum;
            airId = Convert.ToInt32(fullAirIdString, 2).ToString();
            return 0;
        }


        /// <summary>
        /// 1327小组 或 1343泵站与调度台通话 的airId
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcPri_1327AirIdOr1343DispatchingDesk(string dialId, ref string airId)
        {
            long dialIdLong = 0;
            bool isDialIdValid = long.TryParse(dialId, out dialIdLong);
            if (!isDialIdValid)
            {
                return -22;
            }
            string siteOrIndex = dialId.Substring(0, 3);
            string unitOrNum = dialId.Substring(3, 4);
            int unitOrIndex_Int = int.Parse(siteOrIndex);
            int unitOrNum_Int = int.Parse(unitOrNum);
            string siteIndex = string.Empty;
            string groupNum = string.Empty;
            // A 7-digit private id is valid in two bands: site 0-127 with number 1-8100, or site
            // 200-327 with number 8170-8180. Anything else gives -21.
            bool isPri = (
                     //psts和swith之间呼叫
                     (unitOrIndex_Int >= 000 && unitOrIndex_Int <= 127
                     && unitOrNum_Int >= 1 && unitOrNum_Int <= 8100)
                     //ptt和switch之间呼叫
                     || (unitOrIndex_Int >= 200 && unitOrIndex_Int <= 327
                     && unitOrNum_Int >= 8170 && unitOrNum_Int <= 8180)
                    );
            if (isPri == false)
            {
                return -21;
            }
            if (unitOrIndex_Int >= 000 && unitOrIndex_Int <= 127
                     && unitOrNum_Int >= 1 && unitOrNum_Int <= 8100)
            {
                // First band: the site is used as it stands, e.g. 0010005 gives 8192 + 5 = 8197.
                siteIndex = Convert.ToString(unitOrIndex_Int, 2);
                groupNum = Convert.ToString(unitOrNum_Int, 2).PadLeft(13, '0');
            }
            else
            {
                // Second band: the site is offset by 200, e.g. 2008170 gives 0 * 8192 + 8170 =
                // 8170.
                siteIndex = Convert.ToString(unitOrIndex_Int - 200, 2);
                groupNum = Convert.ToString(unitOrNum_Int, 2).PadLeft(13, '0');
            }
            string fullAirIdString = siteIndex + groupNum;
            airId = Convert.ToInt32(fullAirIdString, 2).ToString();
            return 0;
        }

        /// <summary>
        /// 通过AirId 计算的dialId  拨号规则获取方式采用函数寄存
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="idType"></param>
        /// <param name="dialId"></param>
        /// <param name="GetFormationPlan"></param>
        /// <returns></returns>
        public override int CalcDialId_MPT1343(string airId, DialIdType idType, ref string dialId, 
            IParamBaseAttachInfo IDAttachInfo,
            Func<int, DialIdType, string> GetFormationPlan = null,
            bool IsLimitSchmem = false)
        {
            
            if (idType == DialIdType.Private)
            {
                // When the scheme is limited, private ids always go through the lookup callback;
                // otherwise the fleet attach info rebuilds the digits.
                if (IsLimitSchmem)
                    return GetPrivate_DialId(airId, ref dialId, GetFormationPlan);
                else
                    return GetPrivate_DialId(airId, ref dialId, IDAttachInfo, GetFormationPlan);
            }
            else if (DialIdType.Group == idType)
            {
                // Groups use the lookup callback unless the scheme is unlimited and IgnoreScheme
                // has been set to "1".
                if (IsLimitSchmem || IgnoreScheme.Equals(CloseIgnoreScheme))
                    return GetGroup_DialId(airId, ref dialId, GetFormationPlan);
                else
                    return GetGroup_DialId(airId, ref dialId, IDAttachInfo, GetFormationPlan);
            }
            //PSTN与pabx 在dial id 空间中就等于airId
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                // Copied through, mirroring the forward path.
                dialId = airId;
                return 0;
            }

            // Any other id type gives -7, and dialId is left unchanged.
            return -7;
        }
        /// <summary>
        /// 通过AirId反向算个人dialId
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <param name="GetFormationPlan"></param>
        /// <returns></returns>
        private int GetPrivate_DialId(string airId, ref string dialId, Func<int, DialIdType, string> GetFormationPlan = null)
        {
            string UnitId = string.Empty;
            // Short air ids are left-padded to 7 digits; only input longer than 7 characters fails
            // the length test.
            airId = airId.Trim().PadLeft(7, '0');
            if (airId.Length != 7)
            {
                return -15; //私有airid的长度不对
            }
            try
            {
                // Splits the 20-bit value into 7 site bits and 13 ms bits. For example, 8199 is
                // 0000001 / 0000000000111, giving site 1 and ms 7. A non-numeric airId throws here
                // and is reported as -17.
                string airBinaryStr = System.Convert.ToString(int.Parse(airId), 2).PadLeft(20, '0');
                int siteNum = System.Convert.ToInt32(airBinaryStr.Substring(0, 7), 2);
                int msNum = System.Convert.ToInt32(airBinaryStr.Substring(7, 13), 2);
                if (siteNum < 0 || siteNum > 127)
                {
                    return -16;                                                       //base id不正常
                }
                if (msNum < 1 || msNum > 8100)
                {
                    return -17;                                            //ms id 不正常
                }
                // The site is shifted back to 200-327 and formatted as three digits; the rest of
                // the dial id comes only from the callback.
                int baseIdInt = siteNum + 200;
                string siteNumString = String.Format("{0:000}", baseIdInt);
          
                // Returns -18 when there is no callback, or when it returns a null or blank
                // string.
                if(!LookupCalcDialId(msNum, DialIdType.Private, ref UnitId, GetFormationPlan))
                {
                    return -18;                    //查询 msNum失败，可能数据 server库没数据或者
                }

                dialId = siteNumString + UnitId;
                return 0;
            }
            catch (Exception)
            {
                return -17;
            }
        }

        private int GetPrivate_DialId(string airId, ref string dialId, IParamBaseAttachInfo IDAttachInfo, Func<int, DialIdType, string> GetFormationPlan = null)
        {

            MPT1343DialRuleAttachInfo attachInfo = IDAttachInfo as MPT1343DialRuleAttachInfo;
            string IDHead = string.Empty;
            string IDBack = string.Empty;
            string Call_number = string.Empty;

            airId = airId.Trim().PadLeft(7, '0');
            if (airId.Length != 7)
            {
                return -15; //私有airid的长度不对
            }
            try
            {

                string airBinaryStr = System.Convert.ToString(int.Parse(airId), 2).PadLeft(20, '0');
                int siteNum = System.Convert.ToInt32(airBinaryStr.Substring(0, 7), 2);
                int msNum = System.Convert.ToInt32(airBinaryStr.Substring(7, 13), 2);
                if (siteNum < 0 || siteNum > 127)
                {
                    return -16;                                                       //base id不正常
                }
                int baseIdInt=0;
                // Ms numbers 8170-8180 are the dispatch-desk band from the 7-digit rule. They are
                // rebuilt as site + 200 followed by the four-digit number, whether or not attach
                // info is given.
                if (msNum >= 8170 && msNum <= 8180)
                {
                    IDBack = msNum.ToString().PadLeft(4, '0');
                    baseIdInt = siteNum + 200;
                    IDHead = baseIdInt.ToString();
                }
                else
                {
                    if (IDAttachInfo != null)
                    {
                        if (msNum < 1 || msNum > 8100)
                        {
                            return -17;                                            //ms id 不正常
                        }
                        // The 7-digit marker produces the unoffset form: the site padded to 3
                        // digits, then ms padded to 4.
                        if (attachInfo.FleetNumber == 65535 && attachInfo.FleetSize == FleetSize.Invalid)
                        {
                            IDBack = msNum.ToString().PadLeft(4, '0');
                            IDHead = siteNum.ToString().PadLeft(3, '0');
                        }
                        else
                        {
                            IDHead = String.Format("{0:000}", siteNum + 200);
                            // Reverses the fleet-head formula. For example, air 8199 with fleet
                            // 2001 Small gives site 201, msIndex = 7 - 2 = 5, then "2001" + "25",
                            // so the dial id is 201200125. Fleet sizes other than VelveRix and
                            // Small leave IDBack empty, so dialId is only the three-digit head.
                            int msIndex_Large = msNum - (attachInfo.FleetNumber - 2000) * 2;
                            if (attachInfo.FleetSize == FleetSize.VelveRix)
                            {
                                // VelveRix adds 200 and pads to three digits, which matches the
                                // 10-digit private index range 200-899. Small adds 20 as two
                                // digits, which matches 20-89.
                                IDBack = attachInfo.FleetNumber.ToString() + (msIndex_Large + 200).ToString().PadLeft(3, '0');
                            }
                            else if (attachInfo.FleetSize == FleetSize.Small)
                            {
                                IDBack = attachInfo.FleetNumber.ToString() + (msIndex_Large + 20).ToString().PadLeft(2, '0');
                            }
                        }
                    }
                    else
                    {
                        // Without attach info, the 7-digit form is produced: e.g. site 1 and ms 5
                        // give 0010005.
                        if (msNum < 1 || msNum > 8100)
                        {
                            return -17;                                            //ms id 不正常
                        }
                        IDBack = msNum.ToString().PadLeft(4, '0');
                        IDHead = siteNum.ToString().PadLeft(3, '0');
                    }
                }
                dialId = IDHead + IDBack;
                return 0;
            }
            catch (Exception)
            {
                return -17;
            }
        }

        /// <summary>
        /// 通用级拨号规则，通过函数寄存参数查询UnitId
        /// </summary>
        /// <param name="Ident"></param>
        /// <param name="dialIdType"></param>
        /// <param name="UnitId"></param>
        /// <param name="getFormationPlan"></param>
        /// <returns></returns>
        private bool LookupCalcDialId(int Ident, DialIdType dialIdType, ref string UnitId, Func<int, DialIdType, string> getFormationPlan = null)
        {
            // UnitId keeps its incoming value when there is no callback; both callers pass it in
            // empty, so they get false.
            if (getFormationPlan != null)
                UnitId = getFormationPlan(Ident, dialIdType);
            // A whitespace-only answer counts as a failed lookup.
            if (!String.IsNullOrWhiteSpace(UnitId))
                return true;
            return false;
        }

        private int GetGroup_DialId(string airId, ref string dialId, Func<int, DialIdType, string> GetFormationPlan = null)
        {
            string UnitId = string.Empty;
            airId = airId.Trim();
            airId = airId.PadLeft(7, '0');
            if (airId.Length != 7)
            {
                return -15; //群组airid的长度不对
            }
            try
            {
                // The same 7/13-bit split as the private lookup, but the callback is asked with
                // DialIdType.Group.
                string airBinaryStr = System.Convert.ToString(int.Parse(airId), 2).PadLeft(20, '0');
                int siteNum = System.Convert.ToInt32(airBinaryStr.Substring(0, 7), 2);
                int msNum = System.Convert.ToInt32(airBinaryStr.Substring(7, 13), 2);
                if (siteNum < 0 || siteNum > 127)
                {
                    return -16;                                                       //base id不正常
                }
                if (msNum < 1 || msNum > 8100)
                {
                    return -17;                                            //ms id 不正常
                }
                int baseIdInt = siteNum + 200;
                string siteNumString = String.Format("{0:000}", baseIdInt);

                if (!LookupCalcDialId(msNum, DialIdType.Group, ref UnitId, GetFormationPlan))
                {
                    return -18;                    //查询 msNum失败，可能数据 server库没数据或者
                }

                // The dial id is the three-digit site (200-327) followed by whatever the callback
                // returned.
                dialId = siteNumString + UnitId;

                return 0;
            }
            catch (Exception)
            {
                return -17;
            }
        }

        /// <summary>
        /// 通过群组airId 计算群组dialId
        /// 特殊规则重载
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        private int GetGroup_DialId(string airId, ref string dialId, IParamBaseAttachInfo IDAttachInfo, Func<int, DialIdType, string> GetFormationPlan = null)
        {
            string UnitId = string.Empty;
            string siteNumString = string.Empty;
            airId = airId.Trim();
            airId = airId.PadLeft(7, '0');
            if (airId.Length != 7)
            {
                return -15; //群组airid的长度不对
            }
            try
            {
                MPT1343DialRuleAttachInfo attachInfo = IDAttachInfo as MPT1343DialRuleAttachInfo;
                string airBinaryStr = System.Convert.ToString(int.Parse(airId), 2).PadLeft(20, '0');
                int siteNum = System.Convert.ToInt32(airBinaryStr.Substring(0, 7), 2);
                int msNum = System.Convert.ToInt32(airBinaryStr.Substring(7, 13), 2);
                if (siteNum < 0 || siteNum > 127)
                {
                    return -16;                                                       //base id不正常
                }
                if (msNum < 1 || msNum > 8100)
                {
                    return -17;                                            //ms id 不正常
                }
                // This checks the cast result, so null input or attach info of another type both
                // fall through to the 7-digit form.
                if (attachInfo != null)
                {
                    if (attachInfo.FleetNumber == 65535 && attachInfo.FleetSize == FleetSize.Invalid)
                    {
                        UnitId = msNum.ToString().PadLeft(4, '0');
                        siteNumString = siteNum.ToString().PadLeft(3, '0');
                    }
                    else
                    {
                        siteNumString = String.Format("{0:000}", siteNum + 200);
                        // Reverses the group fleet head. For example, air 2 with fleet 2001 Small
                        // gives site 200, msIndex = 2 - 2 = 0, then "2001" + "90", so the dial id
                        // is 200200190.
                        int msIndex_Large = msNum - (attachInfo.FleetNumber - 2000) * 2;
                        if (attachInfo.FleetSize == FleetSize.VelveRix)
                        {
                            UnitId = attachInfo.FleetNumber.ToString() + (msIndex_Large + 900).ToString().PadLeft(3, '0');
                        }
                        else if (attachInfo.FleetSize == FleetSize.Small)
                        {
                            UnitId = attachInfo.FleetNumber.ToString() + (msIndex_Large + 90).ToString().PadLeft(2, '0');
                        }
                    }
                }
                else
                {
                    // 7-digit group form: e.g. site 1 and ms 5 give 0010005.
                    UnitId = msNum.ToString().PadLeft(4, '0');
                    siteNumString = siteNum.ToString().PadLeft(3, '0');
                }

                dialId = siteNumString + UnitId;

                return 0;
            }
            catch (Exception)
            {
                return -17;
            }
        }

        public override string GetNextAirId(string airId, DialIdType idType, object data = null)
        {
            // Only private and group ids have a next id; every other type gets an empty string.
            if (idType != DialIdType.Private && DialIdType.Group != idType)
            {
                return string.Empty;
            }
            airId = airId.Trim().PadLeft(7, '0');
            if (airId.Length != 7)
            {
                return string.Empty; //airid的长度不对
            }
            int siteNum = 0;
            int msNum = 0;
            string airBinaryStr = string.Empty;
            try
            {
                airBinaryStr = System.Convert.ToString(int.Parse(airId), 2).PadLeft(20, '0');
                siteNum = System.Convert.ToInt32(airBinaryStr.Substring(0, 7), 2);
                msNum = System.Convert.ToInt32(airBinaryStr.Substring(7, 13), 2);
            }
            catch
            {
                // A non-numeric airId gives an empty string instead of throwing.
                return string.Empty;
            }
            if (siteNum < 0 || siteNum > 127)
            {
                siteNum = 0;
            }
            int nextMsNum = -1;
            // Ms 0 moves to 1, and 1-8099 step up by one. From 8100 the id moves to ms 1 on the
            // next site, and site 126 wraps to site 0.
            if (msNum < 1)
            {
                nextMsNum = 1;
            }
            else if (msNum < 8100)
            {
                nextMsNum = msNum + 1;
            }
            else
            {
                nextMsNum = 1;
                siteNum++;
                if (127 == siteNum)
                {
                    siteNum = 0;
                }
            }
            // Re-packs site and ms as site * 8192 + ms. For example, air 8100 (site 0, ms 8100)
            // moves to site 1, ms 1, giving 8193.
            int nextIdInt = (siteNum << 13) + nextMsNum;
            return nextIdInt.ToString();
        }

        public override string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
        {
            string minDialIdStr = string.Empty;
            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    // Site 200, unit 2001 and index 20, which CalcPrivate_AirId turns into air id
                    // 2; Alter ids share the private bounds.
                    minDialIdStr = "200200120";
                    break;
                case DialIdType.Group:
                    // Site 200, unit 2001, group index 90, which CalcGroup_AirId also turns into
                    // air id 2.
                    minDialIdStr = "200200190";
                    break;
                default:
                    break;
            }
            return minDialIdStr;
        }

        public override string GetMaxDialId(DialRuleType ruleType, DialIdType dialIdType)
        {
            string maxDialIdStr = string.Empty;
            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    // Site 327, unit 6050 and index 899 each sit at the top of the ranges that
                    // CalcPrivate_AirId checks field by field; any other id type gets an empty
                    // string.
                    maxDialIdStr = "3276050899";
                    break;
                case DialIdType.Group:
                    // Site 327 and unit 6050 with group index 998, which is inside the 900-999
                    // range CalcGroup_AirId accepts.
                    maxDialIdStr = "3276050998";
                    break;
                default:
                    break;
            }
            return maxDialIdStr;
        }
    }
}
