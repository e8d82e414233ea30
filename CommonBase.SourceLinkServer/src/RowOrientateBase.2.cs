/*
 * Base for row orientations used with multiple tables. It holds the block items read from XML, the
 * parse flag and the ids of the parameters used to orient. Subclasses implement ParseData,
 * GetSourceRows and GetAllOrientateParamValues. GetSourceRow wraps GetSourceRows for a single row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 指定多表格模式时行定位
    /// </summary>
    public abstract class RowOrientateBase:IRowOrientate
    {
        /// <summary>
        /// The list must exist before a subclass's ParseData adds ids to it.
        /// </summary>
        public RowOrientateBase()
        {
            OrientateParamIds = new List<int>();
            ParseDataRight = false;
        }

        /// <summary>
        /// Serialized as repeated BlockItem elements.
        /// </summary>
        [XmlArrayItem(ElementName = "BlockItem", Type = typeof(OrientateBlockItem))]
        public List<OrientateBlockItem> OrientateBlockItems { get; set; }

        [XmlIgnore]
        protected List<int> OrientateParamIds { get; private set; }

        public abstract List<RowItemParam> GetSourceRows(TemplateBase template, RowCollection sourceRowCollection,
            RowCollection targetRowCollection = null);

        /// <summary>
        /// Builds collections around single tables and returns the first result of GetSourceRows,
        /// which can be null.
        /// </summary>
        public virtual RowItemParam GetSourceRow(TemplateBase template, TableParam sourceTable,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null || sourceTable == null)
            {
                throw new ArgumentNullException("GetSourceRow Argument null!");
            }
            // An empty source table returns null before GetSourceRows is reached.
            if (!sourceTable.RowParams.Any()) return null;
            
            RowCollection preRowCollection = null;
            // targetRow is used only when targetTable is also given.
            if (targetTable != null)
            {
                preRowCollection = new RowCollection(targetTable, null);
                if (targetRow != null)
                {
                    preRowCollection.Rows.Add(targetRow);
                }
            }
            // The source collection holds every row of the source table.
            RowCollection sourceRowCollection = new RowCollection(sourceTable, sourceTable.RowParams.ToList());
            List<RowItemParam> retList = GetSourceRows(template, sourceRowCollection, preRowCollection);
            return retList.FirstOrDefault();
        }
        public abstract Dictionary<int, List<string>> GetAllOrientateParamValues(RowCollection rowCollection);

        /// <summary>
        /// Does nothing here, so ParseDataRight stays false unless a subclass sets it.
        /// </summary>
        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {
        }

        /// <summary>
        /// Returns the list itself, so callers see ids added later by ParseData.
        /// </summary>
        public List<int> GetOrientateParamIds()
        {
            return OrientateParamIds;
        }

        public List<OrientateBlockItem> GetOrientateBlockItems()
        {
            return OrientateBlockItems;
        }

        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }

        /// <summary>
        /// Set by subclasses once ParseData succeeds. Their query methods check it first.
        /// </summary>
        [XmlIgnore]
        protected bool ParseDataRight { get; set; }
        
    }
}
