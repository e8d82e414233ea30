/*
 * Single data row holding a current maximum id for params, blocks, products, files and pages.
 */
namespace DBService.Entities {
    using System;
    
    public class GlobalMaxIdEntity {
        public int global_id {
            get;
            set;
        }
        /// <summary>
        /// Each maximum is nullable, so callers must handle null before reading or incrementing it.
        /// </summary>
        public Nullable<int> param_max_id {
            get;
            set;
        }
        public Nullable<int> block_max_id {
            get;
            set;
        }
        public Nullable<int> product_max_id {
            get;
            set;
        }
        public Nullable<int> file_max_id {
            get;
            set;
        }
        public Nullable<int> page_max_id {
            get;
            set;
        }
    }
}
