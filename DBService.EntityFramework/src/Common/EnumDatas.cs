/*
 * Builds display-name lists and lookup tables for enums by reflecting over each enum's public
 * fields and reading the DisplayAttribute on each one. The static fields are filled once, when the
 * type is first initialized, by running GetEnumDisplayName or GetEnumKeyAndDisplayName on a given
 * enum, so each list keeps the order in which GetFields returned the fields. The remaining helpers
 * turn a position, a member name or a numeric value into display text, and a private method
 * supplies a fixed DataUnitType-to-ParamDataType map. Field initializers run in textual order, so
 * an exception in any one of them fails type initialization and leaves every member of the class
 * unusable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using DBService.DBData;
using static DBService.Common.EnumsDefine;

namespace DBService.Common
{
    /// <summary>
    /// 此类中应该记得是一些特殊枚举类型的属性扩展
    /// </summary>
    public class EnumDatas
    {
        /// <summary>
        /// Each collection is a copy of the names and is shared by all code that uses this class;
        /// readonly fixes only the reference, so adding to or removing from one changes it for
        /// every reader.
        /// </summary>
        public static readonly ObservableCollection<string> BlockTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(BlockType)));
        public static readonly ObservableCollection<string> PageDisplayTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(PageDisplayType)));

        public static readonly ObservableCollection<string> GroupTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(GroupType)));

        public static readonly ObservableCollection<string> GroupPermissionTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(GroupPermissionType)));

        public static readonly ObservableCollection<string> ParentGroupTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(ParentGroupType)));
        public static readonly ObservableCollection<string> TableGroupTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(TableGroupType)));

        public static readonly ObservableCollection<string> Table2DGroupTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(Table2DGroupType)));

        public static readonly ObservableCollection<string> FileTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(FileType)));
        public static readonly ObservableCollection<string> ExportFileTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(ExportFileType)));

        public static readonly ObservableCollection<string> DataUnitTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(DataUnitType)));

        public static readonly ObservableCollection<string> ParamTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(ParamType)));

        public static readonly ObservableCollection<string> DataUnitBasicTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(DataUnitTypeBasic)));

        public static readonly ObservableCollection<string> BitFlags = new ObservableCollection<string>(
            GetEnumDisplayName(typeof (BitFlag)));

        public static readonly ObservableCollection<string> ModelNumbers = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(ModelNumber)));

        public static readonly ObservableCollection<string> ParamVisibles = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(ParamVisible)));

        public static readonly ObservableCollection<string> ProductTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(ProductType)));

        public static readonly ObservableCollection<string> LinkTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(LinkType)));

        /// <summary>
        /// Plain List rather than ObservableCollection, so changes to this list raise no change
        /// notifications.
        /// </summary>
        public static readonly List<string> LanguageTypes = new List<string>(
            GetEnumDisplayName(typeof(LanguageType)));

        public static readonly List<string> LinkRelationTypes = new List<string>(
            GetEnumDisplayName(typeof(LinkRelationType)));
        public static readonly List<string> LogicTypes = new List<string>(
            GetEnumDisplayName(typeof(LogicType)));
        public static readonly List<string> ValueLogicTypes = new List<string>(
            GetEnumDisplayName(typeof (ValueLogicType)));
        public static readonly List<string> IsOrNotLogics = new List<string>(
            GetEnumDisplayName(typeof (IsOrNotLogic)));
        public static readonly List<string> LinkAppliances = new List<string>(
            GetEnumDisplayName(typeof(LinkAppliance)));
        public static readonly ObservableCollection<string> LinkResultTypes = new ObservableCollection<string>(
            GetEnumDisplayName(typeof(LinkResultType)));

        public static readonly List<string> ErrorTypes = new List<string>(
            GetEnumDisplayName(typeof(ErrorType)));
        public static readonly List<string> RepairTypes = new List<string>(
            GetEnumDisplayName(typeof(RepairType)));
        /// <summary>
        /// Built from the private map at the end of the class, so a DataUnitType missing from that
        /// map has no entry and the indexer throws KeyNotFoundException for it.
        /// </summary>
        public static readonly Dictionary<DataUnitType, ParamDataType> ParamDataTypeRelations = new Dictionary<DataUnitType, ParamDataType>(GetParamDataTypeRelations());
        /// <summary>
        /// Indexed by position among the attributed fields, while the dictionary below is keyed by
        /// each member's numeric value.
        /// </summary>
        public static readonly List<string> LogBusinessType = new List<string>(GetEnumDisplayName(typeof(LogBusinessType)));

        public static readonly Dictionary<int,string> LogBusinessTypeDirDictionary = GetEnumKeyAndDisplayName(typeof(LogBusinessType));

        public static readonly List<string> ModelNumberRuleTypes = new List<string>(GetEnumDisplayName(typeof(ModelNumberRuleType)));

        public static readonly List<string> ModelNumberUIRuleTypes = new List<string>(GetEnumDisplayName(typeof(ModelNumberUIRuleType)));

        /// <summary>
        /// 获取枚举的DisplayName
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<string> GetEnumDisplayName(Type type)
        {
            // The list holds one name per field that carries a DisplayAttribute, so a field
            // without one leaves no gap and shifts every later name down by one position.
            var list = new List<string>();
            // For an enum this also returns the instance field value__, which has no
            // DisplayAttribute and so adds nothing.
            FieldInfo[] fis = type.GetFields();

            foreach (FieldInfo fi in fis)
            {
                // Only the first DisplayAttribute on a field is used, and inherited attributes are
                // not searched.
                var attributes = fi.GetCustomAttributes(typeof(DisplayAttribute), false); //获取描述属性 
                var attribute = attributes.FirstOrDefault();
                if (attribute is DisplayAttribute)
                {
                    DisplayAttribute attr = attribute as DisplayAttribute;
                    if (attr != null)
                        list.Add(attr.Name);
                }
            }
            return list;
        }
        /// <summary>
        /// 获取枚举的属性成员作为键和枚举的DisplayName作为值的键值对
        /// 如：PageTypes_Link =1 ，则返回结果中有1，"链路"的记录
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Dictionary<int, string> GetEnumKeyAndDisplayName(Type type)
        {
            var dictionary = new Dictionary<int, string>();

            // Here value__ is removed by the IsEnum check below, because its type is the enum's
            // underlying integer type rather than the enum.
            FieldInfo[] fis = type.GetFields();

            foreach (FieldInfo fi in fis)
            {
                if (fi.FieldType.IsEnum)
                {
                    // Reads the static field with a null target, giving the boxed enum value; the
                    // cast to int unboxes it, which succeeds only when the enum's underlying type
                    // is int.
                    var key = (int) type.InvokeMember(
                        fi.Name, BindingFlags.GetField, null, null, null);
                    var attributes = fi.GetCustomAttributes(typeof(DisplayAttribute), false); //获取描述属性 
                    var attribute = attributes.FirstOrDefault();
                    if (attribute is DisplayAttribute)
                    {
                        DisplayAttribute attr = attribute as DisplayAttribute;
                        // Dictionary.Add throws ArgumentException if two attributed members share
                        // a numeric value.
                        if (attr != null)
                            dictionary.Add(key, attr.Name);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// 获取枚举的某个常量的DisplayName
        /// </summary>
        /// <param name="index"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetEnumDisplayName(int index, Type type)
        {
            var list = GetEnumDisplayName(type);
            // An enum with no attributed members gives an empty string rather than an exception.
            if (!list.Any()) return string.Empty;
            // Out-of-range positions, including negatives, also give an empty string.
            if (index < 0 || index >= list.Count) return string.Empty;
            return list[index];
        }
        /// <summary>
        /// 获取枚举的Name作键 DisplayName作值的键值对的数组
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        /// <returns>存储键值对的字典</returns>
        public static Dictionary<string, string> GetEnumDic(Type enumType)
        {
            var result = new Dictionary<string, string>();
            FieldInfo[] fis = enumType.GetFields();

            foreach (var fi in fis)
            {
                // Skips value__, as in GetEnumKeyAndDisplayName.
                if (fi.FieldType.IsEnum)
                {
                    var attributes = fi.GetCustomAttributes(typeof(DisplayAttribute), false); //获取描述属性 
                    // Every enum member must carry a DisplayAttribute, since attributes[0] has
                    // nothing to index otherwise; two members never share a name, so Add does not
                    // meet a duplicate key.
                    result.Add(fi.Name, ((DisplayAttribute)attributes[0]).Name);
                }
            }

            return result;
        }
        /// <summary>
        /// 获取枚举值作Key，中文名作Value的NameValueCollection集合
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        /// <returns>存储键值对的NameValueCollection集合</returns>
        public static NameValueCollection GetNVCFromEnumValue(Type enumType)
        {
            var result = new NameValueCollection();
            Type attributetype = typeof(DisplayAttribute);
            FieldInfo[] fields = enumType.GetFields();
            // Both variables are declared outside the loop but assigned again on every pass, so no
            // value carries over from the previous field.
            string stringValue = string.Empty;
            string enumValue = string.Empty;
            foreach (FieldInfo field in fields)
            {
                if (field.FieldType.IsEnum)
                {
                    // The key is the numeric value written as text, for example Link = 1 gives the
                    // key "1"; as above, the cast requires an int-based enum.
                    enumValue = ((int)enumType.InvokeMember(field.Name, BindingFlags.GetField, null, null, null)).ToString();
                    object[] objs = field.GetCustomAttributes(attributetype, true);
                    if (objs.Length > 0)
                    {
                        DisplayAttribute da = (DisplayAttribute)objs[0];
                        stringValue = da.Name;
                    }
                    else
                    {
                        // A member with no DisplayAttribute falls back to its field name, so every
                        // member gets an entry.
                        stringValue = field.Name;
                    }
                    // NameValueCollection.Add does not throw on a repeated key; members sharing a
                    // value end up with both texts under one key, joined by a comma when read back
                    // with Get.
                    result.Add(enumValue, stringValue);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a fresh dictionary on each call; the public ParamDataTypeRelations field copies
        /// it once and keeps only these twelve pairs.
        /// </summary>
        private static Dictionary<DataUnitType, ParamDataType> GetParamDataTypeRelations()
        {
            return new Dictionary<DataUnitType, ParamDataType>
                             {
                                 {DataUnitType.Bit, ParamDataType.Bit},
                                 {DataUnitType.Char, ParamDataType.Char},
                                 {DataUnitType.Short, ParamDataType.Short},
                                 {DataUnitType.Int, ParamDataType.Int},
                                 {DataUnitType.Float, ParamDataType.Float},
                                 {DataUnitType.Byte, ParamDataType.Byte},
                                 {DataUnitType.Ushort, ParamDataType.Ushort},
                                 {DataUnitType.Uint, ParamDataType.Uint},
                                 {DataUnitType.AsciiString, ParamDataType.AsciiString},
                                 {DataUnitType.UnicodeString, ParamDataType.UnicodeString},
                                 {DataUnitType.Union, ParamDataType.Union},
                                 {DataUnitType.Utf8, ParamDataType.Utf8}
                             };
        }
    }
}
