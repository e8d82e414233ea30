/*
 * Converts between the dial numbers users enter and air identifiers, in both directions, for
 * private, dispatcher, group, all-call, emergency, PSTN and PABX numbers. CalcAirId trims the dial
 * number and, like CalcDialId, dispatches on DialIdType to per-type helpers. The helpers write the
 * result through a ref string and return 0 on success or a negative code on failure. For
 * address-based types the air id holds the three-digit address minus 296 above bit 15 and an
 * object number in the low 15 bits. PSTN and PABX numbers are instead packed two digits per byte
 * into 12 bytes. GetNextAirId walks these spaces in order, and RadioDialId, set by the
 * constructor, anchors the *1979 emergency code.
 */
using DotNet.Log4Net.LogBuilder;
using System;
using System.Collections.Generic;
using System.Linq;
namespace WELRITO.Data.DialService
{
public class P3Dial : DialBase
{
/// <summary>
/// Dial number of this radio: *1979 is encoded and decoded from its address, and a blank value
/// makes that code fail with -11.
/// </summary>
public string RadioDialId { get; set; }
public P3Dial(string radioDialId)
{
RadioDialId = radioDialId;
}
/// <summary>
/// ruleType is not used, and an unlisted type gives an empty string; on trunk the private lower
/// bound is the first dispatcher number 328100 rather than the first ordinary number 32820200.
/// </summary>
public override string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
{
string value = string.Empty;
switch (dialIdType)
{
case DialIdType.Private:
case DialIdType.Alter:
if (isTrunk)
value = "328100";
else
value = "32820200";
break;
case DialIdType.Group:
value = "32820900";
break;
case DialIdType.NormalAll:
value = "*1987";
break;
case DialIdType.EmergencyAll:
value = "*1952";
break;
case DialIdType.PSTN:
value = "010000";
break;
case DialIdType.PABX:
value = "020000";
break;
}
return value;
}
/// <summary>
/// These bounds match the encoders' limits: 80689549 is address 806, sector 89, slot 549, the last
/// private slot, and 80699999 is the last group in granularity 99; PSTN and PABX allow 20 digits.
/// </summary>
public override string GetMaxDialId(DialRuleType ruleType, DialIdType dialIdType)
{
string value = string.Empty;
switch (dialIdType)
{
case DialIdType.Private:
case DialIdType.Alter:
value = "80689549";
break;
case DialIdType.Group:
value = "80699999";
break;
case DialIdType.NormalAll:
value = "*1987";
break;
case DialIdType.EmergencyAll:
value = "*1982";
break;
case DialIdType.PSTN:
value = "07999999999999999999";
break;
case DialIdType.PABX:
value = "02999999999999999999";
break;
}
return value;
}
public override int CalcAirId(string dialId, DialIdType idType, bool isTrunk, ref string airId, bool isCustomizedPhoneDial = false)
{
dialId = dialId.Trim();
if (DialIdType.Private == idType || DialIdType.Alter == idType)
return CalcPrivate_AirId(dialId, isTrunk, ref airId);
else if (DialIdType.Group == idType)
return CalcGroup_AirId(dialId, ref airId);
else if (DialIdType.NormalAll == idType)
return CalcNormalAll_AirId(dialId, ref airId);
else if (DialIdType.EmergencyAll == idType)
return CalcEmergencyAll_AirId(dialId, ref airId);
else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
return CalcPSTNOrPABX_AirId(dialId, idType, ref airId, isCustomizedPhoneDial);
// -7 marks a type with no encoder.
return -7;
}
private int CalcPrivate_AirId(string dialId, bool isTrunk, ref string airId)
{
// Eight digits form an ordinary private number; six digits are accepted only on trunk and go to
// the dispatcher encoder, otherwise -1.
if (8 != dialId.Length && 6 != dialId.Length)
return -1;
if (6 == dialId.Length)
{
if (isTrunk)
{
return CalcDispatcher_AirId(dialId, ref airId);
}
return -1;
}
int adress = 0;
int sector = 0;
int sectorAdress = 0;
// The number splits into a 3-digit address, a 2-digit sector and a 3-digit slot; a non-numeric
// part gives -22.
if (!int.TryParse(dialId.Substring(0, 3), out adress) || !int.TryParse(dialId.Substring(3, 2), out sector) || !int.TryParse(dialId.Substring(5, 3), out sectorAdress))
{
return -22;
}
if (328 > adress || 806 < adress)
return -2;
if (20 > sector || 89 < sector)
return -3;
// Sectors 20–41 carry 700 slots (200–899) and fill object numbers 1–15400, e.g. 32820200 gives
// (328-296)*32768 + 0 + 0 + 1 = 1048577.
if (20 <= sector && 41 >= sector)
{
if (200 > sectorAdress || 899 < sectorAdress)
return -4;
int tmpAirId = (adress - 296) * 32768 + (sector - 20) * 700 + (sectorAdress - 200) + 1;
airId = tmpAirId.ToString();
return 0;
}
else
{
// Sectors 42–89 carry only 350 slots (200–549) and continue from 15401, so sector 89 slot 549 ends
// at 47*350 + 349 + 1 + 15400 = 32200.
if (200 > sectorAdress || 549 < sectorAdress)
return -4;
int tmpAirId = (adress - 296) * 32768 + (sector - 42) * 350 + (sectorAdress - 200) + 1 + 15400;
airId = tmpAirId.ToString();
return 0;
}
}
/// <summary>
/// Six-digit trunk numbers are an address plus a suffix 100–109, mapped to objects 32481–32490,
/// above the private range; e.g. 328100 gives 32*32768 + 32481 = 1081057.
/// </summary>
private int CalcDispatcher_AirId(string dialId, ref string airId)
{
int adress = 0;
int sector = 0;
bool rv1 = int.TryParse(dialId.Substring(0, 3), out adress);
bool rv2 = int.TryParse(dialId.Substring(3, 3), out sector);
if (!rv1 || !rv2)
{
return -22;
}
if (328 > adress || 806 < adress)
return -2;
if (100 > sector || 109 < sector)
return -4;
int tmpAirId = (adress - 296) * 32768 + (sector - 100) + 32481;
airId = tmpAirId.ToString();
return 0;
}
/// <summary>
/// Granularities 20–89 use subs 900–999 and fill objects 1–7000; e.g. 32820900 gives 1048577, the
/// same value as private 32820200, so only the DialIdType tells them apart.
/// </summary>
private int CalcGroup_AirId(string dialId, ref string airId)
{
if (8 != dialId.Length)
return -1;
int adress = 0;
int granularity = 0;
int subGranularity = 0;
if (!int.TryParse(dialId.Substring(0, 3), out adress) || !int.TryParse(dialId.Substring(3, 2), out granularity) || !int.TryParse(dialId.Substring(5, 3), out subGranularity))
{
return -22;
}
if (328 > adress || 806 < adress)
return -2;
if (20 <= granularity && 89 >= granularity)
{
if (900 > subGranularity || 999 < subGranularity)
return -6;
int tmpAirId = (adress - 296) * 32768 + (granularity - 20) * 100 + (subGranularity - 900) + 1;
airId = tmpAirId.ToString();
return 0;
}
else if (90 == granularity || 97 == granularity || 98 == granularity || 99 == granularity)
{
if (0 > subGranularity || 999 < subGranularity)
return -6;
int plus = 0;
int g = granularity, sg = subGranularity;
if (90 == g)
plus = 7001;
else if (97 == g)
plus = 14001;
else if (98 == g)
plus = 15001;
if (99 == g)
plus = 16001;
int tmpAirId = (adress - 296) * 32768 + plus + sg;
airId = tmpAirId.ToString();
return 0;
}
return -5; //颗粒度个数被分配完
}
private int CalcNormalAll_AirId(string dialId, ref string airId)
{
// Only the exact string *1987 is accepted; it maps to 0xFFFFFF, the same value the emergency code
// *1982 takes.
if (dialId.CompareTo("*1987") == 0)
{
airId = ((uint)0xFFFFFF).ToString();
return 0;
}
return -10;
}
private int CalcEmergencyAll_AirId(string dialId, ref string airId)
{
if (5 != dialId.Length)
return -1;
if ('*' != dialId[0])
return -9;
if (dialId.CompareTo("*1952") == 0)
{
airId = ((uint)0xFFFFFC).ToString();
return 0;
}
if (dialId.CompareTo("*1962") == 0)
{
airId = ((uint)0xFFFFFD).ToString();
return 0;
}
if (dialId.CompareTo("*1972") == 0)
{
airId = ((uint)0xFFFFFE).ToString();
return 0;
}
if (dialId.CompareTo("*1982") == 0)
{
airId = ((uint)0xFFFFFF).ToString();
return 0;
}
// *1979 reuses the radio's own address: the radio's private air id, encoded with trunk allowed so
// a dispatcher number also works, keeps its bits above 15 and gets 0x7FFF below. For example,
// radio 32820200 gives 1048577, then 1048576 + 32767 = 1081343; errors from encoding the radio
// number are passed through.
if (dialId.CompareTo("*1979") == 0)
{
if (RadioDialId.Trim().Length == 0)
{
return -11;
}
string radioAirId = string.Empty;
int rv = CalcAirId(RadioDialId, DialIdType.Private, true, ref radioAirId);
if (0 > rv)
{
return rv;
}
int tmpRadioAirId = Convert.ToInt32(radioAirId);
int tmpValue = ((tmpRadioAirId >> 15) << 15) + 0x7FFF;
airId = tmpValue.ToString();
return 0;
}
return -10;
}
/// <summary>
/// 分配PSTN或PABX的空中号
/// </summary>
/// <param name="dialId"></param>
/// <param name="idType"></param>
/// <param name="airId"></param>
/// <param name="isCustomizedPhoneDial">是否是自定义的PSTN或PABX电话拨号</param>
/// <returns></returns>
private int CalcPSTNOrPABX_AirId(string dialId, DialIdType idType, ref string airId, bool isCustomizedPhoneDial)
{
// Customized numbers may have 1–20 digits and standard ones 6–20, a two-digit prefix plus at least
// four digits; 20 digits fill 10 of the 12 bytes.
if (isCustomizedPhoneDial)
{
if (dialId.Length <= 0 || dialId.Length > 20)
return -1;
}
if (!isCustomizedPhoneDial)
{
if (dialId.Length < 6 || dialId.Length > 20)
return -1;
}
byte[] airIds_byte = new byte[12];
int rv = 0;
if (DialIdType.PSTN == idType)
rv = CalcPSTN_Bytes_AirId(out airIds_byte, dialId, isCustomizedPhoneDial);
else if (DialIdType.PABX == idType)
rv = CalcPABX_Bytes_AirId(out airIds_byte, dialId, isCustomizedPhoneDial);
// airId is written even when rv is non-zero, from whatever bytes the helper left behind.
airId = ByteArrayToString(airIds_byte);
return rv;
}
private int CalcPSTN_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
{
int length = dialId.Length;
airId = new byte[12];
if (!IsNumbers(dialId))
{
return -22;
}
//PSTN AirId初始化
for (int i = 0; i < airId.Count(); i++)
{
// Unused nibbles stay 0xF, which is how the decoder finds the end of the number.
airId[i] = 0xFF;
}
//拨号的前二位不等于0时，需按照01 03 04 05 06 07外线号码标准卡发送
if (!isCustomizedPhoneDial)
{
// Standard PSTN numbers must start with 01 or 03–07, otherwise -13; the 02 prefix belongs to PABX.
if (!dialId.StartsWith("01") && !dialId.StartsWith("03") && !dialId.StartsWith("04") && !dialId.StartsWith("05")
&& !dialId.StartsWith("06") && !dialId.StartsWith("07"))
return -13;
}
// Each digit is ANDed into byte i/2, even positions into the low nibble and odd positions into the
// high nibble; e.g. 0123 becomes 0x10 0x32, and an odd final digit 5 leaves 0xF5.
for (int i = 0; i < length; i++)
{
string tmpStr = dialId.Substring(i, 1);
byte tmpValue = Convert.ToByte(tmpStr);
if (i % 2 == 0)
{
tmpValue = (byte)(tmpValue | 0xF0);
airId[i / 2] &= tmpValue;
}
else
{
tmpValue = (byte)(tmpValue * 0x10);
tmpValue = (byte)(tmpValue | 0x0F);
airId[i / 2] &= tmpValue;
}
}
return 0;
}
private int CalcPABX_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
{
int length = dialId.Length;
airId = new byte[12];
if (!IsNumbers(dialId))
{
return -22;
}
//PABX AirId初始化
for (int i = 0; i < airId.Count(); i++)
{
airId[i] = 0xFF;
}
//拨号的前二位不等于02时，需按照02外线号码标准卡发送
if (!isCustomizedPhoneDial)
{
// A standard PABX number that does not start with 02 gives -14.
if (!dialId.StartsWith("02"))
return -14;
}
// Same nibble packing as PSTN; the digits were checked above.
for (int i = 0; i < length; i++)
{
string tmpStr = dialId.Substring(i, 1);
byte tmpValue = Convert.ToByte(tmpStr);
if (i % 2 == 0)
{
tmpValue = (byte)(tmpValue | 0xF0);
airId[i / 2] &= tmpValue;
}
else
{
tmpValue = (byte)(tmpValue * 0x10);
tmpValue = (byte)(tmpValue | 0x0F);
airId[i / 2] &= tmpValue;
}
}
return 0;
}
public override int CalcDialId(string airId, DialIdType idType, bool isTrunk, ref string dialId)
{
if (DialIdType.Private == idType || DialIdType.Alter == idType)
return CalcPrivate_DialId(airId, isTrunk, ref dialId);
else if (DialIdType.Group == idType)
return CalcGroup_DialId(airId, ref dialId);
else if (DialIdType.NormalAll == idType)
return CalcNormalAll_DialId(airId, ref dialId);
else if (DialIdType.EmergencyAll == idType)
return CalcEmergencyAll_DialId(airId, ref dialId);
else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
{
// PSTN and PABX air ids are turned back into bytes first, because they carry packed digits rather
// than a number.
byte[] airIds = AirIdToByte(airId);
return CalcPSTNorPABX_DialId(airIds, ref dialId);
}
return -7;
}
private int CalcPrivate_DialId(string airId, bool isTrunk, ref string dialId)
{
// The address is the bits above 15 plus 296, and the object is the low 15 bits.
int tmp = Convert.ToInt32(airId);
int adress = (tmp >> 15) - 32 + 328;
int object_ = tmp & 0x7FFF;
// Objects from 32481 up are dispatchers; they are decoded only on trunk, otherwise -8, and this
// check runs before the address range check.
if (32481 <= object_)
{
if (isTrunk)
return CalcDispatcher_DialId(airId, ref dialId);
return -8;
}
if (328 > adress || 806 < adress)
return -2;
if (0 == object_ || 32200 < object_)
return -8;
int sector = 0;
int sectorObject = 0;
// Objects up to 15400 reverse the 700-slot sectors, e.g. 1 gives sector 20, slot 200; above that
// the 350-slot sectors start at 42, e.g. 15401 gives 42 and 200. Sectors always have two digits
// and slots three, so no padding is needed.
if (15400 >= object_)
{
sector = (object_ - 1) / 700 + 20;
sectorObject = (object_ - 1) % 700 + 200;
}
else
{
sector = (object_ - 15401) / 350 + 42;
sectorObject = (object_ - 15401) % 350 + 200;
}
dialId = adress.ToString() + sector.ToString() + sectorObject.ToString();
return 0;
}
private int CalcDispatcher_DialId(string airId, ref string dialId)
{
int tmp = Convert.ToInt32(airId);
int adress = (tmp >> 15) - 32 + 328;
int object_ = tmp & 0x7FFF;
if (328 > adress || 806 < adress)
return -2;
// Objects 32481–32490 become suffixes 100–109, e.g. 1081057 gives 328100.
if (32481 > object_ || 32490 < object_)
return -8;
int sectorObject = object_ - 32481 + 100;
dialId = adress.ToString() + sectorObject.ToString();
return 0;
}
private int CalcGroup_DialId(string airId, ref string dialId)
{
int tmp = Convert.ToInt32(airId);
int adress = (tmp >> 15) - 32 + 328;
int object_ = tmp & 0x7FFF;
if (328 > adress || 806 < adress)
return -2;
// Object 0, the gap 8001–14000 and anything above 17000 are not group objects and give -8.
if (0 == object_ || (8001 <= object_ && 14000 >= object_) || 17000 < object_)
return -8;
if (1 <= object_ && 7000 >= object_)
{
int sector = (object_ - 1) / 100 + 20;
int sectorObject = (object_ - 1) % 100 + 900;
dialId = adress.ToString() + sector.ToString() + sectorObject.ToString();
}
else
{
int t = 0;
if (7001 <= object_ && 8000 >= object_)
{
t = object_ - 7001;
// d3 keeps the sub at three digits, e.g. object 7006 at address 328 gives 32890005.
dialId = adress.ToString() + "90" + t.ToString("d3");
}
else if (14001 <= object_ && 15000 >= object_)
{
t = object_ - 14001;
dialId = adress.ToString() + "97" + t.ToString("d3");
}
else if (15001 <= object_ && 16000 >= object_)
{
t = object_ - 15001;
dialId = adress.ToString() + "98" + t.ToString("d3");
}
else if (16001 <= object_ && 17000 >= object_)
{
t = object_ - 16001;
dialId = adress.ToString() + "99" + t.ToString("d3");
}
}
return 0;
}
private int CalcNormalAll_DialId(string airId, ref string dialId)
{
int tmp = Convert.ToInt32(airId);
if (0xFFFFFF != tmp)
return -10;
dialId = "*1987";
return 0;
}
private int CalcEmergencyAll_DialId(string airId, ref string dialId)
{
int tmp = Convert.ToInt32(airId);
// 0xFFFFFF is tested before the 0x7FFF pattern, so it decodes as *1982 even though its low bits
// also match *1979. Any other value ending in 0x7FFF is *1979 only if its address bits equal those
// of RadioDialId, otherwise -10.
if (0xFFFFFC != tmp && 0xFFFFFD != tmp && 0xFFFFFE != tmp && 0xFFFFFF != tmp && 0x7FFF != (tmp & 0x7FFF))
return -10;
if (0xFFFFFC == tmp)
dialId = "*1952";
else if (0xFFFFFD == tmp)
dialId = "*1962";
else if (0xFFFFFE == tmp)
dialId = "*1972";
else if (0xFFFFFF == tmp)
dialId = "*1982";
else if (0x7FFF == (tmp & 0x7FFF))
{
if (RadioDialId.Trim().Length == 0)
return -11;
string radioAirId = string.Empty;
int rv = CalcAirId(RadioDialId, DialIdType.Private, true, ref radioAirId);
if (0 > rv)
return rv;
int tmpRadioAirId = Convert.ToInt32(radioAirId);
if ((tmpRadioAirId >> 15) != (tmp >> 15))
return -10;
dialId = "*1979";
}
return 0;
}
/// <summary>
/// 计算PABX或PSTN的拨号号码
/// </summary>
/// <param name="airId"></param>
/// <param name="dialId"></param>
/// <returns>成功返回0</returns>
private int CalcPSTNorPABX_DialId(byte[] airId, ref string dialId)
{
dialId = string.Empty;
// Fewer than 2 bytes gives -12, but a first byte with an 0xF low nibble still returns 0 with an
// empty dialId.
if (null == airId || 2 > airId.Length)
return -12;
// Bytes are read in order, low nibble first, and a 0xF low nibble ends the number. Otherwise the
// nibbles are swapped and printed as two hex digits, e.g. 0x10 0x32 gives 0123. A 0xF high nibble
// marks an odd last digit, which is printed from the shifted low nibble with its trailing 0
// removed, e.g. 0xF5 gives 5.
for (int i = 0; i < airId.Length; i++)
{
//取低四位
byte bt = 0;
bt = (byte)airId[i];
bt = (byte)(bt & 0x0F);
if (0x0F == bt)
break;
//取高四位
bt = (byte)(airId[i] >> 4);
int nextbt = (byte)(airId[i] << 4);
if (255 == nextbt)
break;
if (0x0F == bt)
{
dialId = dialId + ((byte)nextbt).ToString("X2");
dialId = dialId.Remove(dialId.Length - 1);
}
else
{
bt = (byte)((byte)nextbt | bt);
dialId = dialId + bt.ToString("x2");
}
}
return 0;
}
/// <summary>
/// 得到下一空中号，供批量查询读机使用
/// PrivateCall和TrunkCall需区分调度员号码
/// </summary>
/// <param name="airId"></param>
/// <param name="idType"></param>
/// <param name="data"></param>
/// <returns>如不支持批量查询读机则返回string.Empty</returns>
public override string GetNextAirId(string airId, DialIdType idType, object data = null)
{
// Private, Group, PSTN and PABX can be walked; NormalAll, EmergencyAll, Alter and any other type
// give an empty string. For PSTN and PABX, data counts as the customized flag only when it is a
// bool.
if (DialIdType.NormalAll == idType)
return string.Empty;
else if (DialIdType.Private == idType || DialIdType.Group == idType ||
DialIdType.PSTN == idType || DialIdType.PABX == idType)
{
string nextAirId = string.Empty;
switch (idType)
{
case DialIdType.Private:
nextAirId = GetNextPrivate_AirId(airId);
break;
case DialIdType.Group:
nextAirId = GetNextGroup_AirId(airId);
break;
case DialIdType.PSTN:
case DialIdType.PABX:
if (null == data || !(data is bool))
{
nextAirId = GetNextPSTNorPABX_AirId(airId, idType, false);
}
else
{
bool isCustomized = (bool)data;
nextAirId = GetNextPSTNorPABX_AirId(airId, idType, isCustomized);
}
break;
}
return nextAirId;
}
return string.Empty;
}
private string GetNextPrivate_AirId(string airId)
{
// The object steps through 1–32200, then the dispatchers 32481–32490, then object 1 of the next
// address, wrapping from 806 back to 328; an out-of-range address resets to 328 and keeps the
// object. E.g. object 32200 at address 328 gives 1081057, and object 32490 gives 33*32768 + 1 =
// 1081345.
int t_q_h = Convert.ToInt32(airId);
int t_adress = (t_q_h >> 15) + 296;
int t_object = t_q_h & 0x7FFF;
if (328 > t_adress || 806 < t_adress)
t_adress = 328;
int t_tmpAirId = -1;
if (t_object < 1)
t_tmpAirId = 1;
else if (t_object < 32200)
t_tmpAirId = t_object + 1;
else if (t_object < 32481)
t_tmpAirId = 32481;
else if (t_object < 32490)
t_tmpAirId = t_object + 1;
else
{
t_tmpAirId = 1;
t_adress++;
if (806 < t_adress)
t_adress = 328;
}
return (((t_adress - 296) << 15) + t_tmpAirId).ToString();
}
private string GetNextGroup_AirId(string airId)
{
// Group objects are walked the same way: 1–8000, a jump to 14001, up to 17000, then the next
// address.
int t_q_h = Convert.ToInt32(airId);
int t_adress = (t_q_h >> 15) + 296;
int t_object = t_q_h & 0x7FFF;
if (328 > t_adress || 806 < t_adress)
t_adress = 328;
int t_tmpAirId = -1;
if (t_object < 1)
t_tmpAirId = 1;
else if (t_object < 8000)
t_tmpAirId = t_object + 1;
else if (t_object < 14001)
t_tmpAirId = 14001;
else if (t_object < 17000)
t_tmpAirId = t_object + 1;
else
{
t_tmpAirId = 1;
t_adress++;
if (806 < t_adress)
t_adress = 328;
}
return (((t_adress - 296) << 15) + t_tmpAirId).ToString();
}
/// <summary>
/// 获取下一PSTN或PABX的空中号
/// </summary>
/// <param name="airId"></param>
/// <param name="idType"></param>
/// <param name="isCustomizedPhoneDial">是否是自定义电话拨号(true--是 false--否)</param>
/// <returns></returns>
private string GetNextPSTNorPABX_AirId(string airId, DialIdType idType, bool isCustomizedPhoneDial)
{
string result = string.Empty;
byte[] airIds = AirIdToByte(airId);
// All-0xFF bytes mean no number is set yet, and undecodable bytes are rejected; both give an empty
// string.
if (!airIds.Any(x => 0xFF != x)) //PSTN的空中号为0xFFFFFFFFFFFFFFFFFFFF
return string.Empty;
if (CalcPSTNorPABX_DialId(airIds, ref result) != 0) //非法空中号，则重新分配
{
return string.Empty;
}
if (isCustomizedPhoneDial)
{
return GetCustomizedPhoneDial_NextAirId(result, idType);
}
else
{
return GetNoCustomizedPhoneDial_NextAirId(result, idType);
}
}
private string GetCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
{
string nextAirId = string.Empty;
// With no usable previous number, the dials 0, 1, 2 and so on are tried until one encodes.
if (dialId.Length == 0 || dialId.Length > 20)
{
for (int i = 0; CalcPSTNOrPABX_AirId(i.ToString(), idType, ref nextAirId, true) != 0; i++) ;
}
else
{
// The number is incremented as a decimal, wrapping to 0 past 20 nines, and keeps the previous
// length so leading zeros survive: 0123 becomes 124, then 0124, while a carry such as 999 to 1000
// keeps the last three digits, 000.
decimal nextDialId = decimal.Parse(dialId);
nextDialId++;
if (nextDialId > 99999999999999999999m)
nextDialId = 0;
string dialIdHead = nextDialId.ToString();
string dialIdTail = string.Empty;
if (dialIdHead.Length > dialId.Length)
dialIdTail = dialIdHead.Substring(dialIdHead.Length - dialId.Length);
else
dialIdTail = dialIdHead.PadLeft(dialId.Length, '0');
CalcPSTNOrPABX_AirId(dialIdTail, idType, ref nextAirId, true);
}
return nextAirId;
}
private string GetNoCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
{
string nextAirId = string.Empty;
if (DialIdType.PSTN != idType && DialIdType.PABX != idType)
return nextAirId;
// An unusable previous number restarts from 010000 for PSTN or 020000 for PABX, and the four-digit
// tail is scanned upward until a number encodes.
if (dialId.Length < 6 || dialId.Length > 20)
{
int headId = 0;
decimal tailId = 0;
if (DialIdType.PSTN == idType)
headId = 1;
else if (DialIdType.PABX == idType)
headId = 2;
while (CalcPSTNOrPABX_AirId(headId.ToString().PadLeft(2, '0') + tailId.ToString().PadLeft(4, '0'), idType, ref nextAirId, false) != 0)
{
tailId++;
}
return nextAirId;
}
decimal beginDialId = 0;
// endDialId is 18 nines, the largest tail that fits after a two-digit head in 20 digits.
decimal endDialId = 999999999999999999;
int iHead = 0;
decimal iTail = 0;
if (dialId.Length <= 2)
{
iHead = int.Parse(dialId.Substring(0, dialId.Length));
}
else
{
iHead = int.Parse(dialId.Substring(0, 2));
iTail = decimal.Parse(dialId.Substring(2, dialId.Length - 2));
}
// Heads outside the allowed prefixes are pulled back: PSTN to 01 unless it is 03–07, and PABX
// always to 02.
if ((DialIdType.PSTN == idType && 1 != iHead))
{
if (3 > iHead || 7 < iHead)
iHead = 1;
}
if (DialIdType.PABX == idType && 2 != iHead)
iHead = 2;
string tailStr = string.Empty;
// Normally the tail is incremented by one, e.g. 010000 gives 010001. Once the tail reaches 18
// nines, tailStr stays empty and PSTN moves to the next head (01 to 03, 03–06 up by one, 07 back
// to 01), giving e.g. 03 followed by 18 zeros; PABX stays on 02.
if (iTail < beginDialId)
tailStr = beginDialId.ToString();
else if (iTail < endDialId)
tailStr = (iTail + 1).ToString();
else
{
if (DialIdType.PSTN == idType)
{
if (iHead < 1)
iHead = 1;
else if (iHead < 3)
iHead = 3;
else if (iHead < 7)
iHead = iHead + 1;
else
iHead = 1;
}
}
// The tail is left-padded to its original length, and to at least 4 digits, the minimum that makes a 6-digit standard number.
tailStr = iHead.ToString().PadLeft(2, '0') + tailStr.PadLeft(Math.Max(4, dialId.Length - 2), '0');
CalcPSTNOrPABX_AirId(tailStr, idType, ref nextAirId, false);
return nextAirId;
}
/// <summary>
/// 计算All优先发送的空中号
/// </summary>
/// <param name="dialId"></param>
/// <returns></returns>
private int CalcPriorityAll_AirId(string dialId)
{
// Always returns -7, the code CalcAirId uses for a type it cannot encode.
return -7;
}
/// <summary>
/// 计算优先发送的All拨号号码
/// </summary>
/// <param name="airId"></param>
/// <param name="dialId"></param>
/// <returns></returns>
private int CalcPriorityAll_DialId(string airId, ref string dialId)
{
// Always returns -7 and leaves dialId unchanged.
return -7;
}
}
}
