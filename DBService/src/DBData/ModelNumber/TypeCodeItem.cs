using System.Collections.Generic;

namespace DBService.DBData.ModelNumber
{
    /// <summary>
    ///     代表一整块机型序列
    /// </summary>
    public class ModelNumberBlock
    {
        /// <summary>
        ///     构造函数
        /// </summary>
        public ModelNumberBlock()
        {
            // The unit list starts empty, so units can be added without a null check unless the
            // setter assigns null.
            ModelNumberUnits = new List<ModelNumberUnit>();
        }

        /// <summary>
        ///     一块机型序列的标题的中文名，标题就是 M4机械零部件相关解说，等等
        /// </summary>
        public string TitleCn { get; set; }

        /// <summary>
        ///     位于机型号序列字符串的前缀部分的索引
        ///     在使用某一个代表机型序列块的类的时候 需要保证 设备之间的索引赋值时候的一致性
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        ///     一个机型序列块中所包含的全部单位列表
        /// </summary>
        public List<ModelNumberUnit> ModelNumberUnits { get; set; }
    }


    /// <summary>
    /// StartIndex and Length give a character range within the block. StartIndex 2 with Length 3
    /// covers characters 2, 3 and 4.
    /// </summary>
    public class ModelNumberUnit
    {
        /// <summary>
        ///     构造函数
        /// </summary>
        public ModelNumberUnit()
        {
            // Options start as an empty list. A unit with no options keeps this empty list rather
            // than null.
            OptionValues = new List<OptionValue>();
        }

        /// <summary>
        ///     一块机型序列中的某个单位的中文名意味
        /// </summary>
        public string MeaningCn { get; set; }

        /// <summary>
        ///     一块机型序列中的某个单位的英文名意味
        /// </summary>
        public string MeaningEn { get; set; }

        /// <summary>
        ///     一块机型序列中的某个单位所在的初始位置
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        ///     一块机型序列中的某个单位包含的字符数
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        ///     一块机型序列中的某个可选单元提供了的可用选项
        /// </summary>
        public List<OptionValue> OptionValues { get; set; }

        /// <summary>
        ///     一块机型序列的某个单位是否可用
        /// </summary>
        public bool IsUseble { get; set; }
    }


    /// <summary>
    /// One selectable value of a unit, with its meaning in both languages.
    /// </summary>
    public class OptionValue
    {
        /// <summary>
        ///     机型序列单位的某个值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        ///     机型序列单位的某个值的中文名意味
        /// </summary>
        public string ValueMeaningCn { get; set; }

        /// <summary>
        ///     机型序列单位的某个值的英文名意味
        /// </summary>
        public string ValueMeaningEn { get; set; }
    }
}
