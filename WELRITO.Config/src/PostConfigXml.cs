/*
 * Loads an XML file into an object of type T with XmlSerializer, and declares the XML-mapped
 * classes for fixed-length parameter blocks, default table lengths, complex rules and their
 * related blocks. SerializeBase finds the file in a given directory, or in the application base
 * directory when none is given, and reads it with DTD processing prohibited and no external
 * resolver. Its constructor logs and swallows any failure and records the outcome in
 * IsSuccessLoaded, while ReLoadConfig does the same steps but lets exceptions reach the caller.
 * ComplexRule nests lists of RelatedBlock and PairParamLink elements, and RelatedBlock gives an
 * integer view of its string TypeValue.
 */
using WELRITO.Config.Relate;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    /// <summary>
    ///     序列化XML基类
    /// </summary>
    /// <typeparam name="T">反序列化的实体类型</typeparam>
    public abstract class SerializeBase<T>
    {
        /// <summary>
        /// Holds default(T), which is null for reference types, until a load succeeds, so Config
        /// may be null when IsSuccessLoaded is false.
        /// </summary>
        private T _config = default(T);

        /// <summary>
        /// SerializeConfigDirectory is passed by ref but only read here, and it may be null.
        /// </summary>
        public SerializeBase(string xmlFilePath, ref string SerializeConfigDirectory)
        {
            // Any failure in finding, opening or deserializing the file lands in the catch below,
            // so construction itself never throws from these steps.
            try
            {

                // With a null directory and xmlFilePath "Rules.xml", the path becomes the base
                // directory plus "Rules.xml"; if xmlFilePath is already absolute, Path.Combine
                // returns it unchanged.
                var filePath = System.IO.Path.Combine(SerializeConfigDirectory ?? AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);

                if (!File.Exists(filePath))
                {
                    // The message names the path as given rather than the resolved one.
                    throw new Exception(string.Format("Can not find the '{0}' file!", xmlFilePath));
                }

                using (var sr = new StreamReader(filePath))
                using (var reader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    // Passing T's public nested types as extra types lets the serializer handle
                    // them inside the document.
                    XmlSerializer xr = new XmlSerializer(typeof(T), typeof(T).GetNestedTypes());

                    // XmlSerializer throws InvalidOperationException when the XML does not match
                    // T, and the catch below handles that like a missing file.
                    _config = (T)xr.Deserialize(reader);
                }

                // Set only after deserialization has finished, so true means _config holds the
                // parsed file.
                this.IsSuccessLoaded = true;
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace or inner exception, and Config
                // stays at its default value.
                DotNet.Log4Net.LogBuilder.Logger.Error("SerializeBase error : " + ex.Message);
                this.IsSuccessLoaded = false;
            }
        }

        /// <summary>
        /// Repeats the constructor's load without its try/catch, so a missing or malformed file
        /// throws to the caller and leaves _config and IsSuccessLoaded as they were.
        /// </summary>
        protected void ReLoadConfig(string xmlFilePath, ref string SerializeConfigDirectory)
        {
            // Resolves the path by the same rule as the constructor, so a reload reads the same
            // file as the first load when the same arguments are passed.
            var filePath = System.IO.Path.Combine(SerializeConfigDirectory ?? AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);

            if (!File.Exists(filePath))
            {
                throw new Exception(string.Format("Can not find the '{0}' file!", xmlFilePath));
            }

            // The using blocks close the reader and the file even when Deserialize throws.
            using (var sr = new StreamReader(filePath))
            using (var reader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                XmlSerializer xr = new XmlSerializer(typeof(T), typeof(T).GetNestedTypes());

                // _config is replaced only when Deserialize returns, so a failed reload keeps the
                // earlier object.
                _config = (T)xr.Deserialize(reader);
            }

            // Set to true after a successful reload, which also clears a false left by a failed
            // constructor load.
            this.IsSuccessLoaded = true;
        }


        /// <summary>
        /// The setter is public, so callers can change this flag apart from any load.
        /// </summary>
        public bool IsSuccessLoaded { get; set; }

        /// <summary>
        /// Read-only view of the object from the most recent successful load.
        /// </summary>
        public T Config { get { return _config; } }
    }

    /// <summary>
    /// 定长填写的参数,主要用于分块管理
    /// </summary>
    [XmlRoot("TableParamFixedLink")]
    public class TableParamFixedLink
    {
        /// <summary>
        /// 参数块的ID,范围:[1,65535]
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }

        /// <summary>
        /// 定长的大小
        /// </summary>
        [XmlAttribute("FixedCount")]
        public int FixedCount { get; set; }
    }

    /// <summary>
    /// 预设的默认定长值
    /// </summary>
    [XmlRoot("TableDefaultLengthData")]
    public class TableDefaultLengthData
    {
        /// <summary>
        /// 参数块ID
        /// </summary>
        [XmlAttribute("BlockID")]
        public int BlockID { get; set; }

        /// <summary>
        /// 1D表格默认定长的大小
        /// </summary>
        [XmlAttribute("TableDefaultLength")]
        public int TableDefaultLength { get; set; }

        /// <summary>
        /// 2D表格默认定长的大小,显示为2的次方,如:4位定长的2的2次方
        /// </summary>
        [XmlAttribute("Table2DDefaultLength")]
        public int Table2DDefaultLength { get; set; }
    }

    /// <summary>
    /// 复杂规则
    /// </summary>
    [XmlRoot("ComplexRule")]
    public class ComplexRule
    {
        /// <summary>
        /// 规则类型,虚参也用规则进行设置,目前都是 "复杂规则设置"
        /// </summary>
        [XmlAttribute("RuleType")]
        public int RuleType { get; set; }

        /// <summary>
        /// 虚参的ID,虚参的ID需要在ParamRules里面声明
        /// </summary>
        [XmlAttribute("VirtualParamId")]
        public int VirtualParamId { get; set; }

        /// <summary>
        /// 规则的键值(Name)
        /// </summary>
        [XmlAttribute("NameKey")]
        public string NameKey { get; set; }

        /// <summary>
        /// 规则的块ID
        /// </summary>
        [XmlAttribute("BlockID")]
        public int BlockID { get; set; }

        /// <summary>
        /// 索引ID,一定要和LinkIndexState中的对应的一样,修改
        /// </summary>
        [XmlAttribute("IndexParamId")]
        public int IndexParamId { get; set; }

        /// <summary>
        /// 电话号码类型的ID
        /// </summary>
        [XmlAttribute("PhoneNumId")]
        public int PhoneNumId { get; set; }

        /// <summary>
        /// 当前标识的值的参数ID
        /// </summary>
        [XmlAttribute("ParamIsID")]
        public int ParamIsID { get; set; }

        /// <summary>
        /// 类型参数ID
        /// </summary>
        [XmlAttribute("TypeParamId")]
        public int TypeParamId { get; set; }

        /// <summary>
        /// 类型参数为虚参的时候用
        /// </summary>
        [XmlAttribute("TypeValue")]
        public string TypeValue { get; set; }

        /// <summary>
        /// 是否同时只有一个块生效,0为没有限制,1表示一时刻只有一个块生效(修改的时候用)
        /// </summary>
        [XmlAttribute("TypeIsOnly")]
        public int TypeIsOnly { get; set; }

        /// <summary>
        /// 组ID
        /// </summary>
        [XmlAttribute("GroupId")]
        public int GroupId { get; set; }

        /// <summary>
        /// 不允许编辑的参数ID
        /// </summary>
        [XmlAttribute("NotAllowEditParamId")]
        public int NotAllowEditParamId { get; set; }

        /// <summary>
        /// 不需要过滤的修改
        /// </summary>
        [XmlAttribute("NotNeedFilter")]
        public int NotNeedFilter { get; set; }

        /// <summary>
        /// 是否需要过滤(特殊情况,与NotNeedFilter搭配),默认为否
        /// </summary>
        [XmlAttribute("IsNeedFilter")]
        public bool IsNeedFilter { get; set; }

        /// <summary>
        /// 升级到的RUN对应的索引
        /// </summary>
        [XmlAttribute("ShowIndex")]
        public int ShowIndex { get; set; }

        /// <summary>
        /// 联动的块集合
        /// </summary>
        [XmlArrayItem("RelatedBlock", typeof(RelatedBlock))]
        public List<RelatedBlock> RelatedBlockCollection { get; set; }

        /// <summary>
        /// 配对参数相互联动的
        /// </summary>
        [XmlArrayItem("PairParamLink", typeof(Relate.PairParamLink))]
        public List<PairParamLink> PairParamLinkCollection { get; set; }
    }

    /// <summary>
    /// 联动的块的配置
    /// </summary>
    [XmlRoot("RelatedBlock")]
    public class RelatedBlock
    {
        /// <summary>
        /// 块ID
        /// </summary>
        [XmlAttribute("BlockID")]
        public int BlockID { get; set; }

        /// <summary>
        /// 索引参数ID(这个参数只是用来查找的,不需要进行赋值)
        /// </summary>
        [XmlAttribute("IndexParamId")]
        public int IndexParamId { get; set; }

        /// <summary>
        /// 电话号码类型参数ID
        /// </summary>
        [XmlAttribute("PhoneNumParamId")]
        public int PhoneNumParamId { get; set; }

        /// <summary>
        /// 电话号码类型参数的值(这个参数只是用来查找的,不需要进行赋值)
        /// </summary>
        [XmlAttribute("PhoneNumValue")]
        public string PhoneNumValue { get; set; }

        /// <summary>
        /// 类型参数ID
        /// </summary>
        [XmlAttribute("TypeParamId")]
        public int TypeParamId { get; set; }

        /// <summary>
        /// 类型参数的值,如果是ParamValueRule中的虚拟参数,则在这里写字符串
        /// </summary>
        [XmlAttribute("TypeValue")]
        public string TypeValue { get; set; }

        /// <summary>
        /// 别名参数ID
        /// </summary>
        [XmlAttribute("AliasParamId")]
        public int AliasParamId { get; set; }

        /// <summary>
        /// 过滤参数ID
        /// </summary>
        [XmlAttribute("FilterParamId")]
        public int FilterParamId { get; set; }

        /// <summary>
        /// 过滤参数的值
        /// </summary>
        [XmlAttribute("FilterParamValue")]
        public string FilterParamValue { get; set; }

        /// <summary>
        /// 对于相等的情况,是否需要过滤
        /// </summary>
        [XmlAttribute("EqualFilterValue")]
        public int EqualFilterValue { get; set; }

        /// <summary>
        /// XmlSerializer skips this property because it has only a getter, so it never appears in
        /// or comes from the XML.
        /// </summary>
        public int? TypeValueInt
        {
            get
            {
                // Gets the value 0 from TryParse on failure, but that value is never returned.
                int value = 0;
                // TypeValue "12" parses to 12, while "abc" or null fails here.
                bool isOk = int.TryParse(this.TypeValue, out value);
                // An empty or unparsable TypeValue gives null instead of 0, so callers can tell a
                // missing type value from a real zero.
                if (string.IsNullOrEmpty(this.TypeValue) || !isOk)
                {
                    return null;
                }

                return value;
            }
        }

        /// <summary>
        /// 链接级数
        /// </summary>
        [XmlAttribute("LinkLevel")]
        public int LinkLevel { get; set; }
    }
}
