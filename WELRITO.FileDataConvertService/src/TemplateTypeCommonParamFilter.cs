/*
 * Filters a parameter by the kind of template being filled rather than by any parameter value. The
 * template's Type and SubType strings are mapped to a TemplateType. The parameter is filtered when
 * that type fails the configured include, exclude, equal or not-equal condition. A null or
 * unrecognised template is never filtered.
 */
using String = System.String;
using Boolean = System.Boolean;
using Double = System.Double;
using Char = System.Char;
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
	public class TemplateTypeCommonParamFilter : CommonParamFilterBase
	{
		public String FilterTemplateType{get;set;}


		public TemplateTypeFilterType FilterType{get;set;}


		public override Boolean ParamBeFiltered(FileData fileData,FileBusinessData businessData,TemplateBase template,ParamData filterParam = default(ParamData))
		{
			#region Body
				
				
				
					//根据模板选择TemplateType
					TemplateType templateType = this.GetMapTemplateType(template);
					//没有匹配到模板类型就不过滤
					if (templateType == TemplateType.None)
					{
						return false;
					}
					return !this.IsMatchCondition(templateType);
			#endregion
		}

		/// <summary>
		/// Equal and NotEqual compare FilterTemplateType as one whole string. So with Equal, a list
		/// such as "A|B" never matches and every recognised template is filtered, while with
		/// NotEqual it always matches and every template is kept.
		/// </summary>
		private Boolean IsMatchCondition(TemplateType templateType)
		{
			#region Body

					if (templateType == TemplateType.None)
					{
						return false;
					}
					// FilterTemplateType holds enum names separated by "|", for example
					// "Qeu|Lorbeno"; names are compared exactly, with no trimming of spaces.
					if (TemplateTypeFilterType.Include == this.FilterType || TemplateTypeFilterType.OutCollection == this.FilterType)
					{
						//以“|”分隔多个值
						var splitResult = this.FilterTemplateType.Split(new Char[]{'|'}).ToList();
						if (TemplateTypeFilterType.Include == this.FilterType && splitResult.Contains(templateType.ToString()))
						{
							return true;
						}
						if (TemplateTypeFilterType.OutCollection == this.FilterType && !splitResult.Contains(templateType.ToString()))
						{
							return true;
						}
					}
			else if (TemplateTypeFilterType.Equal == this.FilterType || TemplateTypeFilterType.NotEqual == this.FilterType)
					{
						if (TemplateTypeFilterType.Equal == this.FilterType && this.FilterTemplateType == templateType.ToString())
						{
							return true;
						}
						if (TemplateTypeFilterType.NotEqual == this.FilterType && this.FilterTemplateType != templateType.ToString())
						{
							return true;
						}
					}
					
					
					return false;
			#endregion
		}

		/// <summary>
		/// Only IXSANIX/IXSANIX, IXSANIX/QEU and any Lorbeno template are recognised; all other type pairs map to
		/// NoType.
		/// </summary>
		private TemplateType GetMapTemplateType(TemplateBase template)
		{
			#region Body

					// Comparisons are exact and case-sensitive, and the pair checks run before the
					// Type-only check. A template with the paired Type but any other SubType
					// returns None.
					if (template == null)
					{
						return TemplateType.None;
					}
					if ("IXSANIX" == template.Type && "IXSANIX" == template.SubType)
					{
						return TemplateType.IXSANIX;
					}
					if ("IXSANIX" == template.Type && "QEU" == template.SubType)
					{
						return TemplateType.QEU;
					}
					if ("Lorbeno" == template.Type)
					{
						return TemplateType.Lorbeno;
					}
					return TemplateType.None;
			#endregion
		}
	}

}
