/*
 * Holds one model-number link for the UI: the item it affects, its conditions and its
 * property-group links, starting in the newly created state. The id setters push the group id or
 * affected id down into every property-group link already in the list, and a default
 * property-group link copies this link's current values when it is created, so set the ids before
 * adding a default link or call the setters again afterwards.
 */
using System.Collections.Generic;
using System.Linq;

namespace DBService.DBData
{
    public class UiModelNumberLinkData : DbModelNumberLinkData
    {
        public UiModelNumberLinkData()
        {
            ModelNumberConditions = new List<ModelNumberCondition>();
            UiModelNumberPropertyGroupDatas = new List<UiModelNumberPropertyGroupLink>();
            CurrentState = ModelNumberDataState.IsNewCreated;
        }

        public enum LinkTypeEnum{CategoryType=1,PageType=2}
        public enum PropertyTypeEnum{Visible=0,PropertyName=1}
        public int AffectedId { get; set; }
        public int AffectedLinkType {get; set;}
        /// <summary>
        /// Fixed at the Visible value (0); there is no setter.
        /// </summary>
        public int PropertyType { get { return (int)PropertyTypeEnum.Visible; }}
        public List<UiModelNumberPropertyGroupLink> UiModelNumberPropertyGroupDatas { get; set; }
        public List<ModelNumberCondition> ModelNumberConditions { get; set; }
        public ModelNumberDataState CurrentState { get; set; }
        public int ModelNumberGroupId { get; set; }

        /// <summary>
        /// Links passed to AddDefaultModelNumberPropertyGroup after this call keep their own group
        /// id.
        /// </summary>
        public void SetGroupIdOfUiLink(int groupId)
        {
            ModelNumberGroupId = groupId;
            foreach (var modelNumberPropertyGroupData in UiModelNumberPropertyGroupDatas)
            {
                modelNumberPropertyGroupData.ModelNumberGroupId = groupId;
            }
        }

        public void SetAffectedId(int afftedId)
        {
            AffectedId = afftedId;
            foreach (var modelNumberPropertyGroupData in UiModelNumberPropertyGroupDatas)
            {
                modelNumberPropertyGroupData.AffectedId = afftedId;
            }
        }

        /// <summary>
        /// Returns the first property-group link, or null when the list is empty.
        /// </summary>
        public UiModelNumberPropertyGroupLink GetVisibleGroupLinkDataOfUiLink()
        {
            if (UiModelNumberPropertyGroupDatas.Any())
            {
                return UiModelNumberPropertyGroupDatas.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// A passed link is added unchanged; with no argument a new link is built from this link's
        /// current AffectedId, ModelNumberGroupId, AffectedLinkType and fixed PropertyType, with
        /// PropertyValue "0". For example, after SetAffectedId(5) the default link gets AffectedId
        /// 5.
        /// </summary>
        public void AddDefaultModelNumberPropertyGroup(UiModelNumberPropertyGroupLink uiModelNumberPropertyGroupData=null)
        {
            if (uiModelNumberPropertyGroupData != null)
            {
                UiModelNumberPropertyGroupDatas.Add(uiModelNumberPropertyGroupData);
            }
            else
            {
                var uiModelNumberPropertyGroupLinkData = new UiModelNumberPropertyGroupLink();
                uiModelNumberPropertyGroupLinkData.AffectedId = AffectedId;
                uiModelNumberPropertyGroupLinkData.ModelNumberGroupId = ModelNumberGroupId;
                uiModelNumberPropertyGroupLinkData.PropertyType = PropertyType;
                uiModelNumberPropertyGroupLinkData.LinkType = AffectedLinkType;
                uiModelNumberPropertyGroupLinkData.PropertyValue = "0";
                UiModelNumberPropertyGroupDatas.Add(uiModelNumberPropertyGroupLinkData);
            }
        }

        /// <summary>
        /// Null conditions are ignored rather than added.
        /// </summary>
        public void AddUiModelNumberCondition(ModelNumberCondition modelNumberCondition)
        {
            if (modelNumberCondition != null)
            {
                ModelNumberConditions.Add(modelNumberCondition);
            }
        }
    }

    public class UiModelNumberPropertyGroupLink
    {
        public int LinkId { get; set; }
        public int ModelNumberGroupId { get; set; }
        public int LinkType { get; set; }
        public int AffectedId { get; set; }
         public string PropertyValue { get; set; }
        public int PropertyType { get; set; }
    }
}
