using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CommonBase.BaseDefine;
using DBService.DBData;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.PlugFrame;
using Xunit;
using BlockType = DBService.Common.EnumsDefine.BlockType;

namespace WELRITO.Tests
{
    // 056's product rule plug, loaded the way 059's PlugHelper loads it: the bytes of
    // WELRITO.ComplexRule.GaltaVia.dll, the type WELRITO.ComplexRule.GaltaViaPlug by name, put in
    // the place of the other plugs and initialised with the RCDB version; then the rules reloaded
    // and ComplexLinkService runs the product rules of the relations in ParamTemplate.config.
    // Plugs and configs are process-wide, so each case runs in an application domain of its own.
    public class GaltaViaTests
    {
        private const int BasicBlockId = 100;

        // Init hands the plug's lookups to FuncManager under the names 054's SimpleRule setters
        // read, and the table guards to G2SpecialHelper.
        [Fact]
        public void PlugInitRegistersTheLookupsAndTableGuards()
        {
            Assert.Equal("True True True True True True True V1", RunInOwnDomain(PlugInitCase));
        }

        // Lorbeno (TMODMOE2EERule, link type 4242): a value change of one initiative parameter is
        // copied to the other; the template load changes nothing.
        [Fact]
        public void LorbenoRuleCopiesTheChangedValueToItsPartner()
        {
            Assert.Equal("0 7", RunInOwnDomain(LorbenoCase));
        }

        // IXSANIX (VOXSensitivityRule, link type 20149): the template load swaps the first and
        // third texts of the sensitivity list; a value change leaves the list alone.
        [Fact]
        public void IxsanixRuleSwapsTheSensitivityTextsOnTemplateLoadOnly()
        {
            Assert.Equal("high,mid,low high,mid,low", RunInOwnDomain(IxsanixCase));
        }

        // MPT (GetMPTIgnoreSchemeValue, link type 8000): the ignore-scheme parameter's value becomes
        // the scheme 013's MPT1343 dialling reads.
        [Fact]
        public void MptRuleHandsTheIgnoreSchemeToTheDialling()
        {
            Assert.Equal("0 1", RunInOwnDomain(MptCase));
        }

        // Common (RemoteLockStatusRule, link type 11): the template load sets the remote lock status
        // to unlocked; a value change keeps the value given.
        [Fact]
        public void CommonRuleUnlocksTheRemoteLockOnTemplateLoadOnly()
        {
            Assert.Equal("0 1", RunInOwnDomain(CommonCase));
        }

        // Trunking (VoiceBufferRule, link type 3031): a voice buffer switched on locks the buffer
        // setting at "1"; switched off, it frees it again.
        [Fact]
        public void TrunkingRuleLocksTheBufferSettingWhileTheBufferIsOn()
        {
            Assert.Equal("1 False True", RunInOwnDomain(TrunkingCase));
        }

        // AP (CellularDataControlRule, link type 1015): cellular data switched to "2" asks for a
        // confirmation (MessageTypeEnum.YesNo, the Confirm kind); refused, the switch goes back,
        // accepted, the second passivity parameter is set to "0" and locked.
        [Fact]
        public void ApRuleLocksTheDataSettingOnlyWhenTheUserConfirms()
        {
            Assert.Equal("True 0 1 True 0 False", RunInOwnDomain(ApCase));
        }

        // QEU (HomeStationCHannelRule, link type 3025): a new hunt plan clears the home and far-end
        // channels, offers the channels of the plan's table (none first) and locks the far end.
        [Fact]
        public void QeuRuleOffersTheHuntPlansChannelsAfterAPlanChange()
        {
            Assert.Equal("0 0 0,5,7 False", RunInOwnDomain(QeuCase));
        }

        // PDT (HomeGroupListRule, link type 2041): the template load fixes the home group list's
        // size and makes each entry's group parameter a group-dial ID.
        [Fact]
        public void PdtRuleFixesTheHomeGroupListOnTemplateLoad()
        {
            Assert.Equal("False True GroupDial", RunInOwnDomain(PdtCase));
        }

        // Lorbeno (GroupAssociatedSubscriberClassRule, link type 4263): an edited start-end range is
        // compared with the other rows only: a row apart from the rest stays correct, and a row
        // reaching into another's range is marked as overlapping.
        [Fact]
        public void LorbenoRuleMarksOnlyRangesThatOverlapAnotherRow()
        {
            Assert.Equal("True True", RunInOwnDomain(SubscriberClassOverlapCase));
        }

        private static void SubscriberClassOverlapCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"4263\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" />" +
                "<InitiativeParam BlockId=\"100\" ParamId=\"1002\" Index=\"1\" /><InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"3\" />" +
                "<InitiativeParam BlockId=\"200\" ParamId=\"2002\" Index=\"4\" /></InitiativeParamCollection><PassivityParamCollection>" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1003\" Index=\"0\" /></PassivityParamCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001, 2002) }, 1001, 1002, 1003);
            TableParam classes = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            foreach (string range in new[] { "10 20", "30 40" })
            {
                RowItemParam row = classes.AddDefaultRow();
                row.GetParamByParamId(2001).Value = range.Split(' ')[0];
                row.GetParamByParamId(2002).Value = range.Split(' ')[1];
            }
            RowItemParam first = classes.RowParams[0], second = classes.RowParams[1];
            ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(second, 2001, "25", classes));
            bool apart = second.GetParamByParamId(2001).ValidationResult.ErrorType == ErrorTypeEnum.OK;
            first.GetParamByParamId(2002).Value = "35";
            ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(first, 2002, "20", classes));
            AppDomain.CurrentDomain.SetData("result", apart + " " + (first.GetParamByParamId(2002).ValidationResult.ErrorType == ErrorTypeEnum.Other));
        }

        // Lorbeno (RoIPMCCAndMNCRule, link type 4233): on data loading a repeated MCC/MNC pair
        // takes the next free MNC even when another row's MCC cell is still empty.
        [Fact]
        public void RoIPRuleRenumbersARepeatedPairBesideARowWithAnEmptyMcc()
        {
            Assert.Equal("460:1 460:2 :1", RunInOwnDomain(RoIPEmptyMccCase));
        }

        private static void RoIPEmptyMccCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"4233\"><InitiativeParamCollection><InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" />" +
                "<InitiativeParam BlockId=\"200\" ParamId=\"2002\" Index=\"1\" /></InitiativeParamCollection><PassivityParamCollection>" +
                "<PassivityParam BlockId=\"200\" ParamId=\"2002\" Index=\"0\" /></PassivityParamCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001, 2002) }, 1001);
            TableParam networks = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            foreach (string pair in new[] { "460 1", "460 1", " 1" })
            {
                RowItemParam row = networks.AddDefaultRow();
                row.GetParamByParamId(2001).Max = "999";
                row.GetParamByParamId(2001).Value = pair.Split(' ')[0];
                row.GetParamByParamId(2002).Min = "1";
                row.GetParamByParamId(2002).Max = "99";
                row.GetParamByParamId(2002).Value = pair.Split(' ')[1];
            }
            ComplexLinkService.Instance.TryAppliedLink(template, new TemplateSavedArgs(template) { Source = UpdateSource.DataLoading });
            AppDomain.CurrentDomain.SetData("result", string.Join(" ", networks.RowParams.Select(x => x.GetParamByParamId(2001).Value + ":" + x.GetParamByParamId(2002).Value)));
        }

        private static string RunInOwnDomain(CrossAppDomainDelegate testCase)
        {
            var domain = AppDomain.CreateDomain("GaltaViaTests", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(testCase);
                return (string)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void PlugInitCase()
        {
            ILinkRulePlug plug = LoadGaltaVia("");
            var names = new[] { "GetUserIdByAirID_Func", "GetCPSXSchedules", "DialIdIsUseable", "FuncReturn" };
            var found = names.Select(x => (FuncManager.Instance.TryGetValue(x) != null).ToString()).ToList();
            found.Add((G2SpecialHelper.CanDeleteMPT1343SchemeRows != null).ToString());
            found.Add((G2SpecialHelper.CanAddTableParam != null).ToString());
            found.Add((G2SpecialHelper.CanDeleteFolders != null).ToString());
            found.Add(plug.Version);
            AppDomain.CurrentDomain.SetData("result", string.Join(" ", found));
        }

        private static void LorbenoCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"4242\"><InitiativeParamCollection>" +
                "<InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" /><InitiativeParam BlockId=\"100\" ParamId=\"1002\" Index=\"1\" />" +
                "</InitiativeParamCollection><PassivityParamCollection><PassivityParam BlockId=\"100\" ParamId=\"1002\" Index=\"0\" /></PassivityParamCollection></ComplexLink>");
            var template = NewTemplate(1001, 1002);
            ParamBase idle = template.GetParamBase(1001), timing = template.GetParamBase(1002);
            ComplexLinkService.Instance.TryAppliedLink(template);
            string afterLoad = timing.Value;
            idle.Value = "7";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(idle, "0"));
            AppDomain.CurrentDomain.SetData("result", afterLoad + " " + timing.Value);
        }

        private static void IxsanixCase()
        {
            LoadGaltaVia(Relation(20149, 1001, 1002));
            var template = NewTemplate(1001, 1002);
            ParamBase sensitivity = template.GetParamBase(1001);
            sensitivity.SetRange(new Dictionary<string, string> { { "0", "low" }, { "1", "mid" }, { "2", "high" } }, true);
            ComplexLinkService.Instance.TryAppliedLink(template);
            string afterLoad = string.Join(",", sensitivity.CollectionRange.Values.Values);
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(sensitivity, "0"));
            AppDomain.CurrentDomain.SetData("result", afterLoad + " " + string.Join(",", sensitivity.CollectionRange.Values.Values));
        }

        private static void MptCase()
        {
            LoadGaltaVia(Relation(8000, 1001, 1002));
            var template = NewTemplate(1001, 1002);
            string before = WELRITO.Data.DialService.MPT1343Dial.IgnoreScheme;
            template.GetParamBase(1001).Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(template.GetParamBase(1001), "0"));
            AppDomain.CurrentDomain.SetData("result", before + " " + WELRITO.Data.DialService.MPT1343Dial.IgnoreScheme);
        }

        // MPT (MPTContactChangedRule, link type 8003): with the scheme off ("1"), the first contact
        // added to an empty table takes the first valid air ID after 0.
        [Fact]
        public void MptContactRuleNumbersTheFirstContactOfAnEmptyTable()
        {
            Assert.Equal("1", RunInOwnDomain(MptFirstContactCase));
        }

        private static void MptFirstContactCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"8003\"><InitiativeParamCollection><InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" />" +
                "</InitiativeParamCollection><PassivityParamCollection><PassivityParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" />" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1001\" Index=\"1\" /><PassivityParam BlockId=\"100\" ParamId=\"1002\" Index=\"2\" /></PassivityParamCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001) }, 1001, 1002);
            template.GetParamBase(1001).Value = "1";
            template.GetParamBase(1002).Value = "1";
            TableParam contacts = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            RowItemParam row = contacts.AddDefaultRow();
            ParamBase id = row.GetParamByParamId(2001);
            id.IsIdentity = true;
            id.Max = "16776415";
            ComplexLinkService.Instance.TryAppliedLink(template, new AddRowArgs(row, contacts));
            AppDomain.CurrentDomain.SetData("result", id.Value);
        }

        private static void CommonCase()
        {
            LoadGaltaVia(Relation(11, 1001, 1002));
            var template = NewTemplate(1001, 1002);
            ParamBase lockStatus = template.GetParamBase(1001);
            lockStatus.Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template);
            string afterLoad = lockStatus.Value;
            lockStatus.Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(lockStatus, "0"));
            AppDomain.CurrentDomain.SetData("result", afterLoad + " " + lockStatus.Value);
        }

        private static void TrunkingCase()
        {
            LoadGaltaVia(Relation(3031, 1001, 1002));
            var template = NewTemplate(1001, 1002);
            ParamBase buffer = template.GetParamBase(1001), setting = template.GetParamBase(1002);
            buffer.Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(buffer, "0"));
            string locked = setting.Value + " " + setting.Enable;
            buffer.Value = "0";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(buffer, "1"));
            AppDomain.CurrentDomain.SetData("result", locked + " " + setting.Enable);
        }

        private static void ApCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"1015\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" />" +
                "</InitiativeParamCollection><PassivityParamCollection><PassivityParam BlockId=\"100\" ParamId=\"1002\" Index=\"0\" />" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1003\" Index=\"1\" /></PassivityParamCollection></ComplexLink>");
            var template = NewTemplate(1001, 1002, 1003);
            ParamBase cellular = template.GetParamBase(1001), data = template.GetParamBase(1003);
            data.Value = "1";
            var asked = new List<string>();
            bool refuse = true;
            ComplexLinkService.Instance.MessageHandler = e => { asked.Add((e.MessageType == MessageTypeEnum.Confirm).ToString()); e.IsCancel = refuse; };
            cellular.Value = "2";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(cellular, "0"));
            string refused = cellular.Value + " " + data.Value + " " + data.Enable;
            refuse = false;
            cellular.Value = "2";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(cellular, "0"));
            AppDomain.CurrentDomain.SetData("result", asked[0] + " " + refused + " " + data.Value + " " + data.Enable);
        }

        private static void QeuCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"3025\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" />" +
                "<InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"1\" /><InitiativeParam BlockId=\"300\" ParamId=\"3001\" Index=\"2\" />" +
                "</InitiativeParamCollection><PassivityParamCollection><PassivityParam BlockId=\"100\" ParamId=\"1002\" Index=\"0\" />" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1003\" Index=\"1\" /></PassivityParamCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001), NewBlock(300, BlockType.OneDimen, 3001) }, 1001, 1002, 1003);
            TableParam channels = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            foreach (string channel in new[] { "7", "5", "7" })
            {
                channels.AddDefaultRow().GetParamByParamId(2001).Value = channel;
            }
            ParamBase plan = template.GetParamBase(1001), home = template.GetParamBase(1002), farEnd = template.GetParamBase(1003);
            plan.Value = "1";
            home.Value = "5";
            farEnd.Value = "7";
            plan.Value = "0";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(plan, "1"));
            AppDomain.CurrentDomain.SetData("result", home.Value + " " + farEnd.Value + " " + string.Join(",", home.CollectionRange.Values.Keys) + " " + farEnd.Enable);
        }

        // QEU (HomeStationChannelRowChangedRule, link type 3024): an edited channel table holding a
        // channel "0" still offers its channels, with the one "0" as none.
        [Fact]
        public void QeuRowChangedRuleOffersTheChannelsWhenARowHoldsChannelZero()
        {
            Assert.Equal("0,5", RunInOwnDomain(QeuRowChangedZeroCase));
        }

        private static void QeuRowChangedZeroCase()
        {
            LoadGaltaVia(QeuRelation(3024));
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001), NewBlock(300, BlockType.OneDimen, 3001) }, 1001, 1002, 1003);
            TableParam channels = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            RowItemParam edited = channels.AddDefaultRow();
            channels.AddDefaultRow().GetParamByParamId(2001).Value = "5";
            ComplexLinkService.Instance.TryAppliedLink(template, new RowChangedArgs(channels, edited, edited));
            AppDomain.CurrentDomain.SetData("result", string.Join(",", template.GetParamBase(1002).CollectionRange.Values.Keys));
        }

        // QEU (HomeStationCHannelRule, link type 3025): a row added with channel "0" beside channel 5
        // still offers the channels, with the one "0" as none.
        [Fact]
        public void QeuRuleOffersTheChannelsWhenAnAddedRowHoldsChannelZero()
        {
            Assert.Equal("0,5", RunInOwnDomain(QeuAddZeroCase));
        }

        private static void QeuAddZeroCase()
        {
            LoadGaltaVia(QeuRelation(3025));
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001), NewBlock(300, BlockType.OneDimen, 3001) }, 1001, 1002, 1003);
            TableParam channels = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            channels.AddDefaultRow().GetParamByParamId(2001).Value = "5";
            ComplexLinkService.Instance.TryAppliedLink(template, new AddRowArgs(channels.AddDefaultRow(), channels));
            AppDomain.CurrentDomain.SetData("result", string.Join(",", template.GetParamBase(1002).CollectionRange.Values.Keys));
        }

        // Lorbeno (DMOHomeParamRule, link type 4022): deleting the folder table at position 1 keeps
        // the home folder selection of folder static id 1, which is another, still existing table.
        [Fact]
        public void DmoHomeRuleKeepsAnotherFoldersSelectionWhenAFolderTableIsDeleted()
        {
            Assert.Equal("1", RunInOwnDomain(DmoFolderDeleteCase));
        }

        private static void DmoFolderDeleteCase()
        {
            string initiative = "";
            foreach (string link in new[] { "0 200 2001", "1 102 3001", "3 100 1001", "4 102 6004", "6 102 6006", "7 200 2002", "110 102 6110", "111 102 6111", "120 100 1002", "151 102 6151" })
            {
                string[] part = link.Split(' ');
                initiative += "<InitiativeParam BlockId=\"" + part[1] + "\" ParamId=\"" + part[2] + "\" Index=\"" + part[0] + "\" />";
            }
            LoadGaltaVia("<ComplexLink LinkType=\"4022\"><InitiativeParamCollection>" + initiative + "</InitiativeParamCollection><PassivityParamCollection>" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1003\" Index=\"0\" /></PassivityParamCollection></ComplexLink>");
            DataBaseAdapter.SetDataBasePath(DBServiceTests.MakeDatabase("V4.0.00.000"));
            DataBaseAdapter.Instance.Load();
            var template = NewTemplate(new[] { NewBlock(102, BlockType.TwoDimen, 3001), NewBlock(200, BlockType.OneDimen, 2001, 2002) }, 1001, 1002, 1003);
            Table2dParam folders = BlockDataFactory.Instance.FindBlockData(102, template).Table2D;
            folders.DeleteAllPages();
            // Visible folders (6004) without a parent (6151) with static ids (6006) 1 and 2.
            foreach (string staticId in new[] { "1", "2" })
            {
                var folder = new TableParam(102, 4, 0, 0, true, false) { Name = "Folder" + staticId };
                foreach (string attached in new[] { "6004 1", "6006 " + staticId, "6151 -1" })
                {
                    var pb = new ParamBase(new DBParam { Id = int.Parse(attached.Split(' ')[0]), DefaultValueCn = "0", DefaultValueEn = "0" });
                    pb.Value = attached.Split(' ')[1];
                    folder.AttachedData.Add(pb);
                }
                folders.TableParams.Add(folder);
            }
            ParamBase homeFolder = template.GetParamBase(1001);
            homeFolder.Value = "1";
            TableParam deleted = folders.TableParams[1];
            folders.TableParams.RemoveAt(1);
            ComplexLinkService.Instance.TryAppliedLink(template, new DeleteTableArgs(1, deleted, folders));
            AppDomain.CurrentDomain.SetData("result", homeFolder.Value);
        }

        // Favourites (QueryData_FavouriteFolderList, link type 2064): a trunking folder row switched
        // to a subgroup whose one contact is already in the folder keeps its contact, and the linking
        // ends with the row's parameters instead of failing on the missing subgroup.
        [Fact]
        public void FolderListRuleKeepsTheContactWhenTheNewSubgroupIsFull()
        {
            Assert.Equal("True", RunInOwnDomain(FolderListFullSubgroupCase));
        }

        private static void FolderListFullSubgroupCase()
        {
            TemplateBase template = FolderListTemplate();
            Table2dParam pages = BlockDataFactory.Instance.FindBlockData(102, template).Table2D;
            TableParam folder = pages.AddPage();
            pages.AddPage().AddDefaultRow();
            BlockDataFactory.Instance.FindBlockData(400, template).Table.AddDefaultRow().GetParamByParamId(4001).Value = "1";
            RowItemParam held = folder.AddDefaultRow(), edited = folder.AddDefaultRow();
            held.GetParamByParamId(2002).Value = "1";
            edited.GetParamByParamId(2002).Value = "1";
            var affected = ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(edited, 2002, "0", folder));
            AppDomain.CurrentDomain.SetData("result", affected.Any(x => x.AffectedParamBases.Contains(edited.GetParamByParamId(2003))).ToString());
        }

        // Favourites (QueryData_FavouriteFolderList, link type 2064): a folder row switched to the
        // phone type while there is no phone contact ends the linking with the row's parameters
        // instead of failing on the empty source.
        [Fact]
        public void FolderListRuleHandlesATypeWithNoFreeEntries()
        {
            Assert.Equal("True", RunInOwnDomain(FolderListEmptyTypeCase));
        }

        private static void FolderListEmptyTypeCase()
        {
            TemplateBase template = FolderListTemplate();
            TableParam folder = BlockDataFactory.Instance.FindBlockData(102, template).Table2D.AddPage();
            RowItemParam row = folder.AddDefaultRow();
            row.GetParamByParamId(2001).Value = "3";
            var affected = ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(row, 2001, "0", folder));
            AppDomain.CurrentDomain.SetData("result", affected.Any(x => x.AffectedParamBases.Contains(row.GetParamByParamId(2002))).ToString());
        }

        // Favourites (QueryData_FavouriteFolderList, link type 2064, not triggered directly): the
        // push-to-talk switch confirmed on removes the folder's push-to-talk rows, and switched off
        // again offers the push-to-talk contacts once more.
        [Fact]
        public void FolderListRuleClearsAndOffersPushToTalkAsTheSwitchFollows()
        {
            Assert.Equal("1 1", RunInOwnDomain(FolderListPushToTalkCase));
        }

        private static void FolderListPushToTalkCase()
        {
            TemplateBase template = FolderListTemplate();
            TableParam folder = BlockDataFactory.Instance.FindBlockData(102, template).Table2D.AddPage();
            folder.AddDefaultRow().GetParamByParamId(2001).Value = "4";
            folder.AddDefaultRow().GetParamByParamId(2001).Value = "1";
            BlockDataFactory.Instance.FindBlockData(600, template).Table.AddDefaultRow();
            ComplexLinkService.Instance.MessageHandler = e => e.IsCancel = false;
            ParamBase poc = template.GetParamBase(1001);
            poc.Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(poc, "0"));
            string kept = folder.RowParams.Count.ToString();
            poc.Value = "0";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(poc, "1"));
            int offered = ComplexLinkService.Instance.TryAppliedLink(template, new QueryTableDataArgs(folder, null)).Sum(x => x.AffectedRowDatas.Count);
            AppDomain.CurrentDomain.SetData("result", kept + " " + offered);
        }

        // The favourites folder relation (link type 2064, TiggerWay 1): folder rows in 2D block 102
        // (type 2001, department 2002, contact 2003), the push-to-talk switch 1001, empty channel and
        // phone sources in block 200, the subgroup list in 400 (subgroup pages of 102) and the
        // push-to-talk contacts in 600.
        private static TemplateBase FolderListTemplate()
        {
            string[] initiative = { "0 102 2001", "1 102 2002", "2 102 2003", "3 102 2004", "4 102 2005", "5 100 1001", "6 102 2006" };
            string[] passivity = { "0 100 1002", "3 200 2101", "4 200 2101", "5 200 2101", "6 102 2001", "7 200 2101", "8 200 2101", "9 200 2102",
                "10 200 2102", "11 200 2102", "12 600 6002", "13 600 6001", "14 400 4001", "15 600 6002" };
            Func<string[], string, string> links = (list, kind) => string.Concat(list.Select(x => "<" + kind + " BlockId=\"" + x.Split(' ')[1] +
                "\" ParamId=\"" + x.Split(' ')[2] + "\" Index=\"" + x.Split(' ')[0] + "\" />"));
            LoadGaltaVia("<ComplexLink LinkType=\"2064\" TiggerWay=\"1\"><InitiativeParamCollection>" + links(initiative, "InitiativeParam") +
                "</InitiativeParamCollection><PassivityParamCollection>" + links(passivity, "PassivityParam") + "</PassivityParamCollection>" +
                "<PassivityBlockCollection><PassivityBlock BlockId=\"600\" ParamId=\"6001\" Index=\"0\" /></PassivityBlockCollection></ComplexLink>");
            DataBaseAdapter.SetDataBasePath(DBServiceTests.MakeDatabase("V4.0.00.000"));
            DataBaseAdapter.Instance.Load();
            var template = NewTemplate(new[] { NewBlock(102, BlockType.TwoDimen, 2001, 2002, 2003, 2004, 2005, 2006), NewBlock(200, BlockType.OneDimen, 2101, 2102),
                NewBlock(400, BlockType.OneDimen, 4001), NewBlock(600, BlockType.OneDimen, 6001, 6002) }, 1001, 1002);
            BlockDataFactory.Instance.FindBlockData(102, template).Table2D.DeleteAllPages();
            return template;
        }

        // The QEU channel relation: hunt plan 1001 (index 0), channel tables 200 and 300 (indexes 1 and 2), home and far-end channels 1002 and 1003.
        private static string QeuRelation(int linkType)
        {
            return "<ComplexLink LinkType=\"" + linkType + "\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" />" +
                "<InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"1\" /><InitiativeParam BlockId=\"300\" ParamId=\"3001\" Index=\"2\" />" +
                "</InitiativeParamCollection><PassivityParamCollection><PassivityParam BlockId=\"100\" ParamId=\"1002\" Index=\"0\" />" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1003\" Index=\"1\" /></PassivityParamCollection></ComplexLink>";
        }

        private static void PdtCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"2041\"><PassivityParamCollection><PassivityParam BlockId=\"102\" ParamId=\"2001\" Index=\"0\" />" +
                "</PassivityParamCollection></ComplexLink>");
            // A two-dimensional table is built with its one-dimensional partner, which the database names (DBServiceTests' 101 and 102).
            DataBaseAdapter.SetDataBasePath(DBServiceTests.MakeDatabase("V4.0.00.000"));
            DataBaseAdapter.Instance.Load();
            var template = NewTemplate(new[] { NewBlock(102, BlockType.TwoDimen, 2001) }, 1001);
            Table2dParam homeGroups = BlockDataFactory.Instance.FindBlockData(102, template).Table2D;
            ComplexLinkService.Instance.TryAppliedLink(template);
            ParamBase group = homeGroups.DataTemplate.GetParamByParamId(2001);
            AppDomain.CurrentDomain.SetData("result", homeGroups.CanUpdateRow + " " + (group.DialIdType == WELRITO.Data.DialService.DialIdType.Group) + " " + group.UiType);
        }

        // GroupAttachmentRule (link type 3020): loading a template with group attachment on locks
        // the attachment table but keeps its rows; switching attachment off unlocks it again.
        [Fact]
        public void GroupAttachmentRuleKeepsTheRowsOnLoadAndFollowsTheSwitch()
        {
            Assert.Equal("2 False True", RunInOwnDomain(GroupAttachmentCase));
        }

        private static void GroupAttachmentCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"3020\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" />" +
                "<InitiativeParam BlockId=\"100\" ParamId=\"1002\" Index=\"1\" /></InitiativeParamCollection><PassivityParamCollection>" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1003\" Index=\"0\" /><PassivityParam BlockId=\"100\" ParamId=\"1004\" Index=\"1\" />" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1005\" Index=\"2\" /></PassivityParamCollection><PassivityBlockCollection>" +
                "<PassivityBlock BlockId=\"200\" ParamId=\"2001\" Index=\"0\" /></PassivityBlockCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001) }, 1001, 1002, 1003, 1004, 1005);
            TableParam groups = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            groups.AddDefaultRow();
            groups.AddDefaultRow();
            ParamBase attachment = template.GetParamBase(1002);
            attachment.Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template);
            string afterLoad = groups.RowParams.Count + " " + groups.CanAdd;
            attachment.Value = "0";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(attachment, "1"));
            AppDomain.CurrentDomain.SetData("result", afterLoad + " " + groups.CanAdd);
        }

        // DRANONONetworkRule (link type 4007): an edited MCC/MNC pair is flagged Duplicate only
        // when that pair repeats, not when two other rows share a pair.
        [Fact]
        public void NetworkRuleFlagsOnlyARepeatedEditedPair()
        {
            Assert.Equal("False True", RunInOwnDomain(NetworkCase));
        }

        private static void NetworkCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"4007\"><InitiativeParamCollection><InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" />" +
                "<InitiativeParam BlockId=\"200\" ParamId=\"2002\" Index=\"1\" /></InitiativeParamCollection><PassivityParamCollection>" +
                "<PassivityParam BlockId=\"200\" ParamId=\"2002\" Index=\"0\" /></PassivityParamCollection><PassivityBlockCollection>" +
                "<PassivityBlock BlockId=\"200\" ParamId=\"2002\" Index=\"0\" /></PassivityBlockCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001, 2002) }, 1001);
            TableParam networks = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            foreach (string pair in new[] { "460 1", "460 1", "460 2" })
            {
                RowItemParam row = networks.AddDefaultRow();
                row.GetParamByParamId(2001).Value = pair.Split(' ')[0];
                row.GetParamByParamId(2002).Value = pair.Split(' ')[1];
            }
            var flagged = new List<string>();
            // Each change also renumbers the repeated second row, so it is put back before each edit.
            foreach (int index in new[] { 2, 1 })
            {
                networks.RowParams[1].GetParamByParamId(2002).Value = "1";
                RowItemParam edited = networks.RowParams[index];
                ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(edited, 2002, "0", networks));
                flagged.Add((edited.GetParamByParamId(2002).ValidationResult.ErrorType == ErrorTypeEnum.DUPLICATE).ToString());
            }
            AppDomain.CurrentDomain.SetData("result", string.Join(" ", flagged));
        }

        // IXSANIX (AnalogChannelModeStatusRule, link type 2031): a row edit that makes the receive and
        // transmit sides equal puts the channel into direct mode ("0"), locks talk-around at "0" and
        // leaves rx-only as it was.
        [Fact]
        public void IxsanixAnalogRowEditSetsDirectModeAndLeavesRxOnlyAlone()
        {
            Assert.Equal("0 0 False 0 True", RunInOwnDomain(AnalogChannelModeCase));
        }

        private static void AnalogChannelModeCase()
        {
            string links = "";
            for (int i = 0; i < 7; i++)
            {
                links += "<InitiativeParam BlockId=\"200\" ParamId=\"" + (2001 + i) + "\" Index=\"" + i + "\" />";
            }
            string passive = "";
            for (int i = 0; i < 4; i++)
            {
                passive += "<PassivityParam BlockId=\"200\" ParamId=\"" + (2008 + i) + "\" Index=\"" + i + "\" />";
            }
            LoadGaltaVia("<ComplexLink LinkType=\"2031\"><InitiativeParamCollection>" + links + "</InitiativeParamCollection>" +
                "<PassivityParamCollection>" + passive + "</PassivityParamCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001, 2002, 2003, 2004, 2005, 2006, 2007, 2008, 2009, 2010, 2011) }, 1001);
            TableParam channels = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            RowItemParam row = channels.AddDefaultRow();
            ParamBase mode = row.GetParamByParamId(2007), talkAround = row.GetParamByParamId(2008), rxOnly = row.GetParamByParamId(2009);
            mode.Value = "1";
            talkAround.Value = "1";
            row.GetParamByParamId(2001).Value = "4460";
            row.GetParamByParamId(2002).Value = "4460";
            ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(row, 2002, "4470", channels));
            AppDomain.CurrentDomain.SetData("result", mode.Value + " " + talkAround.Value + " " + talkAround.Enable + " " + rxOnly.Value + " " + rxOnly.Enable);
        }

        // IXSANIX (ContactOneTouchCallRule, link type 20119): a contact's alias edited beside an
        // unfilled contact (call ID "0") keeps the one-touch row's selection, which is its call ID,
        // and offers the new alias.
        [Fact]
        public void ContactRuleKeepsTheOneTouchSelectionWhenAContactsAliasChanges()
        {
            Assert.Equal("100 0 Robert", RunInOwnDomain(ContactAliasCase));
        }

        private static void ContactAliasCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"20119\"><InitiativeParamCollection><InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" />" +
                "<InitiativeParam BlockId=\"200\" ParamId=\"2002\" Index=\"1\" /><InitiativeParam BlockId=\"200\" ParamId=\"2003\" Index=\"2\" />" +
                "</InitiativeParamCollection><PassivityParamCollection><PassivityParam BlockId=\"300\" ParamId=\"3001\" Index=\"0\" />" +
                "<PassivityParam BlockId=\"300\" ParamId=\"3002\" Index=\"1\" /><PassivityParam BlockId=\"300\" ParamId=\"3003\" Index=\"2\" />" +
                "<PassivityParam BlockId=\"300\" ParamId=\"3004\" Index=\"3\" /></PassivityParamCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001, 2002, 2003), NewBlock(300, BlockType.OneDimen, 3001, 3002, 3003, 3004) }, 1001);
            TableParam contacts = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            RowItemParam bob = contacts.AddDefaultRow();
            bob.GetParamByParamId(2001).Value = "100";
            ParamBase alias = bob.GetParamByParamId(2003);
            alias.SetUiType(ParamUiType.UiStringType);
            alias.Value = "Robert";
            contacts.AddDefaultRow();
            RowItemParam oneTouch = BlockDataFactory.Instance.FindBlockData(300, template).Table.AddDefaultRow();
            ParamBase callList = oneTouch.GetParamByParamId(3001);
            callList.SetRange(new Dictionary<string, string> { { "0", "None" }, { "100", "Bob" } }, true);
            callList.Value = "100";
            oneTouch.GetParamByParamId(3003).Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template, new RowChangedArgs(contacts, bob, bob));
            AppDomain.CurrentDomain.SetData("result", callList.Value + " " + oneTouch.GetParamByParamId(3004).Value + " " + callList.CollectionRange.Values["100"]);
        }

        // IXSANIX (OTARRule, link type 2100): after one write encrypted both keys, a write that
        // changes only the transmit key leaves the stored (encrypted) store key as it is.
        [Fact]
        public void OtarRuleEncryptsOnlyTheKeyThatChanged()
        {
            Assert.Equal("True False", RunInOwnDomain(OtarCase));
        }

        private static void OtarCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"2100\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" />" +
                "</InitiativeParamCollection><PassivityParamCollection><PassivityParam BlockId=\"100\" ParamId=\"1002\" Index=\"0\" />" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1003\" Index=\"1\" /><PassivityParam BlockId=\"100\" ParamId=\"1004\" Index=\"3\" />" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1005\" Index=\"4\" /></PassivityParamCollection></ComplexLink>");
            var template = NewTemplate(1001, 1002, 1003, 1004, 1005);
            ParamBase transmitKey = template.GetParamBase(1002), storeKey = template.GetParamBase(1003);
            ComplexLinkService.Instance.TryAppliedLink(template);
            var write = new ValueChangedArgs(template.GetParamBase(1001), "0") { Source = UpdateSource.SingleBlock };
            transmitKey.Value = new string('1', 64);
            storeKey.Value = new string('2', 64);
            ComplexLinkService.Instance.TryAppliedLink(template, write);
            string storedKey = storeKey.Value, sentKey = transmitKey.Value;
            transmitKey.Value = new string('3', 64);
            ComplexLinkService.Instance.TryAppliedLink(template, write);
            AppDomain.CurrentDomain.SetData("result", (storeKey.Value == storedKey) + " " + (transmitKey.Value == sentKey));
        }

        // Lorbeno (DRANONOFixedLAApplicationRelationRule, link type 4244): a single added row is
        // the copy source of its group's GPS state, as the first row of a batch add is.
        [Fact]
        public void FixedLaRuleCopiesTheGpsStateOfASingleAddedRowToItsGroup()
        {
            Assert.Equal("1", RunInOwnDomain(FixedLaSingleAddCase));
        }

        private static void FixedLaSingleAddCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"4244\"><InitiativeParamCollection><InitiativeParam BlockId=\"200\" ParamId=\"2002\" Index=\"6\" />" +
                "</InitiativeParamCollection><PassivityParamCollection><PassivityParam BlockId=\"200\" ParamId=\"2001\" Index=\"2\" /></PassivityParamCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001, 2002) }, 1001);
            TableParam groups = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            RowItemParam first = groups.AddDefaultRow(), added = groups.AddDefaultRow();
            first.GetParamByParamId(2001).Value = "3";
            added.GetParamByParamId(2001).Value = "3";
            added.GetParamByParamId(2002).Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template, new AddRowArgs(added, groups));
            AppDomain.CurrentDomain.SetData("result", first.GetParamByParamId(2002).Value);
        }

        // P3 (ConventionalP3DialRule, link type 2001): a contact added with the call ID and type of
        // an existing contact leaves the digital call ID list of that type built, with the ID once.
        [Fact]
        public void P3RuleBuildsTheCallIdListWhenTwoContactsShareAnIdAndType()
        {
            Assert.Equal("5", RunInOwnDomain(P3SharedContactCase));
        }

        private static void P3SharedContactCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"2001\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" />" +
                "</InitiativeParamCollection><PassivityBlockCollection><PassivityBlock BlockId=\"301\" ParamId=\"3012\" Index=\"1\" />" +
                "<PassivityBlock BlockId=\"301\" ParamId=\"3011\" Index=\"2\" /><PassivityBlock BlockId=\"200\" ParamId=\"2001\" Index=\"4\" />" +
                "<PassivityBlock BlockId=\"200\" ParamId=\"2002\" Index=\"5\" /><PassivityBlock BlockId=\"200\" ParamId=\"2003\" Index=\"6\" />" +
                "</PassivityBlockCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001, 2002, 2003), NewBlock(301, BlockType.OneDimen, 3011, 3012) }, 1001);
            RowItemParam channel = BlockDataFactory.Instance.FindBlockData(301, template).Table.AddDefaultRow();
            channel.GetParamByParamId(3012).Value = "1";
            TableParam contacts = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            RowItemParam added = null;
            for (int i = 0; i < 2; i++)
            {
                added = contacts.AddDefaultRow();
                added.GetParamByParamId(2001).Value = "5";
                added.GetParamByParamId(2002).Value = "1";
            }
            ComplexLinkService.Instance.TryAppliedLink(template, new AddRowArgs(added, contacts));
            AppDomain.CurrentDomain.SetData("result", string.Join(",", channel.GetParamByParamId(3011).CollectionRange.Values.Keys));
        }

        // MPT (MPTContactChangedRule, link type 8003) on a CPSX system ("0"), private contacts, with
        // the plan L = M = S = 1, whose last private number is 32779317: a contact added after it
        // finds no number left; the add ends and the row keeps the number it came with.
        [Fact]
        public void MptContactRuleEndsTheCpsxNumberingAtThePlansLastNumber()
        {
            Assert.Equal("0", RunInOwnDomainWithin(MptCpsxLastNumberCase));
        }

        // Three contacts added at once after 32779315: the first two take the plan's last numbers,
        // the third, left without one, is taken out.
        [Fact]
        public void MptContactRuleKeepsTheNumberedContactsOfABatchThatOutrunsTheCpsxPlan()
        {
            Assert.Equal("32779315,32779316,32779317", RunInOwnDomainWithin(MptCpsxBatchCase));
        }

        private static void MptCpsxLastNumberCase()
        {
            TemplateBase template;
            TableParam contacts = CpsxContacts("32779317", out template);
            RowItemParam row = contacts.AddDefaultRow();
            ComplexLinkService.Instance.TryAppliedLink(template, new AddRowArgs(row, contacts));
            AppDomain.CurrentDomain.SetData("result", row.GetParamByParamId(2001).UiValue);
        }

        private static void MptCpsxBatchCase()
        {
            TemplateBase template;
            TableParam contacts = CpsxContacts("32779315", out template);
            for (int i = 0; i < 3; i++)
            {
                contacts.AddDefaultRow();
            }
            ComplexLinkService.Instance.TryAppliedLink(template, new BatchAddRowArgs(3, contacts));
            AppDomain.CurrentDomain.SetData("result", string.Join(",", contacts.RowParams.Select(x => x.GetParamByParamId(2001).UiValue)));
        }

        // The contact table of a CPSX system with one contact; the plan (L = M = S = 1) loaded as
        // the scheme list rule (CPSXSchemeListRule) loads it.
        private static TableParam CpsxContacts(string number, out TemplateBase template)
        {
            ILinkRulePlug plug = LoadGaltaVia("<ComplexLink LinkType=\"8003\"><InitiativeParamCollection><InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"1\" />" +
                "</InitiativeParamCollection><PassivityParamCollection><PassivityParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" />" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1001\" Index=\"1\" /><PassivityParam BlockId=\"100\" ParamId=\"1002\" Index=\"2\" /></PassivityParamCollection></ComplexLink>");
            Type scheme = plug.GetType().Assembly.GetType("WELRITO.ComplexRule.Helpers.QueryCPSXScheme");
            scheme.GetMethod("LoadCPSXScheme").Invoke(scheme.GetProperty("Instance").GetValue(null), new object[] { 1, 1, 1 });
            template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001) }, 1001, 1002);
            template.GetParamBase(1001).Value = "0";
            template.GetParamBase(1002).Value = "0";
            TableParam contacts = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            ParamBase contact = contacts.AddDefaultRow().GetParamByParamId(2001);
            contact.Value = number;
            // Under Mono the first read of a UiValue fails to load ParamUiValueFormatInfo, whose
            // CharacterCasing field is WPF's; later reads go through. The rule reads UiValue, so
            // that first read is taken here.
            try
            {
                contact.UiValue.ToString();
            }
            catch (TypeLoadException)
            {
            }
            return contacts;
        }

        // RunInOwnDomain on a thread of its own, so that a case that never ends fails after a
        // minute instead of holding the run.
        private static string RunInOwnDomainWithin(CrossAppDomainDelegate testCase)
        {
            string result = null;
            Exception error = null;
            var run = new System.Threading.Thread(() =>
            {
                try
                {
                    result = RunInOwnDomain(testCase);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }) { IsBackground = true };
            run.Start();
            Assert.True(run.Join(TimeSpan.FromMinutes(1)), "the case did not end within a minute");
            if (error != null)
            {
                throw error;
            }
            return result;
        }

        // A relation of the basic block: initiative parameter (index 0), passivity parameter (index 0).
        private static string Relation(int linkType, int initiativeId, int passivityId)
        {
            return "<ComplexLink LinkType=\"" + linkType + "\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"" + initiativeId +
                "\" Index=\"0\" /></InitiativeParamCollection><PassivityParamCollection><PassivityParam BlockId=\"100\" ParamId=\"" + passivityId +
                "\" Index=\"0\" /></PassivityParamCollection></ComplexLink>";
        }

        // As PlugHelper.ReloadPlug: Assembly.Load of the dll's bytes, CreateInstance by type name,
        // the plug in the place of all but LinkRuleBasePlug, Init(rcdbVersion), the rules reloaded.
        private static ILinkRulePlug LoadGaltaVia(string complexLinks)
        {
            string dir = Path.Combine(Path.GetTempPath(), "welrito-galtavia-" + Guid.NewGuid().ToString("N"));
            string plugDir = Path.Combine(dir, "plug");
            Directory.CreateDirectory(plugDir);
            File.WriteAllText(Path.Combine(dir, "ParamTemplate.config"),
                "<ParamTemplateConfig><ComplexLinkCollection>" + complexLinks + "</ComplexLinkCollection></ParamTemplateConfig>");
            File.WriteAllText(Path.Combine(dir, "ParamBaseTriggers.Config"), "<SimpleRules />");
            PlugCollector.PlugsDirectory = plugDir;
            SerializeConfig.SerializeConfigDirectory = dir;
            SimpleRuleConfig.SerializeConfigDirectory = dir;
            SerializeConfig.Instance.ReLoadConfig();
            SimpleRuleConfig.Instance.ReLoadConfig();

            string plugPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WELRITO.ComplexRule.GaltaVia.dll");
            Assembly ass = Assembly.Load(File.ReadAllBytes(plugPath));
            var plug = (ILinkRulePlug)ass.CreateInstance("WELRITO.ComplexRule.GaltaViaPlug");
            LinkRulePlugManager.Instance.RulePlugs.RemoveAll(x => x.Name != "LinkRuleBasePlug");
            LinkRulePlugManager.Instance.RulePlugs.Add(plug);
            plug.Init("V1");
            ComplexLinkService.Instance.ReloadComplexRules();
            return plug;
        }

        private static TemplateBase NewTemplate(params int[] paramIds)
        {
            return NewTemplate(new DBBlock[0], paramIds);
        }

        // The basic block with the given parameters in file 1, each of the given blocks in a file of its own.
        private static TemplateBase NewTemplate(DBBlock[] blocks, params int[] paramIds)
        {
            var stores = new List<ParamStore>();
            foreach (DBBlock block in new[] { NewBlock(BasicBlockId, BlockType.Basic, paramIds) }.Concat(blocks))
            {
                var file = new DBFile { Id = stores.Count + 1 };
                file.Blocks.Add(block);
                var store = new ParamStore();
                store.ProductFiles.Add(new ProductFile(file));
                stores.Add(store);
            }
            return new TemplateBase { ModelNumber = "M1000000", ParamStores = stores };
        }

        private static DBBlock NewBlock(int blockId, BlockType type, params int[] paramIds)
        {
            var block = new DBBlock { Id = blockId, BlockType = (int)type };
            if (type != BlockType.Basic)
            {
                block.XLength = 4;
                block.YLength = 4;
            }
            foreach (int id in paramIds)
            {
                block.Params.Add(new DBParam { Id = id, DefaultValueCn = "0", DefaultValueEn = "0" });
            }
            return block;
        }

        // AuthorizationRelationRule (link type 20125, the licence options of block 50): the roam
        // option switched off takes the roam entry ("33") out of the menu key ranges and tells the
        // editor to hide the Roam category.
        [Fact]
        public void AuthorizationRuleHidesRoamWhenTheRoamOptionIsOff()
        {
            Assert.Equal("0,7 1 False", RunInOwnDomain(AuthorizationCase));
        }

        private static void AuthorizationCase()
        {
            string links = "";
            for (int i = 0; i < 9; i++)
            {
                links += "<InitiativeParam BlockId=\"50\" ParamId=\"" + (1001 + i) + "\" Index=\"" + i + "\" />";
            }
            LoadGaltaVia("<ComplexLink LinkType=\"20125\"><InitiativeParamCollection>" + links + "</InitiativeParamCollection>" +
                "<PassivityParamCollection><PassivityParam BlockId=\"50\" ParamId=\"1001\" Index=\"0\" /></PassivityParamCollection></ComplexLink>");
            // The blocks the rule reads (block 50 the options and a menu key, 1, 4 and 807 tables), with the parameters it reads.
            var blocks = new Dictionary<int, int[]> { { 50, new[] { 1001, 1002, 1003, 1004, 1005, 1006, 1007, 1008, 1009, 6105 } },
                { 904, new[] { 6456, 6464, 6615, 6659, 6665 } }, { 579, new[] { 850 } }, { 633, new[] { 6248, 6258, 6500, 6501 } },
                { 1, new[] { 19, 20, 29, 32, 37, 6186 } }, { 807, new[] { 6446 } }, { 4, new[] { 92, 102, 103, 6343, 6345, 6346, 6348, 6491 } } };
            var stores = new List<ParamStore>();
            foreach (var pair in blocks)
            {
                bool table = pair.Key == 1 || pair.Key == 4 || pair.Key == 807;
                var block = new DBBlock { Id = pair.Key, BlockType = (int)(table ? BlockType.OneDimen : BlockType.Basic), XLength = 1 };
                foreach (int id in pair.Value)
                {
                    block.Params.Add(new DBParam { Id = id, DefaultValueCn = "0", DefaultValueEn = "0" });
                }
                var file = new DBFile { Id = pair.Key };
                file.Blocks.Add(block);
                var store = new ParamStore();
                store.ProductFiles.Add(new ProductFile(file));
                stores.Add(store);
            }
            var template = new TemplateBase { ModelNumber = "M".PadRight(41, '0'), ParamStores = stores };
            ParamBase menuKey = template.GetParamBase(6105), roam = template.GetParamBase(1004);
            menuKey.SetRange(new Dictionary<string, string> { { "0", "None" }, { "7", "Scramble" }, { "33", "Roam" } }, true);
            foreach (int blockId in new[] { 4, 807 })
            {
                var table = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(blockId, template).Table;
                foreach (var row in table.RowParams.Concat(new[] { table.DataTemplate }))
                {
                    row.GetParamByParamId(blockId == 4 ? 92 : 6446).SetRange(new Dictionary<string, string> { { "0", "Off" }, { "2", "On" } }, true);
                }
            }
            AuthorizationRelationEventArgs shown = null;
            ComplexLinkService.Instance.AuthorizationRelationHandler = e => shown = e;
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(roam, "1"));
            AppDomain.CurrentDomain.SetData("result", string.Join(",", menuKey.CollectionRange.Values.Keys) + " " +
                shown.UiCatagoryVisibilityRelation["Roam"] + " " + shown.IsInit);
        }

        // IXSANIX (MonitorGroupsRule, link type 20148): switching monitor groups on warns through the
        // editor's ComplexLinkService.MessageHandler, which the rule reads as its own MessageHandler;
        // switching it off and the template load say nothing.
        [Fact]
        public void IxsanixRuleWarnsThroughTheEditorsHandlerWhenMonitorGroupsIsSwitchedOn()
        {
            Assert.Equal("1 True", RunInOwnDomain(MonitorGroupsCase));
        }

        private static void MonitorGroupsCase()
        {
            LoadGaltaVia(Relation(20148, 1001, 1002));
            var template = NewTemplate(1001, 1002);
            ParamBase monitor = template.GetParamBase(1001);
            var shown = new List<MessageEventArgs>();
            ComplexLinkService.Instance.MessageHandler = e => shown.Add(e);
            monitor.Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template);
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(monitor, "0"));
            monitor.Value = "0";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(monitor, "1"));
            AppDomain.CurrentDomain.SetData("result", shown.Count + " " + (shown[0].MessageType == MessageTypeEnum.Alert));
        }

        // Lorbeno (DRANONOEmgEmgStatusMsg, link type 4259): with the emergency status on, the template
        // load narrows the status message to 0..16777214 (ComlpexRuleBase's range setter) and puts an
        // out-of-range value back to its default with an error message.
        [Fact]
        public void LorbenoRuleNarrowsTheStatusMessageRangeWhenEmergencyStatusIsOn()
        {
            Assert.Equal("0 16777214 1", RunInOwnDomain(EmergencyStatusCase));
        }

        private static void EmergencyStatusCase()
        {
            LoadGaltaVia(Relation(4259, 1001, 1002));
            var template = NewTemplate(1001, 1002);
            ParamBase status = template.GetParamBase(1001), message = template.GetParamBase(1002);
            var shown = new List<MessageEventArgs>();
            ComplexLinkService.Instance.MessageHandler = e => shown.Add(e);
            status.Value = "1";
            message.Value = "16777215";
            ComplexLinkService.Instance.TryAppliedLink(template);
            AppDomain.CurrentDomain.SetData("result", message.Value + " " + message.Max + " " + shown.Count);
        }

        // P3 (ConventionalP3DialRule, link type 2001, through 048's P3InnerTableParam): on template
        // load a contact that repeats an earlier contact's call ID and type moves to the call type of
        // the last row whose type is not 2 and takes the next free ID of that type.
        [Fact]
        public void P3RuleGivesARepeatedContactTheNextFreeIdOnTemplateLoad()
        {
            Assert.Equal("5:1 10:0 9:0", RunInOwnDomain(P3DialCase));
        }

        private static void P3DialCase()
        {
            // Indexes 0 and 2 name blocks the template lacks, as the rule reads them unconditionally.
            LoadGaltaVia("<ComplexLink LinkType=\"2001\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" />" +
                "</InitiativeParamCollection><PassivityBlockCollection><PassivityBlock BlockId=\"300\" ParamId=\"3001\" Index=\"0\" />" +
                "<PassivityBlock BlockId=\"301\" ParamId=\"3011\" Index=\"2\" /><PassivityBlock BlockId=\"200\" ParamId=\"2001\" Index=\"4\" />" +
                "<PassivityBlock BlockId=\"200\" ParamId=\"2002\" Index=\"5\" /></PassivityBlockCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001, 2002) }, 1001);
            TableParam contacts = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            foreach (string contact in new[] { "5 1", "5 1", "9 0" })
            {
                RowItemParam row = contacts.AddDefaultRow();
                row.GetParamByParamId(2001).Value = contact.Split(' ')[0];
                row.GetParamByParamId(2001).Max = "16776415";
                row.GetParamByParamId(2002).Value = contact.Split(' ')[1];
            }
            ComplexLinkService.Instance.TryAppliedLink(template);
            AppDomain.CurrentDomain.SetData("result", string.Join(" ", contacts.RowParams.Select(x => x.GetParamByParamId(2001).Value + ":" + x.GetParamByParamId(2002).Value)));
        }

        // P3 (ConventionalP3DialRule, link type 2001): two contacts repeating an earlier one move to
        // the same call type and take two different free IDs of it, not the same one.
        [Fact]
        public void P3RuleGivesTwoRepeatedContactsDifferentIdsOnTemplateLoad()
        {
            Assert.Equal("5:1 10:0 11:0 9:0", RunInOwnDomain(P3TwoRepeatsCase));
        }

        private static void P3TwoRepeatsCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"2001\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" />" +
                "</InitiativeParamCollection><PassivityBlockCollection><PassivityBlock BlockId=\"300\" ParamId=\"3001\" Index=\"0\" />" +
                "<PassivityBlock BlockId=\"301\" ParamId=\"3011\" Index=\"2\" /><PassivityBlock BlockId=\"200\" ParamId=\"2001\" Index=\"4\" />" +
                "<PassivityBlock BlockId=\"200\" ParamId=\"2002\" Index=\"5\" /></PassivityBlockCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001, 2002) }, 1001);
            TableParam contacts = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            foreach (string contact in new[] { "5 1", "5 1", "5 1", "9 0" })
            {
                RowItemParam row = contacts.AddDefaultRow();
                row.GetParamByParamId(2001).Value = contact.Split(' ')[0];
                row.GetParamByParamId(2001).Max = "16776415";
                row.GetParamByParamId(2002).Value = contact.Split(' ')[1];
            }
            ComplexLinkService.Instance.TryAppliedLink(template);
            AppDomain.CurrentDomain.SetData("result", string.Join(" ", contacts.RowParams.Select(x => x.GetParamByParamId(2001).Value + ":" + x.GetParamByParamId(2002).Value)));
        }

        // Trunking (TrunkingEmergencyRule, link type 3004): an emergency number held as a subscriber ID
        // ("0", 013's Private, as the rule's copy reads it) makes the number a fixed static-group field of that kind.
        [Fact]
        public void TrunkingEmergencyRuleMakesASubscriberNumberAStaticGroupField()
        {
            Assert.Equal("True True", RunInOwnDomain(EmergencyNumberCase));
        }

        private static void EmergencyNumberCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"3004\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" />" +
                "<InitiativeParam BlockId=\"100\" ParamId=\"1002\" Index=\"1\" /></InitiativeParamCollection><PassivityParamCollection>" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1003\" Index=\"0\" /></PassivityParamCollection></ComplexLink>");
            var template = NewTemplate(1001, 1002, 1003);
            ParamBase kind = template.GetParamBase(1002), number = template.GetParamBase(1003);
            number.DialIdType = WELRITO.Data.DialService.DialIdType.None;
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(kind, "1"));
            AppDomain.CurrentDomain.SetData("result", (number.DialIdType == WELRITO.Data.DialService.DialIdType.Private) + " " + (number.UiType == ParamUiType.StaticGroupCall));
        }

        // Favourites (UpdateAndInit_FavouriteFolderList, link type 2065): a favourites table left
        // empty gets a default row; with every conventional channel flagged as a contact there is
        // no channel to point it at, and its contact index must keep its default, not become -1.
        [Fact]
        public void FavouritesRuleKeepsTheDefaultContactWhenNoChannelCanBeChosen()
        {
            Assert.Equal("1 0", RunInOwnDomain(FavouritesNoChannelCase));
        }

        private static void FavouritesNoChannelCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"2065\"><InitiativeParamCollection><InitiativeParam BlockId=\"300\" ParamId=\"3001\" Index=\"2\" />" +
                "<InitiativeParam BlockId=\"300\" ParamId=\"3002\" Index=\"3\" /><InitiativeParam BlockId=\"300\" ParamId=\"3003\" Index=\"22\" /></InitiativeParamCollection>" +
                "<PassivityParamCollection><PassivityParam BlockId=\"102\" ParamId=\"2001\" Index=\"0\" /><PassivityParam BlockId=\"102\" ParamId=\"2002\" Index=\"1\" />" +
                "<PassivityParam BlockId=\"102\" ParamId=\"2003\" Index=\"2\" /><PassivityParam BlockId=\"102\" ParamId=\"2004\" Index=\"3\" /></PassivityParamCollection></ComplexLink>");
            DataBaseAdapter.SetDataBasePath(DBServiceTests.MakeDatabase("V4.0.00.000"));
            DataBaseAdapter.Instance.Load();
            var template = NewTemplate(new[] { NewBlock(102, BlockType.TwoDimen, 2001, 2002, 2003, 2004), NewBlock(300, BlockType.OneDimen, 3001, 3002, 3003) }, 1001);
            Table2dParam favourites = BlockDataFactory.Instance.FindBlockData(102, template).Table2D;
            favourites.DataTemplate.GetParamByParamId(2001).Value = "1";
            favourites.DeleteAllPages();
            TableParam folder = favourites.AddPage();
            TableParam channels = BlockDataFactory.Instance.FindBlockData(300, template).Table;
            channels.AddDefaultRow().GetParamByParamId(3003).Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template, new BatchDeleteRowArgs(new List<int>(), new List<RowItemParam>(), channels));
            AppDomain.CurrentDomain.SetData("result", folder.RowParams.Count + " " + folder.RowParams[0].GetParamByParamId(2003).Value);
        }

        // UseScanListRoamListRule (link type 2006): in roam mode a row keeps its roam list when an
        // unnamed roam list stands before it, so the list numbers have a gap.
        [Fact]
        public void ScanRoamRuleKeepsARoamListAfterAnUnnamedOne()
        {
            Assert.Equal("3", RunInOwnDomain(RoamListGapCase));
        }

        private static void RoamListGapCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"2006\"><InitiativeParamCollection><InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" />" +
                "<InitiativeParam BlockId=\"102\" ParamId=\"2001\" Index=\"1\" /><InitiativeParam BlockId=\"102\" ParamId=\"2001\" Index=\"2\" />" +
                "<InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"5\" /><InitiativeParam BlockId=\"100\" ParamId=\"1002\" Index=\"6\" />" +
                "</InitiativeParamCollection><PassivityParamCollection><PassivityParam BlockId=\"200\" ParamId=\"2002\" Index=\"0\" />" +
                "<PassivityParam BlockId=\"200\" ParamId=\"2003\" Index=\"1\" /></PassivityParamCollection></ComplexLink>");
            DataBaseAdapter.SetDataBasePath(DBServiceTests.MakeDatabase("V4.0.00.000"));
            DataBaseAdapter.Instance.Load();
            var template = NewTemplate(new[] { NewBlock(102, BlockType.TwoDimen, 2001), NewBlock(200, BlockType.OneDimen, 2001, 2002, 2003) }, 1001, 1002);
            Table2dParam roamLists = BlockDataFactory.Instance.FindBlockData(102, template).Table2D;
            foreach (string name in new[] { "", "North", "South" })
            {
                roamLists.TableParams.Add(new TableParam(102, 4, 0, 0, true, false) { Name = name });
            }
            RowItemParam channel = BlockDataFactory.Instance.FindBlockData(200, template).Table.AddDefaultRow();
            channel.GetParamByParamId(2001).Value = "2";
            ParamBase roamList = channel.GetParamByParamId(2002);
            roamList.Value = "3";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(template.GetParamBase(1001), "1"));
            AppDomain.CurrentDomain.SetData("result", roamList.Value);
        }

        // XPR (XPTChannelTXContactRule, link type 2067): on template load a channel's transmit
        // contact list is built even when two group contacts share one call ID.
        [Fact]
        public void TxContactRuleBuildsTheChannelListWhenTwoContactsShareAnId()
        {
            Assert.Equal("True", RunInOwnDomain(TxContactSharedIdCase));
        }

        private static void TxContactSharedIdCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"2067\"><InitiativeParamCollection><InitiativeParam BlockId=\"200\" ParamId=\"2001\" Index=\"0\" />" +
                "<InitiativeParam BlockId=\"200\" ParamId=\"2002\" Index=\"1\" /><InitiativeParam BlockId=\"200\" ParamId=\"2003\" Index=\"2\" />" +
                "<InitiativeParam BlockId=\"300\" ParamId=\"3001\" Index=\"3\" /></InitiativeParamCollection><PassivityParamCollection>" +
                "<PassivityParam BlockId=\"300\" ParamId=\"3002\" Index=\"0\" /></PassivityParamCollection><PassivityBlockCollection>" +
                "<PassivityBlock BlockId=\"300\" ParamId=\"3002\" Index=\"0\" /></PassivityBlockCollection></ComplexLink>");
            var template = NewTemplate(new[] { NewBlock(200, BlockType.OneDimen, 2001, 2002, 2003), NewBlock(300, BlockType.OneDimen, 3001, 3002) }, 1001);
            TableParam contacts = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            for (int i = 0; i < 2; i++)
            {
                RowItemParam contact = contacts.AddDefaultRow();
                contact.GetParamByParamId(2002).Value = "5";
                contact.GetParamByParamId(2003).Value = "1";
            }
            RowItemParam channel = BlockDataFactory.Instance.FindBlockData(300, template).Table.AddDefaultRow();
            channel.GetParamByParamId(3001).Value = "1";
            ComplexLinkService.Instance.TryAppliedLink(template);
            AppDomain.CurrentDomain.SetData("result", (channel.GetParamByParamId(3002).UiType == ParamUiType.ComboEditBoxList).ToString());
        }

        // Lorbeno (DMOCurrentFolderPTTContactRelationRule, link type 4252): deleting the folder row
        // at position 1, which names group 2, keeps the PTT contact of group id 1 that row 0 names.
        [Fact]
        public void DmoCurrentFolderRuleKeepsTheContactWhenARowNamingAnotherGroupIsDeleted()
        {
            Assert.Equal("1", RunInOwnDomain(DmoContactRowDeleteCase));
        }

        private static void DmoContactRowDeleteCase()
        {
            string initiative = "";
            foreach (string link in new[] { "0 200 2001", "7 200 2002", "1 102 3001", "5 102 3002", "4 102 6004", "6 102 6006", "151 102 6151", "110 102 6110", "111 102 6111", "120 100 1003", "121 100 1004", "123 100 1005", "124 100 1006" })
            {
                string[] part = link.Split(' ');
                initiative += "<InitiativeParam BlockId=\"" + part[1] + "\" ParamId=\"" + part[2] + "\" Index=\"" + part[0] + "\" />";
            }
            LoadGaltaVia("<ComplexLink LinkType=\"4252\"><InitiativeParamCollection>" + initiative + "</InitiativeParamCollection><PassivityParamCollection>" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" /><PassivityParam BlockId=\"100\" ParamId=\"1002\" Index=\"1\" /></PassivityParamCollection></ComplexLink>");
            DataBaseAdapter.SetDataBasePath(DBServiceTests.MakeDatabase("V4.0.00.000"));
            DataBaseAdapter.Instance.Load();
            var template = NewTemplate(new[] { NewBlock(102, BlockType.TwoDimen, 3001, 3002), NewBlock(200, BlockType.OneDimen, 2001, 2002) }, 1001, 1002, 1003, 1004, 1005, 1006);
            TableParam groups = BlockDataFactory.Instance.FindBlockData(200, template).Table;
            Table2dParam folders = BlockDataFactory.Instance.FindBlockData(102, template).Table2D;
            folders.DeleteAllPages();
            // A visible folder (6004) without a parent (6151) with static id (6006) 0, whose rows (3001) name groups (2002) 1 and 2.
            TableParam folder = folders.AddPage();
            foreach (string attached in new[] { "6004 1", "6006 0", "6151 -1" })
            {
                var pb = new ParamBase(new DBParam { Id = int.Parse(attached.Split(' ')[0]), DefaultValueCn = "0", DefaultValueEn = "0" });
                pb.Value = attached.Split(' ')[1];
                folder.AttachedData.Add(pb);
            }
            foreach (string id in new[] { "1", "2" })
            {
                RowItemParam group = groups.AddDefaultRow();
                group.GetParamByParamId(2001).Value = "Group" + id;
                group.GetParamByParamId(2002).Value = id;
                folder.AddDefaultRow().GetParamByParamId(3001).Value = id;
            }
            template.GetParamBase(1001).Value = "0";
            ParamBase contact = template.GetParamBase(1002);
            contact.Value = "1";
            RowItemParam deleted = folder.RowParams[1];
            folder.RowParams.RemoveAt(1);
            ComplexLinkService.Instance.TryAppliedLink(template, new DeleteRowArgs(1, deleted, folder));
            AppDomain.CurrentDomain.SetData("result", contact.Value);
        }

        // Lorbeno (DMOCurrentFolderPTTContactRelationRule, link type 4252): deleting the row and then
        // the table of the folder at position 1 (static id 2) keeps the selected folder of static id 1
        // and its contact, group id 0, which both folders name.
        [Fact]
        public void DmoCurrentFolderRuleKeepsTheSelectionWhenAnotherFoldersRowAndTableAreDeleted()
        {
            Assert.Equal("1 0", RunInOwnDomain(DmoOtherFolderDeleteCase));
        }

        private static void DmoOtherFolderDeleteCase()
        {
            string initiative = "";
            foreach (string link in new[] { "0 200 2001", "7 200 2002", "1 102 3001", "5 102 3002", "4 102 6004", "6 102 6006", "151 102 6151", "110 102 6110", "111 102 6111", "120 100 1003", "121 100 1004", "123 100 1005", "124 100 1006" })
            {
                string[] part = link.Split(' ');
                initiative += "<InitiativeParam BlockId=\"" + part[1] + "\" ParamId=\"" + part[2] + "\" Index=\"" + part[0] + "\" />";
            }
            LoadGaltaVia("<ComplexLink LinkType=\"4252\"><InitiativeParamCollection>" + initiative + "</InitiativeParamCollection><PassivityParamCollection>" +
                "<PassivityParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" /><PassivityParam BlockId=\"100\" ParamId=\"1002\" Index=\"1\" /></PassivityParamCollection></ComplexLink>");
            DataBaseAdapter.SetDataBasePath(DBServiceTests.MakeDatabase("V4.0.00.000"));
            DataBaseAdapter.Instance.Load();
            var template = NewTemplate(new[] { NewBlock(102, BlockType.TwoDimen, 3001, 3002), NewBlock(200, BlockType.OneDimen, 2001, 2002) }, 1001, 1002, 1003, 1004, 1005, 1006);
            BlockDataFactory.Instance.FindBlockData(200, template).Table.AddDefaultRow().GetParamByParamId(2001).Value = "Group0";
            Table2dParam folders = BlockDataFactory.Instance.FindBlockData(102, template).Table2D;
            folders.DeleteAllPages();
            // Visible folders (6004) without a parent (6151) with static ids (6006) 1 and 2, each with a row naming group 0.
            foreach (string staticId in new[] { "1", "2" })
            {
                TableParam folder = folders.AddPage();
                foreach (string attached in new[] { "6004 1", "6006 " + staticId, "6151 -1" })
                {
                    var pb = new ParamBase(new DBParam { Id = int.Parse(attached.Split(' ')[0]), DefaultValueCn = "0", DefaultValueEn = "0" });
                    pb.Value = attached.Split(' ')[1];
                    folder.AttachedData.Add(pb);
                }
                folder.AddDefaultRow();
            }
            ParamBase homeFolder = template.GetParamBase(1001), contact = template.GetParamBase(1002);
            homeFolder.Value = "1";
            contact.Value = "0";
            TableParam other = folders.TableParams[1];
            RowItemParam deleted = other.RowParams[0];
            other.RowParams.RemoveAt(0);
            ComplexLinkService.Instance.TryAppliedLink(template, new DeleteRowArgs(0, deleted, other));
            folders.TableParams.RemoveAt(1);
            ComplexLinkService.Instance.TryAppliedLink(template, new DeleteTableArgs(1, other, folders));
            AppDomain.CurrentDomain.SetData("result", homeFolder.Value + " " + contact.Value);
        }

        // Trunkair (TrunkHuntRule, link type 3002): a base frequency change that shifts the ten valid
        // channels of the 400-401 MHz band from 5..14 to 6..15 gives a kept row the new channels.
        [Fact]
        public void TrunkHuntRuleGivesARowTheShiftedChannelsWhenTheBaseFrequencyChanges()
        {
            Assert.Equal("6,7,8,9,10,11,12,13,14,15", RunInOwnDomain(TrunkHuntShiftCase));
        }

        private static void TrunkHuntShiftCase()
        {
            LoadGaltaVia("<ComplexLink LinkType=\"3002\" Mode=\"1\"><InitiativeParamCollection><InitiativeParam BlockId=\"100\" ParamId=\"1001\" Index=\"0\" />" +
                "<InitiativeParam BlockId=\"100\" ParamId=\"1002\" Index=\"1\" /><InitiativeParam BlockId=\"100\" ParamId=\"1003\" Index=\"2\" />" +
                "<InitiativeParam BlockId=\"100\" ParamId=\"1004\" Index=\"3\" /><InitiativeParam BlockId=\"100\" ParamId=\"1005\" Index=\"4\" /></InitiativeParamCollection>" +
                "<PassivityParamCollection><PassivityParam BlockId=\"100\" ParamId=\"1006\" Index=\"0\" /><PassivityParam BlockId=\"100\" ParamId=\"1007\" Index=\"1\" /></PassivityParamCollection>" +
                "<PassivityBlockCollection><PassivityBlock BlockId=\"300\" ParamId=\"3001\" Index=\"0\" /><PassivityBlock BlockId=\"100\" ParamId=\"1006\" Index=\"1\" />" +
                "<PassivityBlock BlockId=\"100\" ParamId=\"1007\" Index=\"2\" /></PassivityBlockCollection></ComplexLink>");
            // The model number's 17th character, the unit the rule reads the band from, gives 400-401 MHz.
            var unit = new DBService.DBData.ModelNumber.ModelNumberUnit { StartIndex = 17, Length = 1 };
            unit.OptionValues.Add(new DBService.DBData.ModelNumber.OptionValue { Value = "B", ValueMeaningEn = "400-401" });
            DBService.Services.ModelNumberServices.ModelNumberXmlDataService.GetInstance().GetModelNumberBlocks().Add(new DBService.DBData.ModelNumber.ModelNumberBlock { ModelNumberUnits = { unit } });
            var template = NewTemplate(new[] { NewBlock(300, BlockType.OneDimen, 3001) }, 1001, 1002, 1003, 1004, 1005, 1006, 1007);
            template.ModelNumber = new string('A', 16) + "B" + new string('A', 64);
            // Spacing (1004) 100 kHz; Rx and Tx bases (1001, 1002) 399.55 MHz.
            template.GetParamBase(1004).Value = "100";
            ParamBase rxBase = template.GetParamBase(1001), txBase = template.GetParamBase(1002);
            rxBase.Value = txBase.Value = "399550000";
            RowItemParam row = BlockDataFactory.Instance.FindBlockData(300, template).Table.AddDefaultRow();
            row.GetParamByParamId(3001).Value = "6";
            ComplexLinkService.Instance.TryAppliedLink(template);
            rxBase.Value = txBase.Value = "399450000";
            ComplexLinkService.Instance.TryAppliedLink(template, new ValueChangedArgs(rxBase, "399550000"));
            AppDomain.CurrentDomain.SetData("result", string.Join(",", row.GetParamByParamId(3001).CollectionRange.Values.Keys));
        }
    }
}
