/*
 * Holds two observable string lists, product types and model types, that start empty and can be
 * swapped out whole through their setters.
 */
namespace DBService.Services
{
    public class ModelNumberRuleTypeInfo
    {
        /// <summary>
        /// Initialized here, so the getter returns null only if a caller assigns null.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<string> _producttypelist = new System.Collections.ObjectModel.ObservableCollection<string>();
        public System.Collections.ObjectModel.ObservableCollection<string> ProductTypeList
        {
            set
            {
                // Assigning a new collection swaps the instance without notifying anyone, so
                // handlers attached to the old list stop seeing changes.
                this._producttypelist = value;
            }
            get
            {
                return this._producttypelist;
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<string> _modeltypelist = new System.Collections.ObjectModel.ObservableCollection<string>();
        public System.Collections.ObjectModel.ObservableCollection<string> ModelTypeList
        {
            set
            {
                this._modeltypelist = value;
            }
            get
            {
                return this._modeltypelist;
            }
        }
    }
}
