/*
 * Reports whether a table name is already used in another block that shares a name space with the
 * current block. CanAddTableParam picks the block list or lists holding the current block.
 * CheckHasDupicateTableName then fetches each other block of a list from the template through
 * BlockDataFactory, and HasExistName scans that block's table names. A true result means a clash
 * was found, not that adding is allowed. The singleton keeps the block lists as per-instance
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.Helpers.Lorbeno
{
    /// <summary>
    ///  联系人、群组、动态群组、动态分配的群组、分级分布区、分级分布区子组， 之间的表名不能重复
    /// </summary>
    public class LorbenoNameDupicateRelationRuleHelper
    {
        private static LorbenoNameDupicateRelationRuleHelper _instance;

        public static LorbenoNameDupicateRelationRuleHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LorbenoNameDupicateRelationRuleHelper();
                }
                return _instance;
            }
        }

        private LorbenoNameDupicateRelationRuleHelper()
        { 
        
        }

        /// <summary>
        /// Blocks in one list share a name space. 843 is in both the DRANONO and DMO lists, and 839 in
        /// both IXSANIX lists, so those two are checked against both.
        /// </summary>
        List<int> DRANONOBlockList = new List<int>() { 25, 843, 796 };
        List<int> DMOBlockList = new List<int>() { 24, 843 };
        List<int> DRANONOScanBlockList = new List<int>() { 584, 828 };
        List<int> IXSANIXZoneBlockList = new List<int>() { 7, 839 };
        List<int> ENSsubgroupBlockList = new List<int>() { 545, 839 };

        /// <summary>
        /// Blocks 843 and 839 each sit in two lists, so both lists are searched and a match in
        /// either gives true. Example: for block 843 the name is compared against blocks 25 and
        /// 796, then 24. A block id in no list returns false.
        /// </summary>
        public bool CanAddTableParam(TemplateBase curtemplate, string tablename, int curblkid)
        {
            if (curblkid == 843)
            {
                return
                    CheckHasDupicateTableName(DRANONOBlockList, curtemplate, tablename, curblkid)
                    || CheckHasDupicateTableName(DMOBlockList, curtemplate, tablename, curblkid);
            }

            if (curblkid == 839)
            {
                return
                  CheckHasDupicateTableName(IXSANIXZoneBlockList, curtemplate, tablename, curblkid)
                  || CheckHasDupicateTableName(ENSsubgroupBlockList, curtemplate, tablename, curblkid);
            }

            // 7 is found in the zone list and 545 in the subgroup list, so each of these ids
            // reaches exactly one list.
            if (curblkid == 7 || curblkid == 545)
            {
                if (IXSANIXZoneBlockList.Contains(curblkid))
                {
                    return CheckHasDupicateTableName(IXSANIXZoneBlockList, curtemplate, tablename, curblkid);
                }
                else if (ENSsubgroupBlockList.Contains(curblkid))
                {
                    return CheckHasDupicateTableName(ENSsubgroupBlockList, curtemplate, tablename, curblkid);
                }
            }
            else
            {
                // 25 and 796 match here, 24 reaches the DMO list, and 584 and 828 reach the scan
                // list; 843 was handled above.
                if (DRANONOBlockList.Contains(curblkid))
                {
                    return CheckHasDupicateTableName(DRANONOBlockList, curtemplate, tablename, curblkid);
                }
                else if (DMOBlockList.Contains(curblkid))
                {
                    return CheckHasDupicateTableName(DMOBlockList, curtemplate, tablename, curblkid);
                }
                else if (DRANONOScanBlockList.Contains(curblkid))
                {
                    return CheckHasDupicateTableName(DRANONOScanBlockList, curtemplate, tablename, curblkid);
                }
            }

            return false;
        }

        /// <summary>
        /// The current block is skipped so its own tables are not compared, and the search stops at
        /// the first block that holds the name.
        /// </summary>
        private bool CheckHasDupicateTableName(List<int> blocklist, TemplateBase curtemplate, string tablename, int curblkid)
        {
            foreach (int blkid in blocklist)
            {
                if (curblkid != blkid)
                {
                    var blockdata = BlockDataFactory.Instance.FindBlockData(blkid, curtemplate, false);

                    if (HasExistName(blockdata, tablename))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool HasExistName(WELRITO.Data.BlockData blockdata, string name)
        {
            // A missing block, or one without a 2D table, counts as holding no names; the name
            // comparison is ordinal and case-sensitive.
            if (blockdata == null || blockdata.Table2D == null) return false;

            foreach (var tableparam in blockdata.Table2D.TableParams)
            {
                if (tableparam.Name == name)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
