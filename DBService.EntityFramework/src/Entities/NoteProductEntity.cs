/*
 * Holds a note attached to a product, storing a name, detail_content and a time beside a
 * product_id and a virtual Product reference.
 */
using System;

namespace DBService.Entities
{
    public class NoteProductEntity
    {
        private int note_Id;
        public int note_id
        {
            get { return note_Id; }
            set { note_Id = value; }
        }

        /// <summary>
        /// Defaults to DateTime.MinValue when never assigned, because it is not nullable.
        /// </summary>
        private DateTime time_t;
        public DateTime time
        {
            get { return time_t; }
            set { time_t = value; }
        }

        private string name_t;
        public string name
        {
            get { return name_t; }
            set { name_t = value; }
        }

        private int product_Id;
        public int product_id
        {
            get { return product_Id; }
            set { product_Id = value; }
        }

        private string detail_content_t;
        public string detail_content
        {
            get { return detail_content_t; }
            set { detail_content_t = value; }
        }

        #region 扩展属性
        private ProductEntity Product_t;
        /// <summary>
        /// Virtual, so a derived type can supply it. It stays null until something assigns it.
        /// </summary>
        public virtual ProductEntity Product { get { return Product_t; } set { Product_t = value; } }

        #endregion
    }
}
