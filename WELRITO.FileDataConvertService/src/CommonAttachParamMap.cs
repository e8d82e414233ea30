/*
 * Copies one table-level parameter into an attached parameter of the destination table. The source
 * is found by the current language's alias list among the table's Params, not its rows. Its
 * Display is carried over, and its value is optionally translated by the parameter value map.
 */
using String = System.String;
using Boolean = System.Boolean;
using Double = System.Double;
using Char = System.Char;
using LanguageType = WELRITO.FileDataDefine.LanguageType;
using log4net;
using WELRITO.ErrorService;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using System.Linq;
using WELRITO.FileDataDefine;
using WELRITO.DataMapService;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
	public class CommonAttachParamMap : AttachParamMapBase
	{
		public override void MapAttachParamData(FileData fileData,TableData tableData,TableInformation destTableInfo)
		{
			#region Body
				
				
				if (tableData == null || !tableData.Params.Any() || destTableInfo == null)
				{
					return;
				}
				ParamData tableParam = null;
				//在第一行找到源值参数
				if (fileData.LanguageType == LanguageType.Chinese && this.AliasCn != null && this.AliasCn.Any())
				{
					tableParam = tableData.Params.FirstOrDefault(p => this.AliasCn.Contains(p.Alias));
				}
			else if (LanguageType.English == fileData.LanguageType && this.AliasEn != null && this.AliasEn.Any())
				{
					tableParam = tableData.Params.FirstOrDefault(p => this.AliasEn.Contains(p.Alias));
				}
				// The attached parameter is looked up or created before the source check, so a
				// missing source parameter still leaves an empty attached parameter in the
				// destination.
				ParamInformation destParam = this.GetOrCreatAttachParamInformation(destTableInfo, fileData.LanguageType);
				if (tableParam == null || destParam == null)
				{
					return;
				}
				destParam.Display = tableParam.Display;
				// Without a value map, the display value is copied unchanged.
				if (this.ParamValueMap == null)
				{
					destParam.Value = tableParam.DisplayValue;
				}
			else
				{
					destParam.Value = this.ParamValueMap.GetParamValue(tableParam.DisplayValue, fileData.LanguageType);
				}
			#endregion
		}
	}

}
