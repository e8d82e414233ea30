/*
 * Describes a template: a generated Guid, product and model metadata, permission and operation
 * settings, and a list of ParamStore objects it owns. Lookup methods search ParamStores in list
 * order and return the first match, or, in FindParamStoresByParamId, every match. ApplyNewParams
 * forwards to each store until one accepts. DeepClone copies the metadata and calls DeepClone on
 * each store, so each store's ExportIsAPXMLFile decides how its files are copied. Disposal
 * disposes the stores and nulls the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Controls;

namespace WELRITO.Data.BusinessData
{
    public class TemplateBase : DisposeBase
    {
        /// <summary>
        /// Each instance gets a new Guid; the other fields get fixed defaults. Type and SubType are
        /// held as enum names in string form.
        /// </summary>
        public TemplateBase()
        {
            this.Guid = System.Guid.NewGuid().ToString();
            this.RcdbVersion = "V1.00.01.000";
            this.Product = "PDC760 UxB1";
            this.ModelNumber = "70P60000-1T0AADUxUxABC0NAA0DBVM0000000000-1Q6AACB1DWWWNAA0CCVAABBBAA000000-00000000";
            this.Frequence = "Ux";
            this.Name = string.Empty;
            this.Description = "";
            this.Type = ProductType.IXSANIX.ToString();
            this.CreatedTime = DateTime.Now;
            this.ProductId = 0;
            this.SubType = SubProductType.NONE.ToString();
            this.ParamStores = new List<ParamStore>();
            this.IsFromDefaultData = false;
        }
        /// <summary>
        /// Overrides the DisposeBase hook: disposes each owned ParamStore, which in turn disposes
        /// its files, then drops the list.
        /// </summary>
        protected override void DisposeManagedResource()
        {
            if (this.ParamStores != null && this.ParamStores.Count > 0)
            {
                this.ParamStores.ForEach(x => x.Dispose());
            }

            this.ParamStores = null;

            Console.WriteLine("TemplateBase DisposeManagedResource");
        }

        public TemplateOperatePermission OperatePermission { get; set; }

        public TemplateOperateType OperateType { get; set; }

        public bool IsCreate { get; set; }

        public virtual string Guid { get; set; }

        public virtual string Description { get; set; }

        public virtual string Product { get; set; }

        /// <summary>
        /// Type and SubType are left out of XML serialization, so they must be set again after the
        /// template is deserialized.
        /// </summary>
        [XmlIgnore] public virtual string Type { get; set; }

        [XmlIgnore] public virtual string SubType { get; set; }

        public virtual string ModelNumber { get; set; }
        public virtual string Name { get; set; }

        public virtual string RcdbVersion { get; set; }

        public virtual string Frequence { get; set; }

        public virtual DateTime CreatedTime { get; set; }

        public virtual int ProductId { get; set; }

        public virtual string SerialNumber { get; set; }

        [XmlIgnore]
        public List<ParamStore> ParamStores { get; set; }
        [XmlIgnore]
        public bool IsFromDefaultData { get; set; }

        /// <summary>
        /// Shallow copy: the result shares the same ParamStores list, so changes to the list show
        /// in both templates.
        /// </summary>
        public TemplateBase Clone()
        {
            return this.MemberwiseClone() as TemplateBase;
        }

        /// <summary>
        /// Metadata-only copy that keeps the source Guid, so both templates share one identity.
        /// ParamStores stays empty, and IsCreate and IsFromDefaultData keep their defaults.
        /// </summary>
        public TemplateBase SimpleClone()
        {
            var data = new TemplateBase();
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
            data.SerialNumber = this.SerialNumber;
            data.SubType = this.SubType;
            data.OperatePermission = OperatePermission;
            data.OperateType = OperateType;
            return data;
        }
        /// <summary>
        /// Copies the metadata, Guid included, then appends a deep copy of each store in its
        /// original order.
        /// </summary>
        public TemplateBase DeepClone()
        {
            var data = new TemplateBase();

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
            data.OperatePermission = OperatePermission;
            data.OperateType = OperateType;

            this.ParamStores.ForEach(x =>
            {
                data.ParamStores.Add(x.DeepClone());
            });

            return data;
        }

        /// <summary>
        /// Returns null for a null or empty list; otherwise returns the first store whose files
        /// contain the block.
        /// </summary>
        public ParamStore FindParamStoreByBlock(int blockid)
        {
            if (this.ParamStores == null || this.ParamStores.Count <= 0)
            {
                return null;
            }

            return this.ParamStores.FirstOrDefault(x => x.IsBlockIn(blockid));
        }

        /// <summary>
        /// Compares Key with the decimal text of fileId, so a key of "12" matches 12 but "012" does
        /// not.
        /// </summary>
        public ParamStore FindParamStoreByFileId(int fileId)
        {
            if (this.ParamStores == null || this.ParamStores.Count <= 0)
            {
                return null;
            }

            return this.ParamStores.FirstOrDefault(x => x.Key.Equals(fileId.ToString()));
        }

        /// <summary>
        /// Returns the first store whose FindParamBasesFromStore result contains a parameter with
        /// this Id, or null.
        /// </summary>
        public ParamStore FindParamStoreByParamId(int paramId)
        {
            ParamStore ps = null;

            foreach (var paramStore in ParamStores)
            {
                var paramBase = paramStore.FindParamBasesFromStore().FirstOrDefault(x => x.Id == paramId);
                if (paramBase != null)
                {
                    ps = paramStore;
                    break;
                }
            }

            return ps;
        }

        /// <summary>
        /// Each store appears at most once, even when several of its parameters share the Id; the
        /// order follows ParamStores.
        /// </summary>
        public List<ParamStore> FindParamStoresByParamId(int paramId)
        {
            List<ParamStore> psList = new List<ParamStore>();

            foreach (var paramStore in ParamStores)
            {
                var paramBase = paramStore.FindParamBasesFromStore().FirstOrDefault(x => x.Id == paramId);
                if (paramBase != null)
                {
                    psList.Add(paramStore);
                }
            }

            return psList;
        }

        /// <summary>
        /// Stops at the first store that accepts p, so stores after it are never offered the
        /// parameter.
        /// </summary>
        public bool ApplyNewParams(ParamBase p)
        {
            foreach (var paramStore in ParamStores)
            {
                if (paramStore.ApplyNewParams(p))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
