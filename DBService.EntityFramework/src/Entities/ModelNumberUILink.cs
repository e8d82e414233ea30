/*
 * Links a model number group to a related UI element by recording a link_type, the relatedUI_id, a
 * related_property_type and a property_value string. Every field is an independent pass-through
 * property with no references to other entities, and nothing here checks that the ids and type
 * codes agree.
 */
namespace DBService.Entities
{
    public class ModelNumberUILink
    {
            private int link_Id;
            public int link_id {
                get { return link_Id; }
                set { link_Id = value; }
            }
            private int group_Id;
            public int model_number_group_id {
                get { return group_Id; }
                set { group_Id = value; }
            }
            private int link_type_t;
            public int link_type {
                get { return link_type_t; }
                set { link_type_t = value; }
            }
            private int related_Id;
            public int relatedUI_id {
                get { return related_Id; }
                set { related_Id = value; }
            }

            private int related_property_type_t;

            public int related_property_type
            {
                get { return related_property_type_t; }
                set { related_property_type_t = value; }
            }


            /// <summary>
            /// The value is kept as text whatever related_property_type holds, and no conversion
            /// happens here.
            /// </summary>
            private string property_value_t;

            public string property_value
        {
            get { return property_value_t; }
            set { property_value_t = value; }
        }
    }
}
