/*
 * Abstract base for strategies that choose a source block from parameter values. It starts with an
 * empty OrientateParamIds list and ParseDataRight set to false. Subclasses fill the list and set
 * the flag in their ParseData override, and their lookups check that flag.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    public abstract class BlockOrientateBase : IBlockOrientate
    {
        public abstract int? GetSourceBlockId(TemplateBase template, TableParam targetTable = null, RowItemParam targetRow = null);

        public abstract Dictionary<int, List<string>> GetAllOrientateParamValues(List<int> blockIds); 

        public BlockOrientateBase()
        {
            this.OrientateParamIds = new List<int>();
            this.ParseDataRight = false;
        }

        public OrientateType GetOrientateType()
        {
            return OrientateType.Param;
        }
        

        /// <summary>
        /// Hands back the live list rather than a copy, so IDs a subclass adds later are visible to
        /// the caller.
        /// </summary>
        public List<int> GetOrientateParamIds()
        {
            return this.OrientateParamIds;
        }

        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {
           
        }

        [XmlIgnore]
        protected List<int> OrientateParamIds { get; private set; }

        [XmlIgnore]
        protected bool ParseDataRight { get; set; }
    }
}
