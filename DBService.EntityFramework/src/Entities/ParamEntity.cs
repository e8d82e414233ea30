/*
 * Central parameter definition. It holds flag ints, unit and alias text in en/cn pairs, default
 * values, display and length settings, and a modification time. Eleven navigation collections
 * connect it to blocks, default ranges, initiative and passivity links, model number group links,
 * multi-language links, notes, and other parameters. The parameter-to-parameter links appear
 * twice, once per end of a ParamParamLinkEntity. Every collection starts empty in the constructor.
 * Entity Framework can therefore fill or extend it, and code can call Add on a freshly built
 * parameter before it has been saved.
 */
using System;
using System.Collections.Generic;

namespace DBService.Entities
{
    public class ParamEntity
    {
        /// <summary>
        /// Gives each of the eleven collections an empty HashSet, so iterating or adding never
        /// meets null on a new object. Duplicate references to the same link object are ignored by
        /// the set.
        /// </summary>
        public ParamEntity()
        {
            this.BlockParamLinks = new HashSet<BlockParamLinkEntity>();
            this.DefaultRangeValues = new HashSet<DefaultRangeValueEntity>();
            this.LinkInitiativeParams = new HashSet<LinkInitiativeParamEntity>();
            this.LinkPassivityParams = new HashSet<LinkPassivityParamEntity>();
            this.ModelNumberDefaultGroupLinks = new HashSet<ModelNumberDefaultGroupLinkEntity>();
            this.ModelNumberRangeGroupLinks = new HashSet<ModelNumberRangeGroupLinkEntity>();
            this.ModelNumberVisibleGroupLinks = new HashSet<ModelNumberVisibleGroupLinkEntity>();
            this.MultiLanguageLinks = new HashSet<MultiLanguageLinkEntity>();
            this.NoteParams = new HashSet<NoteParamEntity>();
            this.ParamParamLinkChilds = new HashSet<ParamParamLinkEntity>();
            this.ParamParamLinkParents = new HashSet<ParamParamLinkEntity>();
        }
    
        public int param_id { get; set; }
        /// <summary>
        /// A second integer identifier kept apart from param_id. Nothing here keeps the two in
        /// step.
        /// </summary>
        public int id { get; set; }
        public int delete_flag { get; set; }
        public int use_default_value_write_flag { get; set; }
        public int can_repeat_flag { get; set; }
        public int bit_flag { get; set; }
        public int identity_flag { get; set; }
        public int range_sort_type { get; set; }
        public string param_unit { get; set; }
        public string param_unit_cn { get; set; }
        public int len { get; set; }
        public int data_unit_type { get; set; }
        public string alias_en { get; set; }
        public string alias_cn { get; set; }
        public string default_value_en { get; set; }
        public string default_value_cn { get; set; }
        public int visible { get; set; }
        public string description { get; set; }
        public string description_en { get; set; }
        public int business_description { get; set; }
        public int duplication_flag { get; set; }
        public int paramType { get; set; }
        public string param_name { get; set; }
        /// <summary>
        /// Unlike the plain int fields, these three may hold null, so readers must check HasValue
        /// before using the number.
        /// </summary>
        public Nullable<int> ui_type { get; set; }
        public Nullable<int> min_value { get; set; }
        public Nullable<int> has_long_opt { get; set; }
        public int canbenull { get; set; }
        /// <summary>
        /// A non-nullable DateTime. If never assigned, it holds DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime modifytime { get; set; }
    
        /// <summary>
        /// Virtual, so Entity Framework can override them with proxies that load related rows on
        /// first access.
        /// </summary>
        public virtual ICollection<BlockParamLinkEntity> BlockParamLinks { get; set; }
        public virtual ICollection<DefaultRangeValueEntity> DefaultRangeValues { get; set; }
        public virtual ICollection<LinkInitiativeParamEntity> LinkInitiativeParams { get; set; }
        public virtual ICollection<LinkPassivityParamEntity> LinkPassivityParams { get; set; }
        public virtual ICollection<ModelNumberDefaultGroupLinkEntity> ModelNumberDefaultGroupLinks { get; set; }
        public virtual ICollection<ModelNumberRangeGroupLinkEntity> ModelNumberRangeGroupLinks { get; set; }
        public virtual ICollection<ModelNumberVisibleGroupLinkEntity> ModelNumberVisibleGroupLinks { get; set; }
        public virtual ICollection<MultiLanguageLinkEntity> MultiLanguageLinks { get; set; }
        public virtual ICollection<NoteParamEntity> NoteParams { get; set; }
        /// <summary>
        /// Both collections hold ParamParamLinkEntity rows, one for each end of a link, so one
        /// parameter can be a parent in some links and a child in others.
        /// </summary>
        public virtual ICollection<ParamParamLinkEntity> ParamParamLinkChilds { get; set; }
        public virtual ICollection<ParamParamLinkEntity> ParamParamLinkParents { get; set; }
    }
}
