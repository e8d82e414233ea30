/*
 * Decides whether a mapped parameter is filtered out by comparing one value with a per-language
 * filter value under a configured condition. The value comes, in priority order, from the business
 * data parameter named by the destination alias, then from the template parameter resolved through
 * the alias map, then from the source parameter the caller passes. The first one found is the only
 * one tested. The parameter is filtered when that value fails the condition, and kept when no
 * value source exists.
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
	public class CommonParamFilter : CommonParamFilterBase
	{
		public String FilterValueCn{get;set;}


		public String FilterValueEn{get;set;}


		public ValueFilterType FilterType{get;set;}


		public override Boolean ParamBeFiltered(FileData fileData,FileBusinessData businessData,TemplateBase template,ParamData filterParam = default(ParamData))
		{
			#region Body
				
				
				
					//优先选择businessData中的参数
					ParamInformation businessParam = this.GetBusinessParam(businessData, fileData.LanguageType);
					// A business parameter whose Value is null still ends the search, and because
					// null never matches, the parameter is filtered.
					if (businessParam != null)
					{
						//有匹配则输出
						return !this.IsMatchCondition(businessParam.Value, fileData.LanguageType);
					}

					//其次选择template中已有的参数
					ParamBase templateParam = this.GetTemplateParam(template, fileData.LanguageType);
					if (templateParam != null)
					{
						//有匹配则输出
						return !this.IsMatchCondition(templateParam.UiValue, fileData.LanguageType);
					}

					//再次从源文件中取得参数
					if (filterParam == null)
					{
						return false;
					}
					return !this.IsMatchCondition(filterParam.DisplayValue, fileData.LanguageType);
			#endregion
		}

		/// <summary>
		/// Multi-value types split the filter value on '|' and need an exact, case-sensitive
		/// element match with no trimming: "A|B" matches "B" but not " B" or "b". Equal and
		/// NotEqual compare whole strings. Every other type compares numbers, and if either side
		/// fails double.TryParse under the current culture, the condition fails. Example:
		/// MoreThanAndEqual with filter "10" and value "10.0" gives 10 &gt;= 10, which is a match.
		/// </summary>
		private Boolean IsMatchCondition(String paramValue,LanguageType languageType)
		{
			#region Body

					if (paramValue == null)
					{
						return false;
					}
					// The English filter value is used for any language other than Chinese.
					String filterValue = this.FilterValueEn;
					if (languageType == LanguageType.Chinese)
					{
						filterValue = this.FilterValueCn;
					}
			else if (LanguageType.English == languageType)
					{
						filterValue = this.FilterValueEn;
					}
					if (ValueFilterType.Include == this.FilterType || ValueFilterType.OutCollection == this.FilterType)
					{
						//以“|”分隔多个值
						var splitResult = filterValue.Split(new Char[]{'|'}).ToList();
						if (ValueFilterType.Include == this.FilterType && splitResult.Contains(paramValue))
						{
							return true;
						}
						if (ValueFilterType.OutCollection == this.FilterType && !splitResult.Contains(paramValue))
						{
							return true;
						}
					}
			else if (ValueFilterType.Equal == this.FilterType || ValueFilterType.NotEqual == this.FilterType)
					{
						if (ValueFilterType.Equal == this.FilterType && filterValue == paramValue)
						{
							return true;
						}
						if (ValueFilterType.NotEqual == this.FilterType && filterValue != paramValue)
						{
							return true;
						}
					}
			else
					{
						//大小于比较时，都是数字
						double srcParamValueNumValue = 0;
						if (!double.TryParse(paramValue, out srcParamValueNumValue))
						{
							return false;
						}
						double filterValueNumValue = 0;
						if (!double.TryParse(filterValue, out filterValueNumValue))
						{
							return false;
						}
						if (ValueFilterType.MoreThan == this.FilterType && srcParamValueNumValue > filterValueNumValue)
						{
							return true;
						}
						if (ValueFilterType.MoreThanAndEqual == this.FilterType && srcParamValueNumValue >= filterValueNumValue)
						{
							return true;
						}
						if (ValueFilterType.LessThan == this.FilterType && srcParamValueNumValue < filterValueNumValue)
						{
							return true;
						}
						if (ValueFilterType.LessThanAndEqual == this.FilterType && srcParamValueNumValue <= filterValueNumValue)
						{
							return true;
						}
					}
					
					return false;
			#endregion
		}

		/// <summary>
		/// Returns the first entry in AllParams whose Name equals the destination alias for the
		/// language. It returns null for missing business data or for a language other than Chinese
		/// or English.
		/// </summary>
		protected ParamInformation GetBusinessParam(FileBusinessData businessData,LanguageType languageType)
		{
			#region Body

					if (businessData == null)
					{
						return null;
					}
					ParamInformation businessParam = null;
					if (languageType == LanguageType.Chinese)
					{
						businessParam = businessData.AllParams.FirstOrDefault(p => this.DestAliasCn == p.Name);
					}
			else if (LanguageType.English == languageType)
					{
						businessParam = businessData.AllParams.FirstOrDefault(p => this.DestAliasEn == p.Name);
					}
					return businessParam;
			#endregion
		}

		/// <summary>
		/// Loads the template's alias data on every call, then resolves the destination alias to a
		/// parameter id. Any language other than Chinese uses the English alias and the English
		/// alias language. Returns null when the alias has no id.
		/// </summary>
		protected ParamBase GetTemplateParam(TemplateBase template,LanguageType languageType)
		{
			#region Body

					AliasMapHelper.Instance.LoadTemplateAliasData(template);
					String name = this.DestAliasEn;
					WELRITO.DataMapService.LanguageType alLanguageType = WELRITO.DataMapService.LanguageType.English;
					if (languageType == LanguageType.Chinese)
					{
						name = this.DestAliasCn;
						alLanguageType = WELRITO.DataMapService.LanguageType.Chinese;
					}
					int? paramId = WELRITO.DataMapService.AliasMapHelper.Instance.GetParamId(name, alLanguageType, TemplateType.None, null, false);
					if (!paramId.HasValue)
					{
						return null;
					}
					return template.GetParamBase(paramId.Value, default(bool));
			#endregion
		}
	}

}
