/*
 * Carries an integer id plus English and Chinese names and descriptions as a plain data object.
 * Each property reads and writes its own backing field with no checks, and the constructor gives
 * every field a starting value.
 */
namespace DBService.Common
{
    /// <summary>
    /// 基础的id name类
    /// </summary>
    public class IdNameBasicClass
    {
        /// <summary>
        /// These are the backing fields for the properties below. The setters store whatever is
        /// passed to them, null included.
        /// </summary>
        private int id;
        private string nameEn;
        private string nameCn;
        private string descriptionEn;
        private string descriptionCn;

        /// <summary>
        /// id
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// nameEn
        /// </summary>
        public string NameEn
        {
            get { return nameEn; }
            set { nameEn = value; }
        }

        /// <summary>
        /// nameCn
        /// </summary>
        public string NameCn
        {
            get { return nameCn; }
            set { nameCn = value; }
        }

        /// <summary>
        /// descriptionEn
        /// </summary>
        public string DescriptionEn
        {
            get { return descriptionEn; }
            set { descriptionEn = value; }
        }

        /// <summary>
        /// descriptionCn
        /// </summary>
        public string DescriptionCn
        {
            get { return descriptionCn; }
            set { descriptionCn = value; }
        }

        ///构造函数
        public IdNameBasicClass()
        {
            // Id starts at int.MinValue, not 0, so an instance whose Id was never set can be told
            // apart from one set to 0. The four strings start empty, not null.
            Id            = int.MinValue;
            NameEn        = string.Empty;
            NameCn        = string.Empty;
            DescriptionEn = string.Empty;
            DescriptionCn = string.Empty;
        }
    }
}
