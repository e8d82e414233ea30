/*
 * Stores and restores a radio's set of differing parameters. SaveDifferentParams turns each
 * ParamBase into a DifferentParameter that carries its value and its place in the database's files
 * and blocks, then writes it with the radio information as indented JSON. The first
 * GetDifferentParams reads that JSON back into ParamBase objects built from the database. The
 * second picks, from a model's default template, the parameters whose IDs a CSV file lists. Every
 * lookup goes through the shared DataBaseAdapter instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DBService.Common;
using DBService.DBData;
using Newtonsoft.Json;
using WELRITO.Archives;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DBConfigService;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.NRMInterface;

namespace WELRITO.NRMService
{
    /// <summary>
    /// 差异参数模板：一台电台的差异参数连同电台信息存为 DifferentTemplate（JSON），
    /// 默认差异参数集由 CSV 文件列出参数 ID（每行第一列）。
    /// </summary>
    public class DifferentTemplateHelper
    {
        private static DifferentTemplateHelper _instance;

        public static DifferentTemplateHelper Instance
        {
            get
            {
                // A new helper is stored only while the field is still null, so every caller gets
                // the first instance stored, even when threads race; instances built on later
                // calls are dropped.
                Interlocked.CompareExchange(ref _instance, new DifferentTemplateHelper(), null);
                return _instance;
            }
        }

        /// <summary>
        /// 默认差异参数集（工作目录下的 DifferentParams.csv）
        /// </summary>
        public string CsvFilePath
        {
            get { return Path.Combine(FileManager.FileManagerDirectory, "DifferentParams.csv"); }
        }

        /// <summary>
        /// 保存差异参数：每个参数带上所在文件、块、字节偏移与位域位置
        /// </summary>
        public bool SaveDifferentParams(List<ParamBase> param, RadioInformation info, string filePath)
        {
            // A null list, invalid radio information or a blank path writes nothing and returns
            // false; an empty list still writes a template with no details.
            if (param == null || !RadioInformation.Validate(info) || string.IsNullOrWhiteSpace(filePath))
            {
                return false;
            }

            // The title is the file name without its extension, and createtime is whole seconds
            // since the Unix epoch in UTC, so a moment one day after the epoch gives 86400.
            DifferentTemplate template = new DifferentTemplate()
            {
                title = Path.GetFileNameWithoutExtension(filePath),
                radio_info = info,
                createtime = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds,
            };
            foreach (ParamBase p in param)
            {
                DBParam dbParam = p.DBParam;
                // A parameter with no block keeps zero file, block and offset fields and a bit
                // start of -1; a block with no file leaves only the file fields empty.
                DBBlock block = DataBaseAdapter.Instance.FindBlockByParamId(p.Id);
                DBFile file = block == null ? null : DataBaseAdapter.Instance.CpsGetFileByBlockId(block.Id);
                template.detail.Add(new DifferentParameter()
                {
                    id = p.Id,
                    length = p.Len,
                    type = EnumDatas.DataUnitTypes[p.DataUnitType],
                    value = p.Value,
                    file_id = file == null ? 0 : file.FileId,
                    file_name = file == null ? null : file.Name,
                    block_id = block == null ? 0 : block.BlockId,
                    block_type = block == null ? 0 : block.BlockType,
                    offset = block == null ? 0 : DBConfigCommon.CalulateParamOffset(dbParam, block),
                    bit_field_len = dbParam.IsBit() ? p.Len : 0,
                    bit_start_pos = block == null ? -1 : DBConfigCommon.GetBitParamBitOffset(dbParam, block),
                    link_type = p.DialRuleType,
                });
            }
            File.WriteAllText(filePath, JsonConvert.SerializeObject(template, Formatting.Indented));
            return true;
        }

        /// <summary>
        /// 读取差异参数模板，电台信息经 info 返回；库中已无的参数略过
        /// </summary>
        public List<ParamBase> GetDifferentParams(string filePath, out RadioInformation info)
        {
            // Each detail is rebuilt from the database's current definition, found by ID; only the
            // link type and the value come from the file.
            DifferentTemplate template = JsonConvert.DeserializeObject<DifferentTemplate>(File.ReadAllText(filePath));
            info = template.radio_info;
            List<ParamBase> list = new List<ParamBase>();
            foreach (DifferentParameter d in template.detail)
            {
                DBParam dbParam = DataBaseAdapter.Instance.FindDbParam(d.id);
                if (dbParam == null)
                {
                    continue;
                }
                ParamBase p = new ParamBase(dbParam);
                p.DialRuleType = d.link_type;
                p.SetRamValue(d.value);
                list.Add(p);
            }
            return list;
        }

        /// <summary>
        /// 机型默认模板中 CSV 所列参数（首列为参数 ID，非数字行如表头略过）
        /// </summary>
        public List<ParamBase> GetDifferentParams(string modelNumber, string csvFilePath, TemplateOperatePermission permission)
        {
            TemplateBase template = TemplateFactory.Instance.CreateDefaultTemplate(modelNumber, permission);
            List<ParamBase> list = new List<ParamBase>();
            foreach (string line in File.ReadAllLines(csvFilePath))
            {
                int id;
                // A null template skips every line and gives an empty list. A line whose first
                // comma field is not an integer, such as a header, is also skipped, so
                // "1024,Power" yields ID 1024.
                if (template == null || !int.TryParse(line.Split(',')[0].Trim(), out id))
                {
                    continue;
                }
                ParamStore store = template.FindParamStoreByParamId(id);
                // An ID that the template has no store or parameter for is dropped; a repeated ID
                // is added again.
                ParamBase p = store == null ? null : store.FindParamBasesFromStore().FirstOrDefault(x => x.Id == id);
                if (p != null)
                {
                    list.Add(p);
                }
            }
            return list;
        }
    }
}
