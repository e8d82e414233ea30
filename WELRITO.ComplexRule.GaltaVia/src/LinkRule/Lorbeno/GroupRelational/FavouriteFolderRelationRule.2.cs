/*
 * Keeps a favourites table, a 2D table of pages whose rows each hold a contact id and a number
 * type, in line with three contact source blocks reached through relation indexes 0, 3 and 9,
 * which are tagged as number types "0", "1" and "5". AppliedPassivityParamRule runs Init on a
 * search (null args) or when the switch parameter changes, reacts to the ttb parameter, and prunes
 * or narrows favourite rows when source rows change or are deleted. AppliedPassivityQueryBlockRule
 * either locks an edited row or builds one candidate row for each contact not yet in the table.
 * The Get*Contact helpers build id-to-name dictionaries, GetCurContact picks one by number type,
 * and SetNumberTypeRange decides which types are offered. Two instance fields carry state between
 * calls: isContainPOC is set by the ttb handling and read by GetPOCContact, and DefaultDic gathers
 * number-type options in Init for SetNumberTypeRange to copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
	/// <summary>
	/// A relation index supplies both a BlockId for block lookups and a ParamId for row cells, so
	/// index 0 names the first contact source block as well as its id column; each lookup expects
	/// the relation to define the index it asks for.
	/// </summary>
	public class FavouriteFolderRelationRule : ComlpexRuleBase
	{
		public override LinkProductType GetProdcutType()
		{
			return LinkProductType.TFTSBC;
		}

		public override int GetLinkType()
		{

			return 4249;
		}

		/// <summary>
		/// Builds an id-to-name map from the index-0 block (id at index 0, name at index 1),
		/// leaving out ids that appear in the index-11 block, then merges in rows from the index-20
		/// block (id 20, name 21, member type 23). Keys are the id re-printed from its parsed int,
		/// so a cell holding "007" is stored under "7", and rows whose id does not parse as an int
		/// are dropped.
		/// </summary>
		private Dictionary<string, string> GetDRANONOContact(ComplexLink relation, TemplateBase template)
		{
			var contactRange = new Dictionary<string, string>();
			var contactSourceBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);
			var deletedListBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 11).BlockId, template, false);
		    foreach (var row in contactSourceBlock.Table.RowParams)
		    {
                var sourceid = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
                ParamBase deleteName = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).ParamId);
                var intid = 0;
                // The id must exist, parse as an int, and match no index-11 cell by exact string;
                // for example, a source row with id "12" is skipped when any deleted-list row
                // holds "12".
                if (sourceid != null && int.TryParse(sourceid.Value, out intid) && !deletedListBlock.Table.RowParams.Any(r => r.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 11).ParamId).Value.Equals(sourceid.Value)))
                {
                    // Dictionary.Add throws on a duplicate key, so one id appearing twice in this
                    // block raises an exception here.
                    contactRange.Add(intid.ToString(), deleteName.Value);
                }
		    }

            // Rows from this second block are not checked against the index-11 list, so an id
            // listed there is still added if it appears here.
            var forbiddenbearlistBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 20).BlockId, template, false);
            foreach (var row in forbiddenbearlistBlock.Table.RowParams)
            {
                ParamBase sourceid = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 20).ParamId);
                ParamBase deleteName = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 21).ParamId);
                // A row with no member-type cell is still taken; only the value "7" keeps it out.
                ParamBase memberTypeParam = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 23).ParamId);
                //若成员类型为分组，则不添加进收藏夹
                if (memberTypeParam == null || !memberTypeParam.Value.Equals("7"))
                {
                    var intid = 0;
                    if (sourceid != null && int.TryParse(sourceid.Value, out intid))
                    {
                        // This writes to the same dictionary as the first loop, so an id found in
                        // both blocks keeps the name from this list.
                        contactRange[intid.ToString()] = deleteName.Value;
                    }
                }
            }
            return contactRange;
		}

		/// <summary>
		/// Same id-to-name build for the index-3 block, with names at index 4; a repeated id makes
		/// Dictionary.Add throw, and non-integer ids are dropped.
		/// </summary>
		private Dictionary<string, string> GetDMOContact(ComplexLink relation, TemplateBase template)
		{
			var contactRange = new Dictionary<string, string>();
			var contactSourceBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).BlockId, template, false);
			foreach (var row in contactSourceBlock.Table.RowParams)
			{
				ParamBase sourceid = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).ParamId);
				ParamBase deleteName = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 4).ParamId);
				var intid = 0;
				if (sourceid != null && int.TryParse(sourceid.Value, out intid))
				{
					contactRange.Add(intid.ToString(), deleteName.Value);
				}
			}
			return contactRange;
		}

		/// <summary>
		/// Same build for the index-9 block with names at index 10, but it returns an empty map
		/// while isContainPOC is false, so type "5" then offers no contacts and rows of that type
		/// no longer match any contact.
		/// </summary>
		private Dictionary<string, string> GetPOCContact(ComplexLink relation, TemplateBase template)
		{
			var contactRange = new Dictionary<string, string>();
			if (isContainPOC == false)
			{
				return contactRange;
			}
			var pocContactSourceBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 9).BlockId, template, false);
			foreach (var row in pocContactSourceBlock.Table.RowParams)
			{
				ParamBase sourceid = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 9).ParamId);
				ParamBase deleteName = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 10).ParamId);
				var intid = 0;
				if (sourceid != null && int.TryParse(sourceid.Value, out intid))
				{
					contactRange.Add(intid.ToString(), deleteName.Value);
				}
			}
			return contactRange;
		}

		/// <summary>
		/// Starts from a copy of DefaultDic so the removals below leave the field as it was, then
		/// drops the types "0", "1" and "5" whose source block has no rows. For example, if
		/// DefaultDic holds 0, 1 and 5 and only the index-3 block is empty, the result holds 0 and
		/// 5; removing a key that is not present has no effect, and any other keys pass through
		/// unchanged.
		/// </summary>
		private Dictionary<string, string> SetNumberTypeRange(ComplexLink relation, TemplateBase template)
		{
			var range = new Dictionary<string, string>(DefaultDic); //放大范围为了清空原数据，实际数据以pdb为准
            var tmocontactSourceBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);
			if (tmocontactSourceBlock.Table.RowParams.Count == 0)
			{
				range.Remove("0");
			}
            var dmocontactSourceBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).BlockId, template, false);
			if (dmocontactSourceBlock.Table.RowParams.Count == 0)
			{
				range.Remove("1");
			}
			var pocContactSourceBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 9).BlockId, template, false);
			if (pocContactSourceBlock.Table.RowParams.Count == 0)
			{
				range.Remove("5");
			}
			return range;
		}

		/// <summary>
		/// Removes, from every page of the favourites block, each row whose id cell equals
		/// deletedpb.Value and whose type cell equals type.
		/// </summary>
		private void DeleteFavouriteFolder(ComplexLink relation, TemplateBase template, ParamBase deletedpb, string type)
		{
			var favouriteListBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);
			foreach (TableParam table in favouriteListBlock.Table2D.TableParams)
			{
				// The index moves on only when no row is removed, because Remove shifts the
				// following row into position i and that row must still be checked.
				for (int i = 0; i < table.RowParams.Count;)
				{
					RowItemParam row = table.RowParams[i];
					ParamBase sourceid = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
					// The type cell of a passive row is found through the initiative index-8 param
					// id, the same column used for number types elsewhere.
					ParamBase numbertype = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 8).ParamId);
					if (sourceid.Value == deletedpb.Value && numbertype.Value == type)
					{
						table.RowParams.Remove(row);
					}
					else
					{
						i++;
					}
				}
			}

		}

		/// <summary>
		/// Picks the contact builder for a number type; any key other than "0", "1" or "5",
		/// including one carried in from DefaultDic, falls back to the index-0 builder. Each call
		/// re-reads the blocks and nothing is cached.
		/// </summary>
		private Dictionary<string, string> GetCurContact(string curtype, ComplexLink relation, TemplateBase template)
		{
            switch (curtype)
            {
                case "0":
                    return GetDRANONOContact(relation, template);
                case "1":
                    return GetDMOContact(relation, template);
                case "5":
                    return GetPOCContact(relation, template);
		    }

            return GetDRANONOContact(relation, template);
		}

        /// <summary>
        /// Sets every edit, move, add and delete flag on the 2D table and on each of its pages to
        /// statusflag, so the default false locks the whole favourites table.
        /// </summary>
        private void SetFavouriteFolderStatus(BlockData favouriteFolderListBlock,bool statusflag=false)
        {
            Table2dParam table2D = favouriteFolderListBlock.Table2D;
            table2D.IsAllowEdit = statusflag;
            table2D.CanMove = statusflag;
            table2D.CanAddPage = statusflag;
            table2D.CanDeletePage = statusflag;

            foreach (TableParam DRANONOParam in table2D.TableParams)
            {
                DRANONOParam.CanUpdateRow = statusflag;
                DRANONOParam.CanMove = statusflag;
                DRANONOParam.CanAdd = statusflag;
                DRANONOParam.CanBatchAdd = statusflag;
                DRANONOParam.CanCustomAdd = statusflag;
                DRANONOParam.CanDelete = statusflag;
            }
        }

        /// <summary>
        /// Sets Enable on the passive params at indexes 3 and 4 of the switch block; both must be
        /// present in the block, because the result of each FirstOrDefault is used directly.
        /// </summary>
        private void SetCurrentFolderPTTContactStatus(BlockData favouriteswitchListBlock,ComplexLink relation,bool statusflag = false)
        {
            ParamBase enablepttconact = favouriteswitchListBlock.Params.FirstOrDefault(
                    p =>
                        p.Id ==
                        relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            enablepttconact.Enable = statusflag;

            ParamBase enablepocconact = favouriteswitchListBlock.Params.FirstOrDefault(
                p =>
                    p.Id ==
                    relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            enablepocconact.Enable = statusflag;
        }

		/// <summary>
		/// Rebuilds the favourites state after a search or a switch change. It stops early if the
		/// id, type or switch parameter is missing, and if the switch is "0" it locks the table and
		/// stops. Otherwise it unlocks the table, adds the number-type options to DefaultDic,
		/// computes the offered types, sets them as the type range, hides the name column, and
		/// narrows each row's id range to its current contact.
		/// </summary>
		private void Init(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
		{
			var sourceid = passivityParamBases.FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.Where(x => x.Index == 0).FirstOrDefault().ParamId);
			var numbertype = initiativeParamBases.FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 8).ParamId);
			var favouriteswitchParam = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
			var favouriteswitch = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitchParam.ParamId);
            if (sourceid == null || numbertype == null || favouriteswitch == null)
			{
				return;
			}

            // The index-1 entry gives both the favourites block looked up here and the column
            // hidden further down.
            var favouriteListID = relation.PassivityParamCollection.Where(x => x.Index == 1).FirstOrDefault();
            var favouriteListBlock = BlockDataFactory.Instance.FindBlockData(favouriteListID.BlockId, template, false);
            var favouriteswitchListBlock = BlockDataFactory.Instance.FindBlockData(favouriteswitchParam.BlockId, template, false);

	        // The locks are applied before any range work, so a switched-off folder keeps the
	        // ranges it already has.
	        if (favouriteswitch.Value == "0")
	        {
                SetFavouriteFolderStatus(favouriteListBlock, false);
                SetCurrentFolderPTTContactStatus(favouriteswitchListBlock, relation, false);
                return;
	        }
            SetFavouriteFolderStatus(favouriteListBlock, true);
            SetCurrentFolderPTTContactStatus(favouriteswitchListBlock, relation, true);
 
            if (numbertype.CollectionRange != null)
            {
                // DefaultDic is a field, so options gathered here accumulate across calls and are
                // never removed; type "4" is never added, so SetNumberTypeRange never offers it.
                var DefaultRangelist = numbertype.CollectionRange.Values.ToList();
                DefaultRangelist.ForEach(pair =>
                {
                    if (!DefaultDic.ContainsKey(pair.Key) && pair.Key != "4")
                    {
                        DefaultDic.Add(pair.Key, pair.Value);
                    }
                });
            }
            var range = SetNumberTypeRange(relation, template);

            // All contact maps are built once here, keyed by type, rather than once for each row
            // in the loop below.
            var curRangeMapping = new Dictionary<string, Dictionary<string, string>>();
			foreach (var item in range)
			{
			    curRangeMapping.Add(item.Key,GetCurContact(item.Key.ToString(),relation,template));
			}

            // The type parameter's range becomes exactly the offered types, so types whose source
            // block is empty stop being selectable.
            numbertype.SetRange(range, true);

			var sourceidppb = passivityParamBases.FirstOrDefault(pb => pb.Id == favouriteListID.ParamId);
			sourceidppb.Visiable = false;

			// Runs on every page: custom batch add is switched off and each row's name cell is
			// hidden before the id check.
			foreach (TableParam DRANONOParam in favouriteListBlock.Table2D.TableParams)
			{
			    DRANONOParam.CanCustomBatchAdd = false;
                InitiativeParam favouriteid = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 111);
                var fpb = DRANONOParam.AttachedData.FirstOrDefault(x => x.Id == favouriteid.ParamId);
                foreach (RowItemParam row in DRANONOParam.RowParams)
				{
					ParamBase sourcenamepb = row.GetParamByParamId(favouriteListID.ParamId);
					sourcenamepb.Visiable = false;
					ParamBase sourceidpb = row.GetParamByParamId(sourceid.Id);
					ParamBase numberid = row.GetParamByParamId(numbertype.Id);
				    // Rows whose number type is missing from the rebuilt range, or whose id is no
				    // longer among that type's contacts, are left as they are.
				    Dictionary<string, string> sourceCurRangeMapping;
					string sourceidValue = sourceidpb.Value;
				    if (!curRangeMapping.TryGetValue(numberid.Value, out sourceCurRangeMapping) || !sourceCurRangeMapping.ContainsKey(sourceidValue))
				    {
				        continue;
				    }

					// Narrowing the range to the single current value keeps the id visible while
					// only allowing that contact.
					sourceidpb.SetRange(new Dictionary<string, string>() { { sourceidValue, sourceCurRangeMapping[sourceidValue] } }, true);
					sourceidpb.SetRamValue(sourceidpb.Value, false);
				}
			}
		}

		/// <summary>
		/// Returns the next free row id: the largest parsed UiValue plus one. Rows with ids 0, 3
		/// and 5 give 6, and an empty table gives 1. uint.Parse throws if any cell is not a
		/// non-negative integer.
		/// </summary>
		private uint GetRowId(TableParam tb, int ParamId)
		{
			uint result = 0;
			var paramBases = tb.RowParams.Select(x => x.GetParamByParamId(ParamId));
			var rowsid = paramBases.Select(x => uint.Parse(x.UiValue));
			if (rowsid.ToList().Count > 0)
			{
				result = rowsid.Max();
				// A table whose only row has id 0 gives 0 rather than 1.
				if (rowsid.ToList().Count == 1 && result == 0)
				{
					return 0;
				}
			}
			return result + 1;
		}

        /// <summary>
        /// Deletes every type-"5" row from each page of the block that holds the index-8 type
        /// column, stepping the index only when nothing is removed, as in DeleteFavouriteFolder.
        /// </summary>
        private void ClearPOCDataInFolder(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template)
        {
            var favouriteListBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 8).BlockId, template, false);
            foreach (TableParam DRANONOParam in favouriteListBlock.Table2D.TableParams)
            {
                for (int i = 0; i < DRANONOParam.RowParams.Count;)
                {
                    var row = DRANONOParam.RowParams[i];
                    var groupTypePb = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 8).ParamId);
                    if (groupTypePb.Value == typeOfPoc)
                    {
                        DRANONOParam.RowParams.Remove(row);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        }

		/// <summary>
		/// True by default; it becomes false after a search with ttb at "1" or a confirmed change
		/// of ttb to "1", and becomes true again when ttb changes to "0".
		/// </summary>
		private bool isContainPOC = true;
        /// <summary>
        /// Folder names placed in the ttb warning text, chosen by the current language.
        /// </summary>
        private string favouriteFolderCH = "收藏夹";
        private string favouriteFolderEN = "FavouriteFolder";
        private string typeOfPoc = "5";
		/// <summary>
		/// Number-type options gathered by Init and kept for the life of this rule instance;
		/// SetNumberTypeRange works on copies of it.
		/// </summary>
		private Dictionary<string, string> DefaultDic = new Dictionary<string, string>();
		/// <summary>
		/// Returns null for missing inputs or when the id, type or switch parameter cannot be
		/// found; otherwise it updates blocks and parameters in place according to the kind of args
		/// and returns passivityParamBases.
		/// </summary>
		protected override ICollection<ParamBase> AppliedPassivityParamRule(
			ICollection<ParamBase> initiativeParamBases,
			ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			if (initiativeParamBases == null || !initiativeParamBases.Any()
				|| passivityParamBases == null || !passivityParamBases.Any()
                || relation == null || template == null)
			{
				return null;
			}

			var sourceid = passivityParamBases.FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.Where(x => x.Index == 0).FirstOrDefault().ParamId);
            var numbertype = initiativeParamBases.FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 8).ParamId);
            var favouriteswitch = initiativeParamBases.FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120).ParamId);
			var ttb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 300 == x.Index).ParamId);
		    if (sourceid == null || numbertype == null || favouriteswitch == null)
		    {
                return null;
		    }

			if (args == null)//搜索查询
			{
				// Only the value "1" changes the flag here; any other value leaves whatever an
				// earlier call set, which GetPOCContact then reads during Init.
				if (ttb.Value == "1")
				{
					isContainPOC = false;
				}
				Init(initiativeParamBases, passivityParamBases, relation, template);
			}
			else if (args is ValueChangedArgs) //修改参数值
			{
				var c = args as ValueChangedArgs;
                // A switch change re-runs the whole Init, which locks or unlocks the table and
                // rebuilds the ranges.
                if (c.CurrentParamBase.Id.Equals(favouriteswitch.Id))
                {
                    Init(initiativeParamBases, passivityParamBases, relation, template);
                }
                else if (c.CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 116).ParamId))
				{
				    //is nothing
				}
                else if (c.CurrentParamBase.Id == ttb.Id && c.CurrentParamBase.Value == "1")
                {
                    // The message takes the folder name in the active language; the
                    // "ThirdPartyPTTKey" text is expected to contain a format slot for it.
                    var realName = LanguagePackage.CurrentLanguageType == "zh-CN" ? favouriteFolderCH : favouriteFolderEN;
                    var message = string.Format(LanguagePackage.FindKey("ThirdPartyPTTKey"),realName);
                    var messageEventArgs = new MessageEventArgs(message, MessageTypeEnum.Exclamatory);
                    base.OnMessageHandler(messageEventArgs);
                    // A handler can set IsCancel; if it does, the flag stays true and the type-"5"
                    // rows are kept.
                    if (!messageEventArgs.IsCancel)
                    {
                        //删除收藏夹里的poc号码
                        isContainPOC = false;
                        ClearPOCDataInFolder(initiativeParamBases, relation, template);
                    }
                }
                else if (c.CurrentParamBase.Id == ttb.Id && c.CurrentParamBase.Value == "0")
                {
                    isContainPOC = true;
                }
			}
			else if (args is RowChangedArgs) //删除行
			{
			    // When a row changes in one of the three source blocks, the block decides which
			    // number type is affected. Favourite rows of that type either keep their id, with
			    // its range narrowed to that one contact, or are removed once the contact is gone.
			    var d = args as RowChangedArgs;
			    if (d.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId
                    || d.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).BlockId
                    || d.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 9).BlockId)
			    {
                    // The default "0" already covers the index-0 block; the branches below only
                    // make each mapping explicit.
                    var numbertypeString = "0";
                    if (d.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId)
                    {
                        numbertypeString = "0";
                    }
                    else if (d.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).BlockId)
                    {
                        numbertypeString = "1";
                    }
                    else if (d.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 9).BlockId)
                    {
                        numbertypeString = "5";
                    }

                    var favouriteListBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);

                    foreach (TableParam DRANONOParam in favouriteListBlock.Table2D.TableParams)
                    {
                        for (int i = 0; i < DRANONOParam.RowParams.Count;)
                        {
                            var row = DRANONOParam.RowParams[i];
                            var sourceidPb = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
                            var numberTypePb = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 8).ParamId);
                            if (numberTypePb.Value == numbertypeString)
                            {
                                // The contact map is rebuilt for every matching row, so each
                                // decision reads the source block as it is now.
                                var curRangeMapping = GetCurContact(numbertypeString, relation, template);
                                if (curRangeMapping.ContainsKey(sourceidPb.Value))
                                {
                                    sourceidPb.SetRange(new Dictionary<string, string>() { { sourceidPb.Value, curRangeMapping[sourceidPb.Value] } }, true);
                                }
                                else
                                {
                                    DRANONOParam.RowParams.Remove(row);
                                    // continue skips i++ because Remove has shifted the next row
                                    // into position i.
                                    continue;
                                }
                            }
                            i++;
                        }
                    }
			    }
			}
            else if (args.Source == UpdateSource.DeleteRow || args.Source == UpdateSource.BatchDeleteRow || args.Source == UpdateSource.CustomBatchDeleteRow || args.Source == UpdateSource.CustomDelete)
            {
                dynamic tableCurrent = args;
                TableParam currentTable = tableCurrent.CurrentTable;
                if (currentTable.BlockID != relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 8).BlockId)
                {
                    // Only custom deletes prune favourites; DeleteRow and BatchDeleteRow reach
                    // this branch but change nothing.
                    if (args.Source == UpdateSource.CustomDelete || args.Source == UpdateSource.CustomBatchDeleteRow)
                    {
                        List<RowItemParam> deletedRows = null;
                        // A single delete supplies DeletedRow, and a batch delete supplies the
                        // DeletedRows list.
                        if (args is DeleteRowArgs)
                        {
                            var deletedRowList = new List<RowItemParam>();
                            deletedRowList.Add(tableCurrent.DeletedRow);
                            deletedRows = deletedRowList;
                        }

                        if (args is BatchDeleteRowArgs)
                        {
                            deletedRows = tableCurrent.DeletedRows;
                        }

                        foreach (RowItemParam deletedrow in deletedRows)
                        {
                            // The first relation entry whose block is the current table gives the
                            // column read from each deleted row, whatever its index.
                            var numberTypeIP = relation.InitiativeParamCollection.FirstOrDefault(ip => ip.BlockId == currentTable.BlockID);
                            var deletedpb = deletedrow.GetParamByParamId(numberTypeIP.ParamId);
                            var type = "0";
                            if (numberTypeIP.BlockId == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId)
                            {
                                type = "0";
                            }
                            else if (numberTypeIP.BlockId == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 3).BlockId)
                            {
                                type = "1";
                            }
                            else if (numberTypeIP.BlockId == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 9).BlockId)
                            {
                                type = "5";
                            }
                            // Each deleted contact removes its favourite rows of the matching type
                            // on every page.
                            DeleteFavouriteFolder(relation, template, deletedpb, type);
                        }
                    }
                }
            }
            else if (args.Source == UpdateSource.CustomBatchAdd)
            {
                AddTableArgs e = args as AddTableArgs;
                // Keeps custom batch add off on newly added pages, matching what Init sets on
                // existing pages.
                e.AddTable.CanCustomBatchAdd = false;
            }

			return passivityParamBases;
		}

		/// <summary>
		/// Supplies rows for the favourites table only, the passive index-0 block; any other table
		/// gets null. Editing a row locks that row and returns it alone; adding returns one
		/// candidate row for each contact not yet in the table, or null when the switch is "0".
		/// </summary>
		protected override ICollection<RowItemParam> AppliedPassivityQueryBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, QueryTableDataArgs args, TemplateBase template = null)
		{
			if (initiativeParamBases == null || !initiativeParamBases.Any()
				|| passivityBlockDatas == null || !passivityBlockDatas.Any()
			|| relation == null || template == null)
			{
				return null;
			}
			var addformodify = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault();
		    if (addformodify.BlockId != args.CurrentTable.BlockID)
		    {
                return null;
		    }
			var numbertype = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 8);
			var selectMembers = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 113);
			if (args.CurrentRow != null) //修改时
			{
				//本块监督禁止修改
				var sourceidPb = args.CurrentRow.GetParamByParamId(addformodify.ParamId);
				sourceidPb.Enable = false;
				var numbertypePb = args.CurrentRow.GetParamByParamId(numbertype.ParamId);
				numbertypePb.Enable = false;

				// For rows of type "4" or "5" the index-113 member selection is locked as well.
				if (numbertypePb.Value == "4" || numbertypePb.Value == "5")
				{
					var fav = args.CurrentRow.GetParamByParamId(selectMembers.ParamId);
					fav.Enable = false;
				}

				return new List<RowItemParam>() { args.CurrentRow };
			}

			var favouriteswitch = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 120);
			var favouriteswitchParambase = initiativeParamBases.FirstOrDefault(pb => pb.Id == favouriteswitch.ParamId);
			var favouriteListBlock = BlockDataFactory.Instance.FindBlockData(addformodify.BlockId, template, false);
            var favouriteswitchListBlock = BlockDataFactory.Instance.FindBlockData(favouriteswitch.BlockId, template, false);

            // The lock check comes before the candidate rows are built, so a switched-off folder
            // offers no rows.
            if (favouriteswitchParambase.Value == "0")
            {
                SetFavouriteFolderStatus(favouriteListBlock, false);
                SetCurrentFolderPTTContactStatus(favouriteswitchListBlock, relation, false);
                return null;
            }
            SetFavouriteFolderStatus(favouriteListBlock, true);
            SetCurrentFolderPTTContactStatus(favouriteswitchListBlock, relation, true);

			var rows = new List<RowItemParam>();
			//1 限定用户列表分组类型范围
			var numbertypeRange = SetNumberTypeRange(relation, template);
			// If every offered type has been removed, the empty list is returned, not null.
			if (numbertypeRange.Count > 0)
			{
				foreach (var deletedKv in numbertypeRange)
				{
					var curRangeMapping = GetCurContact(deletedKv.Key.ToString(), relation, template);
					foreach (var kv in curRangeMapping)
					{
						// A contact is skipped when a row with the same type and id already
						// exists; for example, type "1" with id "8" is not offered again if the
						// table already has that pair.
						if (!args.CurrentTable.RowParams.Any(r => r.GetParamByParamId(numbertype.ParamId).Value == deletedKv.Key.ToString()
															&& r.GetParamByParamId(addformodify.ParamId).Value == kv.Key.ToString()))
						{
							var addrow = new RowItemParam(args.CurrentTable.DataTemplate);
							var favouriteid = relation.InitiativeParamCollection.Where(x => x.Index == 112).FirstOrDefault();
							var favouriteidPb = addrow.GetParamByParamId(favouriteid.ParamId);
							favouriteidPb.Visiable = false;
							// GetRowId gives the next id after the existing rows, and rows.Count
							// spaces out the candidates that are not in the table yet: with
							// existing ids 0 and 3, the first three new rows get 4, 5 and 6.
							favouriteidPb.Value = (GetRowId(args.CurrentTable, favouriteid.ParamId) + rows.Count).ToString();
							var sourceidpb = addrow.GetParamByParamId(addformodify.ParamId);
						    var oneDic = new Dictionary<string, string>();
						    oneDic.Add(kv.Key, kv.Value);
                            // The new row's id range is limited to its one contact, while its type
                            // cell gets the full offered range with the current type selected.
                            sourceidpb.SetRange(oneDic, true);
							sourceidpb.SetRamValue(kv.Key.ToString(), false);
							var numbertypepb = addrow.GetParamByParamId(numbertype.ParamId);
							numbertypepb.SetRange(numbertypeRange, true);
							numbertypepb.SetRamValue(deletedKv.Key.ToString(), false);
							rows.Add(addrow);
						}
					}
				}
			}

			return rows;
		}
	}
}
