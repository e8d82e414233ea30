/*
 * Carries the descriptive fields for one model number item: an optional subtype with Chinese and
 * English names, an optional series and an optional model, plus model_description and model_number
 * text. It has only flat values and no navigation properties. Public names such as
 * modelnumberdescription_id and subtype_namecn drop underscores that the field names keep, so code
 * that binds by name must use the property spellings.
 */
using System;

namespace DBService.Entities
{
    public class ModelNumberDescriptionEntity
    {
        private int model_number_description_Id;
        public int modelnumberdescription_id
        {
            get { return model_number_description_Id; }
            set { model_number_description_Id = value; }
        }
        private int model_number_item_Id;
        public int modelnumberitem_id
        {
            get { return model_number_item_Id; }
            set { model_number_item_Id = value; }
        }
        /// <summary>
        /// Nullable&lt;int&gt;, so a missing subtype, series or model is null rather than 0, unlike
        /// the required model_number_item_Id above.
        /// </summary>
        private Nullable<int> subType_Id;
        public Nullable<int> subtype_id
        {
            get { return subType_Id; }
            set { subType_Id = value; }
        }
        private string subTypeName_cn;
        public string subtype_namecn
        {
            get { return subTypeName_cn; }
            set { subTypeName_cn = value; }
        }
        private string subTypeName_en;
        public string subtype_nameen
        {
            get { return subTypeName_en; }
            set { subTypeName_en = value; }
        }
        private Nullable<int> series_Id;
        public Nullable<int> series_id
        {
            get { return series_Id; }
            set { series_Id = value; }
        }
        private string series_Name;
        public string series_name
        {
            get { return series_Name; }
            set { series_Name = value; }
        }
        private Nullable<int> model_Id;
        public Nullable<int> model_id
        {
            get { return model_Id; }
            set { model_Id = value; }
        }

        private string model_description_t;
        public string model_description
        {
            get { return model_description_t; }
            set { model_description_t = value; }
        }

        /// <summary>
        /// Stored as a string, and nothing here relates it to model_id.
        /// </summary>
        private string model_number_t;
        public string model_number
        {
            get { return model_number_t; }
            set { model_number_t = value; }
        }
    }
}
