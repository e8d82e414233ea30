/*
 * Plain tree node: a parent link, child nodes, integer indexes and attached parameters, with no
 * behavior of its own.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class MenuRelationNode
    {
        public MenuRelationNode ParentNode { get; set; }
        public List<MenuRelationNode> ChildNodes { get; set; }
        public List<int> Indexs { get; set; }
        public List<ParamBase> paramBases { get; set; }
    }
}
