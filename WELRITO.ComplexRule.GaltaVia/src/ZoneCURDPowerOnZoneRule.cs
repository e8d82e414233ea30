/*
 * Offers the zones of a 2D table as choices for a power-on zone param, with "65535" meaning none.
 * The zone list maps each zone's table index, as a string, to its name. Indexes 0–5 and empty
 * names are left out. For certain model numbers, when the initiative value is "2", names
 * containing the localized "Digital" text are dropped. When zones are deleted or moved, the param
 * is matched by its shown zone name: it falls back to the none value if its zone was deleted, or
 * is moved to the zone's new index if it still exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class ZoneCURDPowerOnZoneRule : ComlpexRuleBase
    {
        private const string DefaultValue = "65535";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.XCMP_XNRT;
        }
        public override int GetLinkType() => 2505;

        /// <summary>
        /// Value-change events always use pattern 0.
        /// </summary>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            RulePattern = 0;
        }

        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            RulePattern = 0;
            // Table events switch to pattern 1 whenever either the relation or the event args is
            // present.
            if (relation != null || e != null)
            {
                RulePattern = 1;
            }
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
            TemplateBase? template = null)
        {
            return null;
        }


        /// <summary>
        /// Table indexes in this set are never offered as zones.
        /// </summary>
        private HashSet<int> HiddenZpneIdx = new HashSet<int> { 0, 1, 2, 3, 4, 5 };

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase? template = null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any())
            {
                return null;
            }

            // Zones come from the first initiative param's block, and the index 1 initiative param
            // and index 0 passivity param are matched by id.
            var dictionary = GetDictionary(relation.InitiativeParamCollection[0].BlockId, relation, template);

	        var initiativeParamBase = initiativeParamBases.FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
	        var passivityParamBase = passivityParamBases.FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
			// The check reads fixed character positions 17–18 and 38–40 of the model number
			// together with the initiative value.
			if (template.ModelNumber[17] == 'U' && template.ModelNumber[18] == '1'
				&& template.ModelNumber[38] == '0' && template.ModelNumber[39] == '3' && template.ModelNumber[40] == '1'
				&& initiativeParamBase.Value == "2")
			{
				List<string> _remove = new List<string>();
				// Keys are collected first and removed afterwards, because removing from a
				// Dictionary while enumerating it throws.
				foreach (var item in dictionary)
				{
					if (item.Value.Contains(DotNet.Language.LanguagePackage.FindKey("Digital")))
						_remove.Add(item.Key);
				}
				foreach (var item in _remove)
				{
					dictionary.Remove(item);
				}
			}
			SetParamBaseRange(relation, dictionary, template, args);

            return passivityParamBases;
        }

        private void SetParamBaseRange(ComplexLink relation, Dictionary<string, string> zoneList, TemplateBase template, BaseSourceArgs args)
        {
            var blockId = relation.PassivityParamCollection[0].BlockId;
            var paramId = relation.PassivityParamCollection[0].ParamId;
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
            var paramBase = block.GetAllBasicParams().FirstOrDefault(pm => pm.Id == paramId);

            SetRange(paramBase, zoneList, args);
        }


        private void SetRange(ParamBase pb, Dictionary<string, string> dic, BaseSourceArgs args)
        {
            // After a single table delete, a param showing the deleted zone gets the none value
            // and then falls through to the range reset at the end. Otherwise the shown name is
            // read before the range is replaced and is then mapped to its key in the new list.
            if (args is DeleteTableArgs)
            {
                if ((args as DeleteTableArgs).DeletedTable.Name.Equals(pb.UiValue))
                {
                    //赋值动作。
                    pb.SetRamValue(DefaultValue);
                }
                else
                {
                    var uiValue = pb.UiValue;
                    pb.SetUiType(ParamUiType.ComboBox);
                    pb.SetRange(dic);
                    
                    var zoneName = pb.UiValue;
                    pb.SetRamValue(dic.FirstOrDefault(x => x.Value == uiValue).Key);
                    return;
                }
            }
            else if (args is BatchDeleteTableArgs)
            {
                var list = (args as BatchDeleteTableArgs).DeletedTables;
				var table = list.FirstOrDefault(table => table.Name.Equals(pb.UiValue));
				if (table != null)
				{
					pb.SetRamValue(DefaultValue);
				}
				else
				{
					// The name is read before SetRange and then mapped to the zone's new position. An
					// empty key means the name was not found, and the stored value stays unchanged.
					var uiValue = pb.UiValue;
					pb.SetUiType(ParamUiType.ComboBox);
					pb.SetRange(dic);
					var item = dic.FirstOrDefault(x => x.Value == uiValue);
					if (!string.IsNullOrEmpty(item.Key))
					{
						pb.SetRamValue(item.Key);
					}
					return;
				}
            }
            else if (args is Table2DMoveArgs)
            {
                // After a move, the key is taken from the zone name the param currently shows, and
                // it is left unchanged if that name is no longer present.
                var item = dic.FirstOrDefault(item => item.Value == pb.UiValue);
                if (!string.IsNullOrEmpty(item.Key))
                {
                    pb.SetRamValue(item.Key);
                }
            }
            
            // Every path that does not return early ends by showing the current zone list as a
            // combo box.
            pb.SetUiType(ParamUiType.ComboBox);
            pb.SetRange(dic);
        }

        private Dictionary<string, string> GetDictionary(int blockId, ComplexLink relation, TemplateBase template)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // The none entry is added first, so it always heads the list.
            dictionary.Add(DefaultValue, DotNet.Language.LanguagePackage.FindKey("None"));

            var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (block != null && block.Table2D != null)
            {
                if (block.Table2D.TableParams != null)
                {
                    for (int i = 0; i < block.Table2D.TableParams.Count; i++)
                    {
                        var name = block.Table2D.TableParams[i].Name;
                        // For example, six tables named A–F at indexes 0–5 and a seventh named
                        // "Zone7" give {"65535": none text, "6": "Zone7"}.
                        if (!string.IsNullOrEmpty(name) && !dictionary.ContainsKey(i.ToString()) && !HiddenZpneIdx.Contains(i))
                        {
                            dictionary.Add(i.ToString(), name);
                        }
                    }
                }
            }
            return dictionary;
        }
    }
}
