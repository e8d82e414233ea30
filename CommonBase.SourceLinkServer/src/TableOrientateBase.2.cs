/*
 * Abstract base for strategies that choose one table out of a source 2D table block. The block-ID
 * overload of GetSourceTable finds the block's 2D table in the template and returns null when it
 * has no tables. Otherwise it wraps those tables in a TableCollection and passes it to the
 * subclass overload. This overload does not itself check ParseDataRight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using System.Xml.Serialization;

namespace CommonBase.SourceLinkServer
{
    public abstract class TableOrientateBase : ITableOrientate
    {
        public abstract TableParam GetSourceTable(TemplateBase template, TableCollection sourceTableCollection, TableParam targetTable = null, RowItemParam targetRow = null);

        public abstract Dictionary<int, List<string>> GetAllOrientateParamValues(TableCollection tableCollection);

        public virtual TableParam GetSourceTable(TemplateBase template, int sourceBlockId, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetSourceTable Argument null!");
            }
            Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
            if (table2d == null)
            {
                throw new ErrorCodeException(1179649, "TableOrientateBase GetSourceTable error!");
            }
            //如果源二位表格对应的Table为空， 返回空
            if (!table2d.TableParams.Any())
            {
                return null;
            }
            // Takes a new list of the tables with ToList before handing it to the subclass.
            TableCollection tableCollection = new TableCollection(table2d, table2d.TableParams.ToList());
            return GetSourceTable(template, tableCollection, targetTable, targetRow);
        }

        public TableOrientateBase()
        {
            this.OrientateParamIds = new List<int>();
            this.ParseDataRight = false;
        }

        /// <summary>
        /// Returns the live list that subclasses append to in ParseData.
        /// </summary>
        public List<int> GetOrientateParamIds()
        {
            return this.OrientateParamIds;
        }


        /// <summary>
        /// Serialized as BlockItem elements; it stays null until assigned, and
        /// GetOrientateBlockItems returns it as is.
        /// </summary>
        [XmlArrayItem(ElementName = "BlockItem", Type = typeof(OrientateBlockItem))]
        public List<OrientateBlockItem> OrientateBlockItems { get; set; }

        public List<OrientateBlockItem> GetOrientateBlockItems()
        {
            return this.OrientateBlockItems;
        }

        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {
            
        }
        //ParseData成功后，应对所有有效字段赋值
        [XmlIgnore]
        protected List<int> OrientateParamIds { get; private set; }

        /// <summary>
        /// Subclasses store the link item here during ParseData.
        /// </summary>
        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }

        [XmlIgnore]
        protected bool ParseDataRight { get; set; }        
    }
}
