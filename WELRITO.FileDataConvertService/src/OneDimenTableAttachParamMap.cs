/*
 * Maps a parameter attached to a table in the file data into a destination parameter group. It
 * finds the table by its English or Chinese aliases and reads the attached parameter by alias and
 * language. Then it follows the ordinary group-map steps: template copy when the source is
 * missing, filters with template fallback, creation of the destination parameter, value copy
 * through the optional value map, and the source map last.
 */
using String = System.String;
using Boolean = System.Boolean;
using Double = System.Double;
using Char = System.Char;
using System.Collections.Generic;
using log4net;
using WELRITO.ErrorService;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;
using WELRITO.DataMapService;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
	public class OneDimenTableAttachParamMap : CommonParamMapBase
	{
		public List<String> TableAliasCn{get;set;}


		public List<String> TableAliasEn{get;set;}


		public override void MapParamData(FileData fileData,FileBusinessData businessData,TemplateBase template,ParamGroupInformation destGroupInfo)
		{
			#region Body
				
				
				if (fileData == null)
				{
					return;
				}
				
				TableData tableData = InstanceBase<FileDataHelper>.Instance.GetTable(fileData, this.TableAliasEn, this.TableAliasCn);
				// A missing table ends the mapping before template copying, so
				// NeedCopyFromTemplate has no effect without the table.
				if (tableData == null)
				{
					return;
				}
				ParamData sourceParam = InstanceBase<FileDataHelper>.Instance.GetTableAttactParam(tableData, this.AliasEn, this.AliasCn, fileData.LanguageType);
				//拷贝模板参数
				if (sourceParam == null && NeedCopyFromTemplate)
				{
					CopyTemplateParamValue(template, destGroupInfo, fileData.LanguageType);
					if (this.SourceMap != null)
					{
						this.SourceMap.MapSourceParamData(fileData, GetOrCreatParamInformation(destGroupInfo, fileData.LanguageType));
					}
					return;
				}

				//再过滤
				if (ParamFilterItems != null && ParamFilterItems.Exists(p => p.ParamBeFiltered(fileData, businessData, template, sourceParam)))
				{
					if (NeedCopyFromTemplate)
					{
						CopyTemplateParamValue(template, destGroupInfo, fileData.LanguageType);
						if (this.SourceMap != null)
						{
							this.SourceMap.MapSourceParamData(fileData, GetOrCreatParamInformation(destGroupInfo, fileData.LanguageType));
						}
					}
					return;
				}
				ParamInformation destParam = GetOrCreatParamInformation(destGroupInfo, fileData.LanguageType);
				if (destParam == null)
				{
					return;
				}

				// When the table is present but has no attached parameter and template copying is
				// off, only the source map fills the destination.
				if (sourceParam == null)
				{
					if (this.SourceMap != null)
					{
						this.SourceMap.MapSourceParamData(fileData,destParam);
					}
					return;
				}

				destParam.Display = sourceParam.Display;
				if(this.ParamValueMap==null)
				{
					destParam.Value = sourceParam.DisplayValue;
				}
				else
				{
					destParam.Value = this.ParamValueMap.GetParamValue(sourceParam.DisplayValue, fileData.LanguageType);
				}
				
				if (this.SourceMap != null)
				{
					this.SourceMap.MapSourceParamData(fileData,destParam);
				}
			#endregion
		}
	}

}
