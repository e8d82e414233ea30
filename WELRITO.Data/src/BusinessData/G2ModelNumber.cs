/*
 * Holds a product's type names, display names and a version-to-model-number map. Enum names are
 * stored as strings, and ProductTypeParse turns such strings back into enum values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GenFile;

namespace WELRITO.Data.BusinessData
{
    public class G2ModelNumber
    {
        #region 属性
        public string ProductType { get; set; }
        public string SubProductType { get; set; }

        /// <summary>
        /// 型号列表
        /// </summary>
        public Dictionary<string, string> VersionModelNumberDic { get; set; }

        /// <summary>
        /// 型号种，显示给用户
        /// </summary>
        public string Model { get; set; }
        public string ModelEn { get; set; }
        #endregion

        #region 属性

        public string CurrentModelNumber { get; set; }
        #endregion

        public G2ModelNumber()
        {
        }

        /// <summary>
        /// The enums are stored through ToString. ProductTypeParse can parse those names back.
        /// </summary>
        public G2ModelNumber(ProductType type, SubProductType subType, string modelCn, string modelEn, string modelNumber,string version)
        {
            ProductType = type.ToString();
            SubProductType = subType.ToString();
            this.Model = modelCn;
            this.ModelEn = modelEn;
            // The map starts with exactly one entry. It is keyed by version, so more versions can
            // be added later under their own keys.
            VersionModelNumberDic = new Dictionary<string, string>() { { version, modelNumber } };
        }
    }

    public static class ProductTypeParse
    {
        /// <summary>
        /// Enum.TryParse is case-sensitive and accepts numeric strings even when no member has that
        /// value. On failure the result is IXSANIX.
        /// </summary>
        public static ProductType ProductTypeTryParse(string value)
        {
            ProductType result = ProductType.IXSANIX;
            // TryParse writes its default into result on failure, so the fallback is assigned
            // again here.
            if (!Enum.TryParse<ProductType>(value, out result))
                result = ProductType.IXSANIX;

            return result;
        }

        public static SubProductType SubProductTypeTryParse(string value)
        {
            SubProductType result = SubProductType.NONE;
            // The return value of TryParse is ignored. On failure, result holds whatever TryParse
            // leaves there, which is default(SubProductType).
            Enum.TryParse<SubProductType>(value, out result);

            return result;
        }
    }
}
