/*
 * Flags repeated folder selections among the rows of table block 821. It first clears old
 * row-repeat results on that table. It then walks the rows and records a single row-repeat item at
 * the first folder value seen twice. Rows whose folder parameter 4377 holds the "none" text for
 * the terminal's language are exempt, so several rows may select no folder.
 */
using System;
using System.Collections.Generic;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService
{
    /// <summary>
    ///  固定联闭－联闭应用-通讯规约介质-《联闭应用》：提示：数据重复：选择文件夹（无）的叶不应重复 ;
    /// </summary>
    internal class DRANONOFixedLAApplicationRepeatValidation: RepeatValidationBase
    {
        /// <summary>
        ///  选择文件夹参数
        /// </summary>
        private readonly int _folderParamId = 4377;

        /// <summary>
        /// “无”的中文文本
        /// </summary>
        private readonly string _noneCn = "无";

        /// <summary>
        /// “无”的英文文本
        /// </summary>
        private readonly string _noneEn = "None";

        public DRANONOFixedLAApplicationRepeatValidation()
        {
            // 配置通讯规约介质-《联闭应用》的BlockId.
            BlockId = 821;
        }

        /// <summary>
        /// 检验表的行与行之间是否存在重复
        /// </summary>
        /// <param name="businessData">数据业务类</param>
        /// <param name="template">模板</param>
        /// <param name="destData">目标数据</param>
        public override void ValidationDataRepeat(FileBusinessData businessData, TemplateBase template, object destData)
        {
            // Only a table of block 821 is checked; any other target returns untouched.
            if (!(destData is TableInformation)) return;
            var tableInfo = destData as TableInformation;
            if (tableInfo.BlockId != BlockId) return;
            // Removing earlier results first keeps repeated runs from piling up items and lets a
            // corrected table lose its error.
            tableInfo.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.RowDataRepeated);

            string noFolder = "";
            // Only the exact language "zh-CN" selects the Chinese text; any other value is
            // compared against the English text.
            if ("zh-CN" == businessData.TerminalData.Language)
            {
                noFolder = _noneCn;
            }
            else
            {
                noFolder = _noneEn;
            }


            var folderQualified = new SortedSet<string>();
            foreach (var groupInfomation in tableInfo.TableData)
            {
                ParamInformation param = groupInfomation.GetParamInformation(_folderParamId);
                // Rows that lack the folder parameter are skipped as well.
                if (param != null && param.Value != noFolder)
                {
                    // Example, with a non-Chinese terminal: values A, None, B, A report at the
                    // fourth row, while A, None, None report nothing.
                    if (folderQualified.Contains(param.Value))
                    {
                        var item = new ValidationItem();
                        item.Result = DataValidationResultType.RowDataRepeated;
                        tableInfo.ValidationItems.Add(item);
                        break; //找到一个重复项就不再继续寻找
                    }
                    folderQualified.Add(param.Value);
                }
            }
        }
    }
}
