/*
 * Keeps tables of favourite (shortcut) rows in step with the data they point to: convention
 * channels, trunking sub-group contacts, public phone contacts and MPTT contacts. The entry point
 * reads the update source from the event args. On first load (null args) and when a favourite
 * table is added, it initializes rows, filling each row's display ranges from the source blocks
 * without removing any row. On the other listed sources it runs a full update pass, which
 * re-resolves each row by its stored IDs, removes rows whose target is gone and adds a default row
 * back to any table left empty. Every parameter is located by its Index in the relation's
 * initiative (source) and passivity (favourite) collections, so all methods depend on those
 * indices staying fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;
using WELRITO.Data.Language;
using WELRITO.Data.DialService;

namespace WELRITO.ComplexRule
{
     /// <summary>
     /// 组1中编辑类别（快捷方式）为常规频道,更新通道列表、呼叫ID、呼叫组ID、呼叫者ID
     /// </summary>
     public class UpdateAndInit_FavouriteFolderList : ComlpexRuleBase
     {
          /// <summary>
          /// Returns a fixed link type constant for this rule.
          /// </summary>
          public override int GetLinkType()
          {
               return 0x811;
          }

          /// <summary>
          /// Ties this rule to one fixed product type enum value.
          /// </summary>
          public override LinkProductType GetProdcutType()
          {
               return LinkProductType.GT800G2;
          }

          /// <summary>
          /// 为和前版本兼容处理序列号问题
          /// </summary>
          public override void SetSerialNumber()
          {
               SerialNumber = 1;
          }

          /// <summary>
          /// Dispatches on args.Source and always returns null, so its whole effect is the in-place
          /// change to the favourite tables. Passivity Index 0 names the block whose Table2D holds
          /// the favourite tables, and also the category column of each row. Initiative Index 14
          /// names a block whose AddList or Load event also triggers the full update pass.
          /// </summary>
          protected override ICollection<ParamBase> AppliedPassivityParamRule(
               ICollection<ParamBase> initiativeParamBases,
               ICollection<ParamBase> passivityParamBases,
               ComplexLink relation,
               BaseSourceArgs args,
               TemplateBase template = null)            
          {
               // Any null or empty input collection ends the rule with no change. Later lookups
               // assume the passivity and initiative collections hold every Index they ask for.
               if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                   !initiativeParamBases.Any() ||
                   !passivityParamBases.Any() || relation.PassivityParamCollection == null ||
                   !relation.PassivityParamCollection.Any())
                    return null;
               // Set by the branches that need the full update pass, which then runs once at the
               // end rather than inside each branch.
               bool isTrue = false;
               // The branches below assume this Index 0 entry exists, because its BlockId and
               // ParamId are read without a check.
               PassivityParam ListConfigTablePP = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
               //首次加载,涉及到列表默认项的数据初始化
               if (args == null)
               {
                    // Turns off custom batch add on every favourite table before the rows are
                    // initialized.
                    SetCustomCanBatchAdd(relation, template);

                    // A missing block or a missing table list ends the first load with nothing
                    // initialized.
                    BlockData Blockdata = BlockDataFactory.Instance.FindBlockData(ListConfigTablePP.BlockId, template, false);
                    if (Blockdata == null || Blockdata.Table2D.TableParams == null)
                        return null;
                    foreach (TableParam Favouritetable in Blockdata.Table2D.TableParams)
                    {
                        // Initialization only fills display ranges and never removes rows, so
                        // first load keeps every stored row even when its target no longer exists.
                        Init_FavouriteFolderList(Favouritetable, relation, args, template);
                    }
                    // Returns before the full update pass, so rows with stale targets stay until a
                    // later event triggers one.
                    return null;
               }
               if (args.Source == UpdateSource.AddList)
               {
                    // Expects these args to be BatchAddRowArgs, whose CurrentTable is the table
                    // that received the new rows.
                    var pargs = args as BatchAddRowArgs;

                    if (args.GetBlockId() == ListConfigTablePP.BlockId)
                    {
                         // The added row's IDs are filled in before the full pass runs. The pass
                         // matches convention rows by group ID and trunk rows by virtual ID, and
                         // it removes any row that does not match.
                         UpdateFavouriteListId(pargs, relation, template);
                         isTrue = true;
                    }
                    else if (args.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14).BlockId)//当MPTT个数改变，会影响快捷方式
                    {
                         // A change in the initiative Index 14 block needs only the full pass,
                         // with no ID filling.
                         isTrue = true;
                    }
               }
               else if (args.Source == UpdateSource.AddTable)
               {
                    // Expects AddTableArgs; its AddTable is the newly added favourite table.
                    var pargs = args as AddTableArgs;
                    //编辑子组
                    if (args.GetBlockId() == ListConfigTablePP.BlockId) //编辑子组
                    {
                         // For an added favourite table, batch add is turned off on all tables,
                         // the new table's first row is reset to defaults, and then the whole new
                         // table is initialized. The full update pass does not run for this
                         // source.
                         SetCustomCanBatchAdd(relation, template);
                         //初始化列表默认项
                         resetRowData(pargs.AddTable.RowParams.FirstOrDefault(), relation, template);
                         Init_FavouriteFolderList(pargs.AddTable, relation, args, template);
                    }                     
               }
               else if (args.Source == UpdateSource.Load)
               {
                    // On Load, only the initiative Index 14 block triggers the full pass; loads of
                    // other blocks change nothing here.
                    if (args.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14).BlockId)//当MPTT个数改变，会影响快捷方式
                    {
                         isTrue = true;
                    }
               }
               else if (args.Source == UpdateSource.MoveTableRow || args.Source == UpdateSource.MoveRow || args.Source == UpdateSource.RemoveRow || args.Source == UpdateSource.RemoveTable || args.Source == UpdateSource.Reset || args.Source == UpdateSource.SaveProgram
               || args.Source == UpdateSource.ToggleChannel || args.Source == UpdateSource.ToggleZones  || args.Source == UpdateSource.UpdateList )
               {
                    // Each of these sources triggers the full pass whatever block it names.
                    isTrue = true;
               }
               // A source not listed above leaves isTrue false, and the rule then changes nothing.
               if (isTrue)
               {
                    Update_FavouriteFolderList(relation, args, template);
               }
               return null;
          }
          /// <summary>
          /// Resets one favourite row to the default category and points it at the first convention
          /// row whose initiative Index 22 flag is "0". Passivity Indices 1, 2 and 3 are the row's
          /// type, channel position and contact group ID columns. A null row is ignored.
          /// </summary>
          private void resetRowData(RowItemParam row, ComplexLink relation, TemplateBase template)
          {
               if(row == null)
               {
                    return;
               }
                    
               
               var FavouriteFolderListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
               var FavouriteGroupListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
               var PassivityFavouriteContactConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
               // These lookups assume the row carries all three passivity params; nothing below
               // checks them for null.
               var passivity1 = row.GetParamByParamId(FavouriteFolderListConfig.ParamId);
               var passivity2 = row.GetParamByParamId(FavouriteGroupListConfig.ParamId);
               var passivity3 = row.GetParamByParamId(PassivityFavouriteContactConfig.ParamId);

               // The convention source block is found through initiative Index 2. The category
               // default below comes from DefaultValueCn when LanguageSetting.CurrentLanguage is
               // 0, and from DefaultValueEn otherwise.
               var ConventionChannelIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
               var ConventionGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
               var ConventionContactConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 22);
               //更改常规快捷
               var Block1 = BlockDataFactory.Instance.FindBlockData(ConventionChannelIdConfig.BlockId, template, false);
               //设定类别（快捷方式）
               passivity1.SetRamValue(LanguageSetting.CurrentLanguage == 0 ? passivity1.DefaultValueCn : passivity1.DefaultValueEn, false);
               //更改Id信息
               var conventionInfo = Block1.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(ConventionContactConfig.ParamId).Value == "0");
               // The category is already set before this check, so when no row is flagged "0" the
               // row keeps its new category but its old position and contact values.
               if (conventionInfo == null)
                    return;
               // The position is stored as text. Example: if the flags of rows 0 to 2 are "1", "0"
               // and "0", row 1 is picked, passivity Index 2 becomes "1" and passivity Index 3
               // gets row 1's Index 3 group ID.
               passivity2.SetRamValue(Block1.Table.RowParams.IndexOf(conventionInfo).ToString());               
               passivity3.SetRamValue(conventionInfo.GetParamByParamId(ConventionGroupIdConfig.ParamId).Value, false);
          }
          
          /// <summary>
          /// 设置列表是否允许续批
          /// </summary>
          /// <param name="relation"></param>
          /// <param name="template"></param>
          private void SetCustomCanBatchAdd(ComplexLink relation, TemplateBase template)
          {
               var ListConfigTablePP = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
               BlockData Blockdata = BlockDataFactory.Instance.FindBlockData(ListConfigTablePP.BlockId, template, false);
               // This lookup checks Table2D itself for null before reading its tables.
               if (Blockdata == null || Blockdata.Table2D == null)
                    return;
               // The flag is cleared on every table in the block, not only on the table being
               // edited.
               foreach (TableParam Favouritetable in Blockdata.Table2D.TableParams)
               {
                    Favouritetable.CanCustomBatchAdd = false;
               }
          }     
         /// <summary>
         /// 查看批量情况，类型为信道时，获取
         /// </summary>
         /// <param name="batchAddRowArgs"></param>
         /// <param name="relation"></param>
         /// <param name="template"></param>
          private void UpdateFavouriteListId(BatchAddRowArgs batchAddRowArgs, ComplexLink relation, TemplateBase template)
          {
               // Passivity Index 0 is the category column that separates convention, trunk, public
               // phone and MPTT rows.
               var FavouriteFolderListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
               // Batch add appends rows, so the last row of CurrentTable is taken as the row just
               // added.
               RowItemParam FavouriteRow = batchAddRowArgs.CurrentTable.RowParams.LastOrDefault();
               var passivity1 = FavouriteRow.GetParamByParamId(FavouriteFolderListConfig.ParamId);//类别         
               // Only convention and trunk rows get IDs filled in here; public phone and MPTT rows
               // keep their stored contact values.
               if (passivity1.Value.Equals(((int)FavouriteFolderListEnum.Convention).ToString())) //常规频道
               {
                    UpdateConventionId(FavouriteRow, relation, template);
               }
               else if (passivity1.Value.Equals(((int)FavouriteFolderListEnum.Trunk).ToString())) //集群
               {
                    UpdateTrunkId(FavouriteRow, relation, template);
               }
          }

         /// <summary>
         /// 查看批量情况，当频道为信道时获取
         /// </summary>
         /// <param name="FavouriteRow"></param>
         /// <param name="relation"></param>
         /// <param name="template"></param>
          private void UpdateConventionId(RowItemParam FavouriteRow, ComplexLink relation, TemplateBase template)
          {
               // Fills the contact column (passivity Index 3) of a convention row from the channel
               // it selects. The channel list column (passivity Index 2) holds a row position in
               // the source block. The convention type column (passivity Index 1) chooses which
               // block and group ID column to read: initiative Indices 2 and 3 for digital, 4 and
               // 5 for analog, and 6 and 7 for XPT.
               var FavouriteFolderListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
               var FavouriteGroupListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
               var PassivityFavouriteContactConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);


               var passivity1 = FavouriteRow.GetParamByParamId(FavouriteFolderListConfig.ParamId);//信道通信类别
               var FavouriteGroupListPP = FavouriteRow.GetParamByParamId(FavouriteGroupListConfig.ParamId);//信道列表

               var FavouriteGroupListValue = FavouriteGroupListPP.Value;//从信道列表值
               var FavouriteContactPP = FavouriteRow.GetParamByParamId(PassivityFavouriteContactConfig.ParamId);//联系人值


               int ConventionChannelId = 0;
               // A non-numeric position leaves the row unchanged. Example: value "3" reads the row
               // at position 3 of the chosen block and copies its group ID into passivity Index 3.
               // The position must be within that block's rows.
               if (!int.TryParse(FavouriteGroupListValue, out ConventionChannelId))
                    return;
               //根据类别类型判断获取的值
               if (passivity1.Value.Equals(((int)ConventionType.DigitalConvention).ToString()))//数字常规频道
               {
                    var DigitalIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
                    var DigitalGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
                    
                    var ConventionBlock = BlockDataFactory.Instance.FindBlockData(DigitalIdConfig.BlockId, template, false);
                    //数字信道DeviceId通信组列表
                    var targetConventionRow = ConventionBlock.Table.RowParams[ConventionChannelId];//选中的该信道的信息
                    var DigitalGroupIdPP = targetConventionRow.GetParamByParamId(DigitalGroupIdConfig.ParamId);//通信组ID
                    // If the source row lacks the group ID param, the contact stays as it was.
                    if (DigitalGroupIdPP == null)
                         return;
                    FavouriteContactPP.SetRamValue(DigitalGroupIdPP.Value, false);
                 
               }
               // The three type checks are separate ifs. A type that matches none of them, such as
               // None, leaves the row untouched.
               if (passivity1.Value.Equals(((int)ConventionType.AnalogConvention).ToString()))//模拟常规频道
               {
                    var AnalogIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
                    var AnalogGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
                    var ConventionBlock = BlockDataFactory.Instance.FindBlockData(AnalogIdConfig.BlockId, template, false);

                    //更改Id信息
                    var targetConventionRow = ConventionBlock.Table.RowParams[ConventionChannelId];
                    var AnalogGroupIdPP = targetConventionRow.GetParamByParamId(AnalogGroupIdConfig.ParamId);
                    if (AnalogGroupIdPP == null)
                         return;
                    FavouriteContactPP.SetRamValue(AnalogGroupIdPP.Value, false);
                 
               }
               if (passivity1.Value.Equals(((int)ConventionType.XptConvention).ToString()))//XPT常规频道;
               {
                    var XPTIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
                    var XPTGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
                    var ConventionBlock = BlockDataFactory.Instance.FindBlockData(XPTIdConfig.BlockId, template, false);

                    //更改Id信息（之前选择的信道信息）
                    var targetConventionRow = ConventionBlock.Table.RowParams[ConventionChannelId];
                    var XptGroupIdPP = targetConventionRow.GetParamByParamId(XPTGroupIdConfig.ParamId);
                    if (XptGroupIdPP == null)
                         return;
                    FavouriteContactPP.SetRamValue(XptGroupIdPP.Value, false);
               }
          }
          /// <summary>
          /// Fills the real sub-group index and the contact virtual ID of a newly added trunk row.
          /// Passivity Index 1 holds the position of a sub-group table in the Table2D of the
          /// initiative Index 8 block. Passivity Index 2 holds the row position inside that
          /// sub-group. The local names listIndex and table2Dindex hold those two numbers, in that
          /// order.
          /// </summary>
          private void UpdateTrunkId(RowItemParam favouriteRow, ComplexLink relation, TemplateBase template)
          {
               var passivity1 = favouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);//类别
               var passivity2 = favouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);//组列表
               var passivity3 = favouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);//联系人虚拟ID
               var passivity4 = favouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);//组列表真实index
               var SubGroupListConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8);
               var SubGroupIndexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);

               int listIndex = 0;
               int table2Dindex = 0;
               // Both positions must parse as integers; otherwise nothing is written.
               if (!int.TryParse(passivity1.Value, out listIndex) || !int.TryParse(passivity2.Value, out table2Dindex))
                    return;
               var blockData = BlockDataFactory.Instance.FindBlockData(SubGroupListConfig.BlockId, template, false);
               var table = blockData.Table2D.TableParams[listIndex];//获取相应的子组

               if (table == null || table.RowParams == null )
                    return;
               // The sub-group's real index is the AttachedData entry whose Id equals the
               // initiative Index 9 ParamId. It is stored in passivity Index 4, which
               // UpdateTrunkData uses to find the sub-group even after its position changes.
               var indexPP = table.AttachedData.FirstOrDefault(x => x.Id == SubGroupIndexConfig.ParamId);//获取子组的真实index
               if (indexPP == null)
                    return;
               passivity4.SetRamValue(indexPP.Value, false);

               var trueRow = table.RowParams[table2Dindex];//从子组row中获取对应row
               // Initiative Index 8 is used here as the ParamId of the contact type, besides
               // naming the sub-group block above.
               var IdPP = trueRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);//ID值
               var TypePP = trueRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);//类型
               var ChannelNamePP = trueRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11).ParamId);//通信通道名
               if (IdPP == null || TypePP == null || ChannelNamePP == null)
                    return;

               // The virtual ID is built from the ID value, the type value and the channel name's
               // UiValue. UpdateTrunkData rebuilds it the same way for every sub-group row and
               // matches rows on it.
               string contactVirtualId = DialBaseHelper.GetContactVirtualId(IdPP.Value, TypePP.Value, ChannelNamePP.UiValue);
               passivity3.SetRamValue(contactVirtualId, false);
          }
          /// <summary>
          /// Runs the full update pass over every favourite table in the passivity Index 0 block.
          /// Each row is re-resolved against its source data by category, the handlers remove rows
          /// whose target is gone, and an emptied table gets one default row.
          /// </summary>
          private void Update_FavouriteFolderList(ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
          {
               PassivityParam ListConfigTablePP = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
               BlockData Blockdata = BlockDataFactory.Instance.FindBlockData(ListConfigTablePP.BlockId, template, false);
               if (Blockdata == null || Blockdata.Table2D.TableParams == null)
                    return;
               // Rows are visited from last to first because the handlers remove the current row
               // from RowParams. Going backward keeps the positions of the rows not yet visited
               // unchanged. Example: with 3 rows, removing row 2 still leaves rows 1 and 0 at
               // their places for i = 1 and i = 0.
               foreach (TableParam Favouritetable in Blockdata.Table2D.TableParams)
               {
                    //轮询Favouritetable.RowParams.Count -1 ~ 0
                    for (var i = Favouritetable.RowParams.Count - 1; i >= 0; i--)
                    {
                         // The category is read with the passivity Index 0 ParamId. A value
                         // outside the four handled categories leaves the row as it is.
                         var passivity1 = Favouritetable.RowParams[i].GetParamByParamId(ListConfigTablePP.ParamId);//类别
                         if (passivity1.Value.Equals(((int)FavouriteFolderListEnum.PublicLand).ToString()))// 公网电话
                         {
                              UpdateApData(Favouritetable.RowParams[i], Favouritetable, relation, args, template);
                         }
                         else if (passivity1.Value.Equals(((int)FavouriteFolderListEnum.Convention).ToString())) //常规频道
                         {
                              UpdateConventionData(Favouritetable.RowParams[i], Favouritetable, relation, args, template);
                         }
                         else if (passivity1.Value.Equals(((int)FavouriteFolderListEnum.Trunk).ToString())) //集群
                         {
                              UpdateTrunkData(Favouritetable.RowParams[i], Favouritetable, relation, template);
                         }
                         else if (passivity1.Value.Equals(((int)FavouriteFolderListEnum.MPTT).ToString()))//MPTT
                         {
                              UpdatePocData(Favouritetable.RowParams[i], Favouritetable, relation, args, template);
                         }
                    }
                    // Keeps at least one row in each table. When every row was removed, a default
                    // row is added, reset to the first convention channel flagged "0", and then
                    // initialized, which fills its display ranges.
                    if (!Favouritetable.RowParams.Any())
                    {
                         Favouritetable.AddDefaultRow(true);
                         resetRowData(Favouritetable.RowParams.FirstOrDefault(), relation, template);
                         Init_FavouriteFolderList(Favouritetable, relation, args, template);
                    }
               }
          }
          /// <summary>
          /// Checks an MPTT row against the block of initiative Index 19. The row's passivity Index
          /// 2 value must equal some source row's Index 19 value; otherwise the favourite row is
          /// removed from its table. On a match, the value column's range is narrowed to that one
          /// value, shown with the source row's Index 20 value, and the type column's range is
          /// narrowed to key "0".
          /// </summary>
          private void UpdatePocData(RowItemParam FavouriteRow, TableParam Favouritetable, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
          {
               var FavouriteFolderListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
               var FavouriteGroupListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
               var PocIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 19);
               var PocContactConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 20);
               var PocBlock = BlockDataFactory.Instance.FindBlockData(PocIdConfig.BlockId, template, false);

               //设置联系人的姓名
               var passivity1 = FavouriteRow.GetParamByParamId(FavouriteFolderListConfig.ParamId);//类别
               var ContactindexPb = FavouriteRow.GetParamByParamId(FavouriteGroupListConfig.ParamId);//联系人
               // A missing value param, a null value or a missing source block leaves the row as
               // it is rather than removing it.
               if (ContactindexPb == null || PocBlock == null || ContactindexPb.Value == null)
                    return;
               // Matching is by stored ID, not by position, so reordering the source rows does not
               // drop the favourite.
               var target = PocBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(PocIdConfig.ParamId).Value.Equals(ContactindexPb.Value));

               if (target == null)
               {
                    Favouritetable.RowParams.Remove(FavouriteRow);
                    return;
               }
               var targetValue = target.GetParamByParamId(PocContactConfig.ParamId).Value;
               Dictionary<string, string> valuestrs = new Dictionary<string, string>();
               Dictionary<string, string> valuestrs2 = new Dictionary<string, string>();
               // SetRange gets one-entry dictionaries here, so each column offers only its current
               // choice for display.
               valuestrs2.Add("0", LanguagePackage.FindKey("MPTTContact"));
               valuestrs.Add(ContactindexPb.Value, targetValue);
               ContactindexPb.SetRange(valuestrs);
               passivity1.SetRange(valuestrs2);
          }
          /// <summary>
          /// Re-resolves a trunk row from its stored real sub-group index (passivity Index 4) and
          /// its virtual contact ID (passivity Index 3), then rewrites the displayed positions in
          /// passivity Indices 1 and 2. The row is removed when its sub-group is gone, when the
          /// sub-group is not among the shown ones, or when the sub-group no longer holds the
          /// contact.
          /// </summary>
          private void UpdateTrunkData(RowItemParam favouriteRow, TableParam favouritetable, ComplexLink relation, TemplateBase template)
          {
               var passivity1 = favouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);//类别
               var passivity2 = favouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);//组列表
               var passivity3 = favouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);//组列表真实index
               var passivity4 = favouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);//联系人虚拟ID
               var SubGroupListConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8);
               var SubGroupIndexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);
               var SubGroupShowListConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 21);
               var SubGroupShowBlock = BlockDataFactory.Instance.FindBlockData(SubGroupShowListConfig.BlockId, template, false);

               //验证所有的组列表是否存在，不存在，从组列表中删除

               var SubGroupPPs = SubGroupShowBlock.Table.RowParams.Select(x =>
               {
                    // Takes each row's initiative Index 21 value as a shown sub-group position.
                    // The query is deferred and runs when Contains is called below.
                    return x.GetParamByParamId(SubGroupShowListConfig.ParamId).Value;
               });
               
               int listIndex = 0;
               // A non-integer row position in passivity Index 2 leaves the row unchanged.
               if (!int.TryParse(passivity2.Value, out listIndex))
                    return;
               var blockData = BlockDataFactory.Instance.FindBlockData(SubGroupListConfig.BlockId, template, false);

               // Finds the sub-group table whose Index 9 AttachedData value equals the stored real
               // index, so the favourite follows its sub-group when tables are moved.
               var PassivitySubGroupListindex =
                    blockData.Table2D.TableParams.FirstOrDefault(x => x.AttachedData.FirstOrDefault(u => u.Id == SubGroupIndexConfig.ParamId).Value.Equals(passivity3.Value));
               //验证子组是否存在
               if (PassivitySubGroupListindex == null)
               {
                    favouritetable.RowParams.Remove(favouriteRow);
                    return;
               }
               // The sub-group's current position is tested against the shown positions. Example:
               // stored real index "5" found at position 2, with shown values "0" and "2", keeps
               // the row and sets passivity Index 1 to "2". With shown values "0" and "1" the row
               // is removed.
               int tableindex = blockData.Table2D.TableParams.IndexOf(PassivitySubGroupListindex);

               if (!SubGroupPPs.Contains(tableindex.ToString()))
               {
                    favouritetable.RowParams.Remove(favouriteRow);
                    return;
               }
               // Passivity Index 1 is narrowed to one choice, its new position mapped to the
               // sub-group's Name, and is then set to that position.
               Dictionary<string, string> valuestrs = new Dictionary<string, string>();
               valuestrs.Add(tableindex.ToString(), PassivitySubGroupListindex.Name);
               passivity1.SetRange(valuestrs);
               passivity1.SetRamValue(tableindex.ToString(),false);

               //更新所选子组的组列表拿到真实
               RowItemParam target = null;
               int targetIndex = 0;
               // Walks the sub-group's rows and rebuilds each virtual ID as UpdateTrunkId does,
               // until one equals the stored ID. targetIndex counts the rows passed, so it gives
               // the position of the match.
               foreach (var row in PassivitySubGroupListindex.RowParams)
               {                    
                    //根据ID，类别，通信通道找到频道列表中选中值对应下标
                    var contactIdPP = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);//ID值
                    var contactTypePP = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);//类型
                    var contactChannelPP = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11).ParamId);//通信通道名
                    // A sub-group row that lacks any of the three params ends the method before
                    // the removal check. The favourite row is then kept, with only passivity Index
                    // 1 already rewritten.
                    if (contactIdPP == null || contactTypePP == null || contactChannelPP == null)
                         return;

                    var passivity3Value = DialBaseHelper.GetContactVirtualId(contactIdPP.Value, contactTypePP.Value, contactChannelPP.UiValue);
                    if (passivity4.Value.Equals(passivity3Value))
                    {
                         target = row;
                         // The display text for the new position is the value of the matched row's
                         // first virtual param. Without one, passivity Index 2 keeps its old range
                         // but still takes the new position.
                         var tempVirtual = row.VirtualParams.FirstOrDefault();
                         if (tempVirtual != null)
                         {
                              //更新所选子组的组列表拿到显示值
                              Dictionary<string, string> valuestrs2 = new Dictionary<string, string>();
                              //如果一行选项可能为多种
                              valuestrs2.Add(targetIndex.ToString(), ((ParamBase)tempVirtual).Value);
                              passivity2.SetRange(valuestrs2);
                         }
                         //更新组列表选中下标
                         passivity2.SetRamValue(targetIndex.ToString(),false);
                         break;
                    }
                    targetIndex++;
               }
               // Reached with target null only when the loop ran to its end without a match,
               // including an empty sub-group; the favourite row is then removed.
               if (target == null)
               {
                    favouritetable.RowParams.Remove(favouriteRow);
                    return;
               }
          }
          /// <summary>
          /// Re-resolves a convention row by its stored group ID (passivity Index 3) in the source
          /// block for its type, and rewrites passivity Index 2 to that source row's current
          /// position. Digital uses initiative Indices 2 and 3 and also drops rows whose Index 22
          /// flag is "1"; analog uses 4 and 5, and XPT uses 6 and 7. A row whose group ID is no
          /// longer found is removed.
          /// </summary>
          private void UpdateConventionData(RowItemParam row, TableParam table, ComplexLink relation, BaseSourceArgs args, TemplateBase template)
          {
               var passivity1 = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);//类别
               var passivity2 = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);//组列表的真实index
               var passivity3 = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);//联系人

               if (passivity1.Value.Equals(((int)ConventionType.DigitalConvention).ToString()))//数字常规频道
               {
                    Dictionary<string, string> valuestrs = new Dictionary<string, string>();
                    var DigitalIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
                    var DigitalGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
                    var DigitalContactIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 22);
                    var ConventionBlock = BlockDataFactory.Instance.FindBlockData(DigitalIdConfig.BlockId, template, false);
                    
                    //数字信道DeviceId通信组列表
                   
                    var target = ConventionBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(DigitalGroupIdConfig.ParamId).Value.Equals(passivity3.Value));
                    // If no source row carries the stored group ID, the favourite row is removed.
                    if (target == null)
                    {
                         table.RowParams.Remove(row);
                         return;
                    }
                    
                    //该信道联系人标记为1时，从列表中删除
                    if ( target.GetParamByParamId(DigitalContactIdConfig.ParamId).Value.Equals("1"))
                    {
                         // A flag of "1" in the Index 22 column also removes the row; resetRowData
                         // likewise picks only rows flagged "0".
                         table.RowParams.Remove(row);
                         return;
                    }
                   
                    //联系人选中的值
                    var targetValue = target.GetParamByParamId(DigitalIdConfig.ParamId);

                    // The position comes from IndexOf on the matched row. Example: group ID "7"
                    // matched at row 4 gives passivity Index 2 the key "4", shown with that row's
                    // Index 2 value, and sets its value to "4".
                    var targetIndex = ConventionBlock.Table.RowParams.IndexOf(target);
                    valuestrs.Add(targetIndex.ToString(), targetValue.Value);

                    passivity2.SetRange(valuestrs);
                    passivity2.SetRamValue(targetIndex.ToString(), false);
                    Dictionary<string, string> valuestrs1 = new Dictionary<string, string>();
                    // The type column is narrowed to one fixed key with a localized label: "0"
                    // here, "1" for analog and "2" for XPT.
                    valuestrs1.Add("0", LanguagePackage.FindKey("DigitalChannel"));
                    passivity1.SetRange(valuestrs1);
               }
               else if (passivity1.Value.Equals(((int)ConventionType.AnalogConvention).ToString()))//模拟常规频道
               {
                    // Follows the same steps as the digital branch, without the Index 22 flag
                    // check.
                    Dictionary<string, string> valuestrs = new Dictionary<string, string>();
                    var AnalogIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
                    var AnalogGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
                    var ConventionBlock = BlockDataFactory.Instance.FindBlockData(AnalogIdConfig.BlockId, template, false);
                    var target = ConventionBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(AnalogGroupIdConfig.ParamId).Value.Equals(passivity3.Value));
                    if ( target == null)
                    {
                         table.RowParams.Remove(row);
                         return;
                    }
                    var targetValue = target.GetParamByParamId(AnalogIdConfig.ParamId);
                    var targetIndex = ConventionBlock.Table.RowParams.IndexOf(target);
                    valuestrs.Add(targetIndex.ToString(), targetValue.Value);
                    passivity2.SetRange(valuestrs);
                    passivity2.SetRamValue(targetIndex.ToString(), false);
                    Dictionary<string, string> valuestrs1 = new Dictionary<string, string>();
                    valuestrs1.Add("1", LanguagePackage.FindKey("AnalogChannel"));
                    passivity1.SetRange(valuestrs1);
               }
               else if (passivity1.Value.Equals(((int)ConventionType.XptConvention).ToString()))//XPT常规频道
               {
                    // Follows the same steps with initiative Indices 6 and 7 and type key "2".
                    Dictionary<string, string> valuestrs = new Dictionary<string, string>();
                    var XPTIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
                    var XPTGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
                    var ConventionBlock = BlockDataFactory.Instance.FindBlockData(XPTIdConfig.BlockId, template, false);
                    var target = ConventionBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(XPTGroupIdConfig.ParamId).Value.Equals(passivity3.Value));
                    if (target == null)
                    {
                         table.RowParams.Remove(row);
                         return;
                    }
                    var targetValue = target.GetParamByParamId(XPTIdConfig.ParamId);
                    var targetIndex = ConventionBlock.Table.RowParams.IndexOf(target);
                    valuestrs.Add(targetIndex.ToString(), targetValue.Value);
                    passivity2.SetRange(valuestrs);
                    passivity2.SetRamValue(targetIndex.ToString(), false);
                    Dictionary<string, string> valuestrs1 = new Dictionary<string, string>();
                    valuestrs1.Add("2", LanguagePackage.FindKey("XPTChannel"));
                    passivity1.SetRange(valuestrs1);
               }
               else if (passivity1.Value.Equals(((int)ConventionType.None).ToString()))//无
               {
                    // A row with no channel gets fixed one-entry ranges: key "255" for the type
                    // and key "0" for the channel list. The channel list's value is then assigned
                    // "0" through the Value setter rather than through SetRamValue.
                    Dictionary<string, string> valuestrs1 = new Dictionary<string, string>();
                    valuestrs1.Add("255", LanguagePackage.FindKey("NoneChannel"));
                    passivity1.SetRange(valuestrs1);
                    Dictionary<string, string> valuestrs2 = new Dictionary<string, string>();
                    valuestrs2.Add("0", LanguagePackage.FindKey("None"));
                    passivity2.SetRange(valuestrs2);
                    passivity2.Value = valuestrs2.FirstOrDefault().Key.ToString();
               }
          }
          /// <summary>
          /// Runs the same check as UpdatePocData, but against the block of initiative Index 1. It
          /// shows the Index 0 value as the contact name and labels the type column with the
          /// PhoneContact key. An unmatched row is removed.
          /// </summary>
          private void UpdateApData(RowItemParam FavouriteRow, TableParam Favouritetable, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
          {
               var FavouriteFolderListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
               var FavouriteGroupListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
               var FavouriteContactConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
               var ApIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
               var ApContactConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

               var ContactBlock = BlockDataFactory.Instance.FindBlockData(ApIdConfig.BlockId, template, false);

               //设置联系人的姓名
               var passivity1 = FavouriteRow.GetParamByParamId(FavouriteFolderListConfig.ParamId);//类别
               var ContactindexPb = FavouriteRow.GetParamByParamId(FavouriteGroupListConfig.ParamId);//联系人
               if (ContactindexPb == null  ||ContactBlock == null || ContactindexPb.Value == null)
                    return;
               // The match is a plain string equality between the source row's Index 1 value and
               // the stored value.
               var target = ContactBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(ApIdConfig.ParamId).Value.Equals(ContactindexPb.Value));

               if (target == null)
               {
                    Favouritetable.RowParams.Remove(FavouriteRow);
                    return;
               }
               var targetValue = target.GetParamByParamId(ApContactConfig.ParamId).Value;
               Dictionary<string, string> valuestrs = new Dictionary<string, string>();
               Dictionary<string, string> valuestrs2 = new Dictionary<string, string>();
               valuestrs2.Add("0", LanguagePackage.FindKey("PhoneContact"));
               valuestrs.Add(ContactindexPb.Value, targetValue);
               ContactindexPb.SetRange(valuestrs);
               passivity1.SetRange(valuestrs2);
              
          }
          /// <summary>
          /// 为增加快捷方式表中的列，进行初始化列表信息
          /// </summary>
          /// <param name="FavouriteTable"></param>
          /// <param name="relation"></param>
          /// <param name="args"></param>
          /// <param name="template"></param>
          private void Init_FavouriteFolderList(TableParam FavouriteTable, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
          {
               // Initializes every row of one favourite table. It turns on row moving, gives each
               // category column the full four-entry choice list, then fills the rest of the row
               // by category. Unlike the update pass, it never removes rows.
               if (FavouriteTable == null  || FavouriteTable.RowParams == null)
                    return;
               FavouriteTable.CanMove = true;
               var FavouriteFolderListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
               var Blockdata = BlockDataFactory.Instance.FindBlockData(FavouriteFolderListConfig.BlockId, template, false);
               // The category range lists trunk, convention, public phone and MPTT, keyed by their
               // enum values as text. The same dictionary instance is passed to each row's
               // SetRange.
               Dictionary<string, string> valuestrs1 = new Dictionary<string, string>();
               valuestrs1.Add(((int)FavouriteFolderListEnum.Trunk).ToString(), LanguagePackage.FindKey("FavouriteTrunking"));
               valuestrs1.Add(((int)FavouriteFolderListEnum.Convention).ToString(), LanguagePackage.FindKey("FavouriteConvention"));
               valuestrs1.Add(((int)FavouriteFolderListEnum.PublicLand).ToString(), LanguagePackage.FindKey("PublicPhone"));
               valuestrs1.Add(((int)FavouriteFolderListEnum.MPTT).ToString(), LanguagePackage.FindKey("MPTT"));

               foreach (RowItemParam Favouriterow in FavouriteTable.RowParams)
               {
                    var passivity1 = Favouriterow.GetParamByParamId(FavouriteFolderListConfig.ParamId);//类别
                    passivity1.SetRange(valuestrs1);
                    if (passivity1.Value.Equals(((int)FavouriteFolderListEnum.PublicLand).ToString()))//公网电话
                    {
                         InitApData(Favouriterow, relation, args, template);
                    }
                    else if (passivity1.Value.Equals(((int)FavouriteFolderListEnum.Convention).ToString())) //常规频道
                    {
                         InitConventionData(Favouriterow, relation, args, template);
                    }
                    else if (passivity1.Value.Equals(((int)FavouriteFolderListEnum.Trunk).ToString())) //集群
                    {
                         InitTrunkData(Favouriterow, relation, args, template);
                    }
                    else if (passivity1.Value.Equals(((int)FavouriteFolderListEnum.MPTT).ToString()))//MPTT
                    {
                         InitPocData(Favouriterow, relation, args, template);
                    }
               }
          }

          /// <summary>
          /// Initialization counterpart of UpdatePocData. It does the same lookup by stored ID in
          /// the initiative Index 19 block, but leaves an unmatched row as it is.
          /// </summary>
          private void InitPocData(RowItemParam FavouriteRow, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
          {
               var FavouriteFolderListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
               var FavouriteGroupListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
               var PocIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 19);
               var PocContactConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 20);
               var PocBlock = BlockDataFactory.Instance.FindBlockData(PocIdConfig.BlockId, template, false);

               //设置联系人的姓名
               var passivity1 = FavouriteRow.GetParamByParamId(FavouriteFolderListConfig.ParamId);//类别
               var ContactIndexPb = FavouriteRow.GetParamByParamId(FavouriteGroupListConfig.ParamId);//联系人       
               if (ContactIndexPb == null || PocBlock == null || ContactIndexPb.Value == null)
                    return;
               var target = PocBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(PocIdConfig.ParamId).Value.Equals(ContactIndexPb.Value));

               // Returning here instead of removing keeps rows whose target is gone until the next
               // update pass.
               if (target == null)
                    return;
               var targetValue = target.GetParamByParamId(PocContactConfig.ParamId).Value;
               Dictionary<string, string> valuestrs = new Dictionary<string, string>();
               Dictionary<string, string> valuestrs2 = new Dictionary<string, string>();
               valuestrs2.Add("0", LanguagePackage.FindKey("MPTTContact"));
               valuestrs.Add(ContactIndexPb.Value, targetValue);            
               ContactIndexPb.SetRange(valuestrs);
               passivity1.SetRange(valuestrs2);
          }

          /// <summary>
          /// Initialization counterpart of UpdateApData. It builds the same one-entry ranges, but
          /// returns without change when the stored ID has no match.
          /// </summary>
          private void InitApData(RowItemParam FavouriteRow, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
          {
               var FavouriteFolderListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
               var FavouriteGroupListConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
               var FavouriteContactConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
               var ApIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
               var ApContactConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

               var ContactBlock = BlockDataFactory.Instance.FindBlockData(ApIdConfig.BlockId, template, false);

               //设置联系人的姓名
               var passivity1 = FavouriteRow.GetParamByParamId(FavouriteFolderListConfig.ParamId);//类别
               var ContactindexPb = FavouriteRow.GetParamByParamId(FavouriteGroupListConfig.ParamId);//联系人
               if (ContactindexPb == null || ContactBlock == null || ContactindexPb.Value == null)
                    return;
               var target = ContactBlock.Table.RowParams.FirstOrDefault(x => x.GetParamByParamId(ApIdConfig.ParamId).Value.Equals(ContactindexPb.Value));

               if (target == null)
                    return;
               var targetValue = target.GetParamByParamId(ApContactConfig.ParamId).Value;
               Dictionary<string, string> valuestrs = new Dictionary<string, string>();
               Dictionary<string, string> valuestrs2 = new Dictionary<string, string>();
               valuestrs2.Add("0", LanguagePackage.FindKey("PhoneContact"));
               valuestrs.Add(ContactindexPb.Value, targetValue);
               ContactindexPb.SetRange(valuestrs);
               passivity1.SetRange(valuestrs2);
          }
          /// <summary>
          /// Unlike UpdateConventionData, which matches by group ID, this reads the source row at
          /// the stored position in passivity Index 2 and copies its group ID into passivity Index
          /// 3. The position is taken as correct, and the contact is derived from it.
          /// </summary>
          private void InitConventionData(RowItemParam row, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
          {
               var passivity1 = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);//类别
               var passivity2 = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);//组列表的真实index
               var passivity3 = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);//联系人
               int listIndex = 0;
               // The position is parsed before the type is checked, so a non-numeric value skips
               // every branch, including None.
               if (!int.TryParse(passivity2.Value, out listIndex))
                    return;
               if (passivity1.Value.Equals(((int)ConventionType.DigitalConvention).ToString()))//数字常规频道
               {
                    Dictionary<string, string> valuestrs = new Dictionary<string, string>();
                    var DigitalIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
                    var DigitalGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
                    var ConventionBlock = BlockDataFactory.Instance.FindBlockData(DigitalIdConfig.BlockId, template, false);
                    // The position must be within the source block's rows. Example: value "2" with
                    // the digital type reads row 2, writes its Index 3 value to passivity Index 3
                    // and shows its Index 2 value under key "2".
                    var target = ConventionBlock.Table.RowParams[listIndex];
                    var targetValue = target.GetParamByParamId(DigitalGroupIdConfig.ParamId);
                    var targetInde = target.GetParamByParamId(DigitalIdConfig.ParamId);
                    if (targetValue == null || targetInde == null)
                        return;
                    // IndexOf on the row just taken by position returns that same position when
                    // the row object appears only once in the list.
                    var targetIndex = ConventionBlock.Table.RowParams.IndexOf(target);
                    //设置显示的通信组ID
                    passivity3.SetRamValue(targetValue.Value);
                    //设置联系人的姓名
                    valuestrs.Add(targetIndex.ToString(), targetInde.Value);
                    // Only the range of passivity Index 2 is set here; its value stays the stored
                    // position.
                    passivity2.SetRange(valuestrs);
                    //数字通信组
                    Dictionary<string, string> valuestrs1 = new Dictionary<string, string>();
                    valuestrs1.Add("0", LanguagePackage.FindKey("DigitalChannel"));
                    passivity1.SetRange(valuestrs1);
               }
               else if (passivity1.Value.Equals(((int)ConventionType.AnalogConvention).ToString()))//模拟常规频道
               {
                    // Follows the digital steps with initiative Indices 4 and 5 and type key "1".
                    Dictionary<string, string> valuestrs = new Dictionary<string, string>();
                    var AnalogIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
                    var AnalogGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
                    var ConventionBlock = BlockDataFactory.Instance.FindBlockData(AnalogIdConfig.BlockId, template, false);
                    var target = ConventionBlock.Table.RowParams[listIndex];
                    var targetValue = target.GetParamByParamId(AnalogGroupIdConfig.ParamId);
                    var targetInde = target.GetParamByParamId(AnalogIdConfig.ParamId);
                    if (targetValue == null || targetInde == null)
                         return;
                    var targetIndex = ConventionBlock.Table.RowParams.IndexOf(target);
                    //设置显示的通信组ID
                    passivity3.SetRamValue(targetValue.Value);
                    //设置联系人的姓名
                    valuestrs.Add(targetIndex.ToString(), targetInde.Value);
                    passivity2.SetRange(valuestrs);
                    Dictionary<string, string> valuestrs1 = new Dictionary<string, string>();
                    valuestrs1.Add("1",LanguagePackage.FindKey("AnalogChannel"));
                    passivity1.SetRange(valuestrs1);
               }
               else if (passivity1.Value.Equals(((int)ConventionType.XptConvention).ToString()))//XPT常规频道
               {
                    // Follows the digital steps with initiative Indices 6 and 7 and type key "2".
                    Dictionary<string, string> valuestrs = new Dictionary<string, string>();
                    var XPTIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
                    var XPTGroupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7);
                    var ConventionBlock = BlockDataFactory.Instance.FindBlockData(XPTIdConfig.BlockId, template, false);
                    var target = ConventionBlock.Table.RowParams[listIndex];
                    var targetValue = target.GetParamByParamId(XPTGroupIdConfig.ParamId);
                    var targetInde = target.GetParamByParamId(XPTIdConfig.ParamId);
                    if (targetValue == null || targetInde == null)
                         return;
                    var targetIndex = ConventionBlock.Table.RowParams.IndexOf(target);
                    //设置显示的通信组ID
                    passivity3.SetRamValue(targetValue.Value);
                    //设置联系人的姓名
                    valuestrs.Add(targetIndex.ToString(), targetInde.Value);
                    passivity2.SetRange(valuestrs);
                    Dictionary<string, string> valuestrs1 = new Dictionary<string, string>();
                    valuestrs1.Add("2", LanguagePackage.FindKey("XPTChannel"));
                    passivity1.SetRange(valuestrs1);
               }
               else if (passivity1.Value.Equals(((int)ConventionType.None).ToString()))//无
               {
                    // Sets the same fixed ranges and value as the None case of
                    // UpdateConventionData.
                    Dictionary<string, string> valuestrs1 = new Dictionary<string, string>();
                    valuestrs1.Add("255", LanguagePackage.FindKey("NoneChannel"));
                    passivity1.SetRange(valuestrs1);
                    Dictionary<string, string> valuestrs2 = new Dictionary<string, string>();
                    valuestrs2.Add("0", LanguagePackage.FindKey("None"));
                    passivity2.SetRange(valuestrs2);
                    passivity2.Value = valuestrs2.FirstOrDefault().Key.ToString();
               }
          }
          /// <summary>
          /// Initializes a trunk row from its stored sub-group position (passivity Index 1) and its
          /// row position (passivity Index 2). Here listIndex holds the row position and
          /// table2Dindex the sub-group position, the reverse of UpdateTrunkId. It writes the real
          /// sub-group index to passivity Index 4 and the rebuilt virtual ID to passivity Index 3.
          /// </summary>
          private void InitTrunkData(RowItemParam FavouriteRow, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
          {
               var passivity1 = FavouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);//类别
               var passivity2 = FavouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);//组列表
               var passivity3 = FavouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);//组列表真实index
               var passivity4 = FavouriteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);//联系人虚拟ID
               var SubGroupListConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8);
               var SubGroupIndexConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9);
               var trueIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10);
               var groupIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);

               int listIndex = 0;
               int table2Dindex = 0;

               //验证所有的组列表是否存在，不存在，从组列表中删除
              
               var SubGroupShowListConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 21);
               var SubGroupShowBlock = BlockDataFactory.Instance.FindBlockData(SubGroupShowListConfig.BlockId, template, false);

               var SubGroupPPs = SubGroupShowBlock.Table.RowParams.Select(x =>
               {
                    // Takes each row's initiative Index 21 value as a shown sub-group position.
                    return x.GetParamByParamId(SubGroupShowListConfig.ParamId).Value;
               });
               // A stored sub-group position that is not among the shown ones is replaced by the
               // smallest shown value in string order. Example: shown values "2" and "10" give
               // "10", because "1" sorts before "2". With no shown rows, Min over strings yields
               // null, the parse below then fails and the method ends.
               if (!SubGroupPPs.Contains(passivity1.Value))
               {
                    passivity1.SetRamValue(SubGroupPPs.Min(),false);
               }

               // Both positions must be integers; otherwise the row keeps its values, apart from
               // any reset just above.
               if (!int.TryParse(passivity2.Value, out listIndex) || !int.TryParse(passivity1.Value, out table2Dindex))
                    return;
               var blockData = BlockDataFactory.Instance.FindBlockData(SubGroupListConfig.BlockId, template, false);
               // The sub-group position must be within the block's tables.
               var table = blockData.Table2D.TableParams[table2Dindex];
               if (table == null || table.RowParams == null)
                    return;
               // Without the Index 9 AttachedData entry the real index is unknown, so nothing more
               // is set.
               var indexPP = table.AttachedData.FirstOrDefault(x => x.Id == SubGroupIndexConfig.ParamId);
               if (indexPP == null)
                    return;
               Dictionary<string, string> valuestrs = new Dictionary<string, string>();
               //根据真实的index设置组列表的值
               valuestrs.Add(table2Dindex.ToString(), table.Name);
               // Passivity Index 1 offers only its own position, shown with the sub-group table's
               // Name.
               passivity1.SetRange(valuestrs);
               //设置真实index
               passivity3.SetRamValue(indexPP.Value, false);

               //按照记录记录存在的第一个信道进行设置
               Dictionary<string, string> valuestrs2 = new Dictionary<string, string>();
               // The row position must be within the sub-group's rows, and that row must have a
               // virtual param, whose value becomes the display text of passivity Index 2.
               valuestrs2.Add(listIndex.ToString(), ((ParamBase)table.RowParams[listIndex].VirtualParams.FirstOrDefault()).Value);
               passivity2.SetRange(valuestrs2);

               var contactIdPP = table.RowParams[listIndex].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);//ID值
               var contactTypePP = table.RowParams[listIndex].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);//类型
               var contactChannelPP = table.RowParams[listIndex].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11).ParamId);//通信通道名
               if (contactIdPP == null || contactTypePP == null || contactChannelPP == null)
                    return;

               // Builds the virtual ID the same way as UpdateTrunkId, so a later UpdateTrunkData
               // pass can find this row by it.
               string contactVirtualId = DialBaseHelper.GetContactVirtualId(contactIdPP.Value, contactTypePP.Value, contactChannelPP.UiValue);
               passivity4.SetRamValue(contactVirtualId, false);
          }
     }
}
