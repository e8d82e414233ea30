/*
 * Provides one shared, lazily created instance whose single check decides whether a table
 * dependency item's link sources and key parameters can be used with a template. The check runs
 * its tests in order and stops at the first failure. Each failure logs an error that names the
 * item's block id and returns false. The link sources must be present, each must resolve to a
 * block, all resolved blocks must share one block type, and a table-id key parameter needs at
 * least one other parameter beside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Log4Net.LogBuilder;
using WELRITO.DataManager;

namespace WELRITO.DataValidationService
{
   public class ConfigValidHelper
    {
       /// <summary>
       /// Created on the first read of Instance and reused after that.
       /// </summary>
       private static ConfigValidHelper _instance = null;

       private static object _thisLock = new object();

       public static ConfigValidHelper Instance
       {
           get
           {
               // Double-checked locking: the outer test skips the lock once the instance exists,
               // and the inner test stops two threads that both passed the outer test from each
               // creating an instance.
               if (_instance == null)
               {
                   lock (_thisLock)
                   {
                       if (_instance == null)
                           _instance = new ConfigValidHelper();
                   }
               }
               return _instance;
           }
       }

       private ConfigValidHelper()
       {
       }

       /// <summary>
       /// 检查TableDependencyItem配置是否合法
       /// </summary>
       /// <param name="tableDependencyItem"></param>
       /// <param name="template"></param>
       /// <returns></returns>
       public bool CheckTableDependencyItemConfig(TableDependencyItem tableDependencyItem, List<LinkSource> linkSources, List<DependencyParam> keyParams, WELRITO.Data.BusinessData.TemplateBase template)
       {
           // An empty list fails the same way as null, so the lookups below always have at least
           // one source.
           if (linkSources == null || !linkSources.Any())
           {
               string msg = string.Format("TableDependencyItem {0} config linkSources is wrong!", tableDependencyItem.BlockId);
               LogBuilder.Logger.Error("AppliedImportData Error:" + msg);
               return false;
           }

           var linkBlocks=new List<WELRITO.Data.BlockData>();
           // Every source is resolved and null results are kept, so the next test can reject the
           // item if any block id is not found in the template.
           linkSources.ForEach(x =>
           {
               linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId, template));

           });
           if (linkBlocks.Any(x => x == null))
           {
               string msg = string.Format("TableDependencyItem {0} linkSources block is not found!", tableDependencyItem.BlockId);
               LogBuilder.Logger.Error("AppliedImportData Error:" + msg);
               return false;
           }

           // Example: sources whose blocks have types 1 and 1 pass, while types 1 and 2 give two
           // distinct values and fail.
           if (linkBlocks.Select(x => x.BlockType).Distinct().Count() > 1)
           {
               string msg = string.Format("TableDependencyItem {0} linkSources  type is wrong!", tableDependencyItem.BlockId);
               LogBuilder.Logger.Error("AppliedImportData Error:" + msg);
               return false;

           }
           // keyParams must not be null here. When any key parameter links by table id, the list
           // needs at least two entries, so a list holding only that key (count 1) fails.
           if (keyParams.FirstOrDefault(x => x.LinkType == LinkType.TableId && x.IsKeyParam) != null)
           {
               if (keyParams.Count <= 1)
               {
                   string msg = string.Format("TableDependencyItem {0} config less condition!", tableDependencyItem.BlockId);
                   LogBuilder.Logger.Error("AppliedImportData Error:" + msg);
                   return false;
               }
           }

           return true;

       }
    }
}
