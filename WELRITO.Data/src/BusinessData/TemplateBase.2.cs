/*
 * Describes a template: product and description metadata that is serialized to XML, plus a runtime
 * list of ParamStore objects that the lookup methods search by block, file key or parameter id.
 * Clone shares everything, SimpleClone copies the metadata into a template with no stores, and
 * DeepClone copies the metadata and deep-clones each store. Disposing a template disposes every
 * store, which in turn disposes its product files, and then sets the list to null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using G2CPS.GenFile;
using System.Xml.Serialization;
using WELRITO.Data.ProductDataService;
using DBService.DBData;

namespace WELRITO.Data.BusinessData
{
    public class TemplateBase : DisposeBase
    {
        public TemplateOperatePermission OperatePermission { get; set; }

        public TemplateOperateType OperateType { get; set; }

        public bool IsCreate { get; set; }

        /// <summary>
        ///Guid:RCDBItem.Name="RCDBItems"GUID
        /// </summary>
        public virtual String Guid { get; set; }
        public virtual String Description { get; set; }

        /// <summary>
        /// DataFileFormat Type(G2 IXSANIX...)
        /// </summary>
        public virtual String Product { get; set; }

        /// <summary>
        /// Capacp21 or Ixsanix project type
        /// </summary>
        [XmlIgnore]
        public virtual String Type { get; set; }

        [XmlIgnore]
        public virtual String SubType { get; set; }

        public virtual String ModelNumber { get; set; }
        public virtual String Name { get; set; }
        
        /// <summary>
        /// RCDBVersion
        /// </summary>
        public virtual String RcdbVersion { get; set; }
        public virtual String Frequence { get; set; }
        //增加时间
        public virtual DateTime  CreatedTime { get; set; }
        public virtual int  ProductId { get; set; }
        public virtual String SerialNumber { get; set; }
        [XmlIgnore]
        public List<ParamStore> ParamStores { get; set; }
        [XmlIgnore]
        public bool IsFromDefaultData { get; set; }

        /// <summary>
        /// Every construction makes a fresh Guid, but all three clone methods carry the source's
        /// Guid over, so a clone shares its identity. SerialNumber is not set here and stays null.
        /// </summary>
        public TemplateBase()
        {
            Guid = System.Guid.NewGuid().ToString();
            RcdbVersion = "V1.00.01.000";
            Product = "PDC760 UxB1";
            ModelNumber = "70P60000-1T0AADUxUxABC0NAA0DBVM0000000000-1Q6AACB1DWWWNAA0CCVAABBBAA000000-00000000";
            Frequence = "Ux";
            Name = String.Empty;
            Description = "";
            Type = ProductType.IXSANIX.ToString();
            CreatedTime = DateTime.Now;
            ProductId = 0;
            SubType = SubProductType.NONE.ToString();
            ParamStores = new List<ParamStore>();
            IsFromDefaultData = false;
        }

        #region 克隆
        /// <summary>
        /// This is a shallow copy, so the clone shares the same ParamStores list and store objects.
        /// </summary>
        public TemplateBase Clone()
        {
            return this.MemberwiseClone() as TemplateBase;
        }

        /// <summary>
        /// ParamStores stays empty, and IsCreate and IsFromDefaultData keep their false defaults.
        /// </summary>
        public TemplateBase SimpleClone()
        {
            TemplateBase newTemplate = new TemplateBase()
            {
                Description = this.Description,
                ModelNumber = this.ModelNumber,
                RcdbVersion = this.RcdbVersion,
                Frequence = this.Frequence,
                Name = this.Name,
                Product = this.Product,
                Type = this.Type,
                CreatedTime = this.CreatedTime,
                Guid = this.Guid,
                ProductId=this.ProductId,
                SerialNumber=this.SerialNumber,
                SubType=this.SubType,
                OperatePermission=this.OperatePermission,
                OperateType=this.OperateType
            };
            return newTemplate;
        }

        /// <summary>
        /// Copies the same fields as SimpleClone except SerialNumber, which stays null. It then
        /// deep-clones each store in order; each store's own ExportIsAPXMLFile picks its clone
        /// path. If a store's clone throws, the exception propagates and no template is returned.
        /// </summary>
        public TemplateBase DeepClone()
        {
            TemplateBase data = new TemplateBase();
            data.Description = this.Description;
            data.ModelNumber = this.ModelNumber;
            data.RcdbVersion = this.RcdbVersion;
            data.Frequence = this.Frequence;
            data.Name = this.Name;
            data.Product = this.Product;
            data.Type = this.Type;
            data.CreatedTime = this.CreatedTime;
            data.Guid = this.Guid;
            data.ProductId = this.ProductId;
            data.SubType = this.SubType;
            data.OperatePermission = this.OperatePermission;
            data.OperateType = this.OperateType;
            this.ParamStores.ForEach(x =>
            {
                data.ParamStores.Add(x.DeepClone());
            });
            return data;
        }
        #endregion

        public ParamStore FindParamStoreByBlock(int blockid)
        {
            if (ParamStores == null || ParamStores.Count <= 0)
            {
                return null;
            }
            // Returns the first store in list order that contains the block.
            ParamStore foundStore = ParamStores.FirstOrDefault(x => x.IsBlockIn(blockid));
            return foundStore;
        }

        public ParamStore FindParamStoreByFileId(int fileId)
        {
            if (ParamStores == null || ParamStores.Count <= 0)
            {
                return null;
            }
            // Compares Key ordinally with the decimal text of fileId. For example, fileId 12
            // matches Key "12" but not "012".
            ParamStore foundStore = ParamStores.FirstOrDefault(x => x.Key.Equals(fileId.ToString()));
            return foundStore;
        }

        /// <summary>
        /// 根据paramId 查询所在的 paramstore， ps:该方法查询的是可使用的参数。
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public ParamStore FindParamStoreByParamId(int paramId)
        {
            // Returns the first store in list order whose FindParamBasesFromStore result has a
            // parameter with this id, or null. ParamStores must not be null.
            ParamStore foundStore = null;
            foreach (var ps in ParamStores)
            {
                var paramBases = ps.FindParamBasesFromStore();
                if (paramBases.FirstOrDefault(x => x.Id == paramId) != null)
                {
                    foundStore = ps;
                    break;
                }
            }
            return foundStore;
        }

        /// <summary>
        /// Unlike the single-store lookup, this one returns every matching store in list order; the
        /// result may be empty but is never null.
        /// </summary>
        public List<ParamStore> FindParamStoresByParamId(int paramId)
        {
            List<ParamStore> foundStores = new List<ParamStore>();
            foreach (var ps in ParamStores)
            {
                var paramBases = ps.FindParamBasesFromStore();
                if (paramBases.FirstOrDefault(x => x.Id == paramId) != null)
                {
                    foundStores.Add(ps);
                }
            }
            return foundStores;
        }

        /// <summary>
        /// Stops at the first store that accepts the parameter, so later stores are never offered
        /// it.
        /// </summary>
        public bool ApplyNewParams(ParamBase p)
        {
            foreach (var v in ParamStores)
            {
                if (v.ApplyNewParams(p))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs only on explicit Dispose; each store then disposes its own product files before the
        /// list is dropped.
        /// </summary>
        protected override void DisposeManagedResource()
        {
            if (ParamStores != null && ParamStores.Count>0)
            {
                ParamStores.ForEach(x =>
                {
                    x.Dispose();
                });
                
            }
            ParamStores = null;
            Console.WriteLine("TemplateBase DisposeManagedResource");
        }
    }
}
