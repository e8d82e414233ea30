/*
 * An entity for a configuration row: an id, an integer key, an integer value and a text
 * description. Both key and value are int, so settings stored in this shape must be numeric.
 */
namespace DBService.Entities
{
    public class ConfigurationEntity
    {
        #region fields
        private int _configurationId;
        private int _key;
        private int _value;
        private string _description;
        #endregion

        #region properties
        public int configuration_id 
        {
            get => _configurationId;
            set => _configurationId = value;
        }
        public int key 
        {
            get => _key; 
            set => _key = value; 
        }
        public int value 
        {
            get => _value; 
            set => _value = value; 
        }
        public string description 
        {
            get => _description; 
            set => _description = value; 
        }
        #endregion
    }
}
