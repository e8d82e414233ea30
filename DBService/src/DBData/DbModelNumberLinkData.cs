/*
 * Gathers the model-number data for one group and parameter: default and visibility links, two
 * range lists and the conditions. A new instance starts with empty lists and the IsNewCreated
 * state. SetGroupId keeps the group id of the held link objects in step with the holder's own, and
 * the Add methods stamp new blank links with the current ids.
 */
using System.Collections.Generic;
using System.Linq;
using XMLStudio.DBService.DAL.Entities;

namespace DBService.DBData
{
    public class DbModelNumberLinkData 
    {
        /// <summary>
        /// Lifecycle marker kept in CurrentState; this class itself only ever sets IsNewCreated.
        /// </summary>
        public enum ModelNumberDataState
        {
            IsStoraged,
            IsNewCreated,
            IsDeleted
        }

        public DbModelNumberLinkData()
        {
            this.ModelNumberRangeCns =  new List<DbModelNumberRangeGroupLink>();
            this.ModelNumberRangeIxsanix = new List<DbModelNumberRangeGroupLink>();
            this.ModelNumberConditions = new List<ModelNumberCondition>();
            this.DbModelNumberDefaultGroupDatas = new List<DbModelNumberDefaultGroupLink>();
            this.DbModelNumberVisibleGroupDatas = new List<DbModelNumberVisibleGroupLink>();
            this.CurrentState = ModelNumberDataState.IsNewCreated;
        }
        public int  ModelNumberGroupId { get; set; }
        public ModelNumberDataState  CurrentState { get; set; }
        public int  ParamId { get; set; }
        public List<DbModelNumberDefaultGroupLink> DbModelNumberDefaultGroupDatas { get; set; }
        public List<DbModelNumberVisibleGroupLink> DbModelNumberVisibleGroupDatas { get; set; }
        public List<DbModelNumberRangeGroupLink > ModelNumberRangeCns { get; set; }
        public List<DbModelNumberRangeGroupLink > ModelNumberRangeIxsanix { get; set; }
        public List<ModelNumberCondition > ModelNumberConditions { get; set; }

        /// <summary>
        /// Pushes the id into the default, visible and both range lists too, so links added before
        /// the group id was known receive it. ModelNumberConditions is left untouched.
        /// </summary>
        public void SetGroupId(int groupId)
        {
            ModelNumberGroupId = groupId;
            foreach (var dbModelNumberDefaultGroupData in DbModelNumberDefaultGroupDatas)
            {
                dbModelNumberDefaultGroupData.ModelNumberGroupId = groupId;
            }
            foreach (var dbModelNumberVisibleGroupData in DbModelNumberVisibleGroupDatas)
            {
                dbModelNumberVisibleGroupData.ModelNumberGroupId = groupId;
            }
            foreach (var modelNumberRangeCn in ModelNumberRangeCns)
            {
                modelNumberRangeCn.ModelNumberGroupId = groupId;
            }
            foreach (var modelNumberRangeEn in ModelNumberRangeIxsanix)
            {
                modelNumberRangeEn.ModelNumberGroupId = groupId;
            }
        }

        /// <summary>
        /// Returns the first visible link, or null when the list is empty; the default-link getter
        /// below follows the same rule.
        /// </summary>
        public DbModelNumberVisibleGroupLink GetVisibleGroupLinkData()
        {
            return DbModelNumberVisibleGroupDatas.Any() ? DbModelNumberVisibleGroupDatas.FirstOrDefault() : null;
        }

        public DbModelNumberDefaultGroupLink GetDefaultGroupLinkData()
        {
            return  DbModelNumberDefaultGroupDatas.Any() ? DbModelNumberDefaultGroupDatas.FirstOrDefault() : null;
        }

        /// <summary>
        /// A link that is passed in is added unchanged. Without one, a blank link gets the current
        /// ParamId and ModelNumberGroupId, so set those first or call SetGroupId afterwards.
        /// </summary>
        public void AddDefaultModelNumberDefaultGroup(DbModelNumberDefaultGroupLink dbModelNumberDefaultGroupLink = null)
        {
            if (dbModelNumberDefaultGroupLink != null)
            {
                this.DbModelNumberDefaultGroupDatas.Add(dbModelNumberDefaultGroupLink);
                return;
            }
            var db = new DbModelNumberDefaultGroupLink
                {
                    ParamId = this.ParamId,
                    ModelNumberGroupId = this.ModelNumberGroupId,
                };
            this.DbModelNumberDefaultGroupDatas.Add(db);
        }

        public void AddDefaultModelNumberVisibleGroup(DbModelNumberVisibleGroupLink dbModelNumberVisibleGroupLink = null )
        {
            if (dbModelNumberVisibleGroupLink != null)
            {
                this.DbModelNumberVisibleGroupDatas.Add(dbModelNumberVisibleGroupLink);
                return;
            }
            var db = new DbModelNumberVisibleGroupLink
            {
                ParamId = this.ParamId,
                ModelNumberGroupId = this.ModelNumberGroupId,
            };
            this.DbModelNumberVisibleGroupDatas.Add(db);
        }

        /// <summary>
        /// A null condition is ignored rather than added to the list.
        /// </summary>
        public void AddModelNumberCondition(ModelNumberCondition modelNumberCondition)
        {
            if (modelNumberCondition != null)
            {
                ModelNumberConditions.Add(modelNumberCondition);
            }
        }
     
    }
}
