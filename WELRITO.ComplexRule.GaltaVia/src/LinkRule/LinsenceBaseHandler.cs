/*
 * Sets up and applies visibility and option-range changes to parameters of the template passed in
 * through LinsenceArgs. The constructor first builds MNHiddenIds from the database for the
 * template's model number. It then looks up a fixed group of blocks and caches individual
 * parameters and a subset of programming-key parameters by id. Subclasses implement the
 * LinsenceHandler overloads and DoOpen/DoClose, and call the protected helpers to hide, show,
 * reset or re-range those parameters. Helpers that change a value can report it through
 * ComplexLinkService.TryAppliedLink so dependent rules run. The show helpers check MNHiddenIds
 * first, so a parameter hidden for the model number stays hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Config;
using DBService.DBData;
using WELRITO.DataBaseService;
using System.Windows;

namespace WELRITO.ComplexRule.LinkRule
{
    using DotNet.Utility;
    using CommonBase.BaseDefine;

    /// <summary>
    /// The constructor reads everything from the LinsenceArgs it receives, so the Template in those
    /// args must already be loaded with the blocks fetched below.
    /// </summary>
    public abstract class LinsenceBaseHandler
    {
        /// <summary>
        /// The block properties are filled once in the constructor. Assigning one later does not
        /// refresh the ParamBase properties that were cached from it.
        /// </summary>
        public WELRITO.Data.BlockData ProgrammingKey { get; set; }

        public WELRITO.Data.BlockData AlertTone { get; set; }

        public WELRITO.Data.BlockData Setting { get; set; }

        public WELRITO.Data.BlockData CallLogSetting { get; set; }

        public WELRITO.Data.BlockData ConvOneTouchCall { get; set; }

        public WELRITO.Data.BlockData AnalogChannel { get; set; }

        public WELRITO.Data.BlockData DigitalChannel { get; set; }

        public WELRITO.Data.BlockData DigitalEmergency { get; set; }

        public WELRITO.Data.BlockData AnalogEmergency { get; set; }

        /// <summary>
        /// The programming-key parameters whose ids are in the constructor's key list, in block
        /// order. ProgramKeySetting walks only this subset.
        /// </summary>
        protected List<ParamBase> ProgramKeyParams { get; set; }

        /// <summary>
        /// The initializer is replaced by GetMNHiddenIds in the constructor. The list holds the ids
        /// of every parameter that the database marks as not shown for this model number and CPS
        /// version.
        /// </summary>
        public List<int> MNHiddenIds { get; set; } = new List<int>();

        /// <summary>
        /// Read from the "IsDanger" app setting, and false when the setting is absent.
        /// </summary>
        protected bool IsPSEUDO { get; set; }

        /// <summary>
        /// Holds the args given to the constructor. Its Template serves block lookups, the model
        /// number and every TryAppliedLink call.
        /// </summary>
        protected LinsenceArgs linsence;

        /// <summary>
        /// Each cached parameter comes from FirstOrDefault, so it is null when the block lacks that
        /// id. The SetPB helpers skip null parameters.
        /// </summary>
        protected ParamBase UiTalkPermitTone { get; set; }

        protected ParamBase UiTalkPermitToneVolume { get; set; }

        protected ParamBase MenuTalkPermitTone { get; set; }

        protected ParamBase UiCallEndTone { get; set; }

        protected ParamBase UiCallEndToneVolume { get; set; }

        protected ParamBase MenuCallEndTone { get; set; }

        protected ParamBase UiPrivateTone { get; set; }

        protected ParamBase UiPrivateToneVolume { get; set; }

        protected ParamBase MenuPrivateTone { get; set; }

        protected ParamBase UiGroupCallTone { get; set; }

        protected ParamBase UiGroupCallToneVolume { get; set; }

        protected ParamBase MenuGroupTone { get; set; }

        protected ParamBase UiVoiceEndTone { get; set; }

        protected ParamBase UiVoiceEndToneVolume { get; set; }

        protected ParamBase MenuVoiceEndTone { get; set; }

        protected ParamBase SignalingSideTone { get; set; }

        protected ParamBase SignalingSideToneVolume { get; set; }

        protected ParamBase MenuSignalingSideTone { get; set; }

        protected ParamBase MissedCallTone { get; set; }

        protected ParamBase MissedCallToneVolume { get; set; }

        protected ParamBase MenuMissedCallTone { get; set; }

        protected ParamBase CallLog { get; set; }

        protected ParamBase DialledCalls { get; set; }

        protected ParamBase ReceivedCalls { get; set; }

        protected ParamBase MissedCalls { get; set; }

        protected ParamBase Msg { get; set; }

        protected ParamBase NewMsg { get; set; }

        protected ParamBase QuickMsg { get; set; }

        protected ParamBase OutBox { get; set; }

        protected ParamBase InBox { get; set; }

        protected ParamBase Forward { get; set; }

        protected ParamBase Reply { get; set; }

        protected ParamBase Draft { get; set; }

        protected ParamBase Contact { get; set; }

        protected ParamBase ColorCode { get; set; }

        protected ParamBase Solt { get; set; }

        protected ParamBase TxContactID { get; set; }

        protected ParamBase RxGroupList { get; set; }

        protected ParamBase PBRoam { get; set; }

        protected ParamBase PBRoamList { get; set; }

        protected ParamBase MenuEncrypt { get; set; }

        protected ParamBase EncryptList { get; set; }

        protected ParamBase ContactList { get; set; }

        protected ParamBase ContactAdd { get; set; }

        protected ParamBase ContactDel { get; set; }

        protected ParamBase ContactEdit { get; set; }

        protected ParamBase ContactView { get; set; }

        protected ParamBase RxGroupMemberEdit { get; set; }

        protected ParamBase Squelch { get; set; }

        protected ParamBase Scrambler { get; set; }

        protected ParamBase RxCTCOrCDC { get; set; }

        protected ParamBase TxCTCOrCDC { get; set; }

        protected ParamBase ChSpacing { get; set; }

        protected ParamBase Dial { get; set; }

        protected ParamBase StatusList { get; set; }

        protected ParamBase Dial2 { get; set; }

        protected ParamBase ScramblerEF { get; set; }

        public LinsenceBaseHandler(LinsenceArgs linsenceArgs)
        {
            // Has to be assigned before GetMNHiddenIds, which reads linsence.Template.ModelNumber.
            this.linsence = linsenceArgs;

            this.GetMNHiddenIds();

            this.IsPSEUDO = ConfigAppSettings.GetAppSettingBoolean("IsDanger", false);

            // Each lookup uses the same template. ProgrammingKey, AlertTone, Setting and
            // CallLogSetting are dereferenced straight away below, so those blocks must exist in
            // the template.
            ProgrammingKey = BlockDataFactory.Instance.FindBlockData(50, linsence.Template, false);
            AlertTone = BlockDataFactory.Instance.FindBlockData(633, linsence.Template, false);
            Setting = BlockDataFactory.Instance.FindBlockData(904, linsence.Template, false);
            CallLogSetting = BlockDataFactory.Instance.FindBlockData(903, linsence.Template, false);
            ConvOneTouchCall = BlockDataFactory.Instance.FindBlockData(807, linsence.Template, false);
            AnalogChannel = BlockDataFactory.Instance.FindBlockData(4, linsence.Template, false);
            DigitalChannel = BlockDataFactory.Instance.FindBlockData(1, linsence.Template, false);
            DigitalEmergency = BlockDataFactory.Instance.FindBlockData(636, linsence.Template, false);
            AnalogEmergency = BlockDataFactory.Instance.FindBlockData(637, linsence.Template, false);

            // The parameter ids in ProgrammingKey that ProgramKeySetting re-ranges. A listed id
            // the block lacks is simply left out of ProgramKeyParams.
            List<int> keys = new List<int> {
                1464, 6102, 6103, 6104, 6105, 6106, 1466, 1461, 6124, 6125,
                6126, 6127, 6128, 6129, 6468, 6469, 6471, 6470, 7115, 7116,
            };

            // Filters rather than looks up each id, so the resulting list keeps the block's own
            // parameter order.
            this.ProgramKeyParams = ProgrammingKey.Params.Where(x =>
            {
                return keys.Contains(x.Id);
            }).ToList();

            // The Ui* tone and volume parameters come from AlertTone, while the matching Menu*
            // parameters come from Setting.
            this.UiTalkPermitTone = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6244;
            });

            this.UiTalkPermitToneVolume = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6254;
            });

            this.MenuTalkPermitTone = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6655;
            });

            this.UiCallEndTone = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6245;
            });

            this.UiCallEndToneVolume = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6255;
            });

            this.MenuCallEndTone = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6656;
            });

            this.UiPrivateTone = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6246;
            });

            this.UiPrivateToneVolume = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6256;
            });

            this.MenuPrivateTone = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6657;
            });

            this.UiGroupCallTone = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6248;
            });

            this.UiGroupCallToneVolume = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6258;
            });

            this.MenuGroupTone = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6659;
            });

            this.UiVoiceEndTone = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6249;
            });

            this.UiVoiceEndToneVolume = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6259;
            });

            this.MenuVoiceEndTone = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6660;
            });

            this.SignalingSideTone = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6500;
            });

            this.SignalingSideToneVolume = AlertTone.Params.FirstOrDefault(x =>
           {
               return x.Id == 6501;
           });

            this.MenuSignalingSideTone = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6665;
            });

            this.MissedCallTone = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 7109;
            });

            this.MissedCallToneVolume = AlertTone.Params.FirstOrDefault(x =>
            {
                return x.Id == 6268;
            });

            this.MenuMissedCallTone = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 7122;
            });

            // The four call-log parameters come from CallLogSetting. All the lookups after them
            // read from Setting.
            this.CallLog = CallLogSetting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6169;
            });

            this.DialledCalls = CallLogSetting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6170;
            });

            this.ReceivedCalls = CallLogSetting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6171;
            });

            this.MissedCalls = CallLogSetting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6172;
            });

            this.Msg = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6797;
            });

            this.NewMsg = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6798;
            });

            this.QuickMsg = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6799;
            });

            this.OutBox = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6801;
            });

            this.InBox = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6800;
            });

            this.Forward = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6803;
            });

            this.Reply = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6804;
            });

            this.Draft = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6802;
            });

            this.Contact = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6615;
            });

            this.ColorCode = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6778;
            });

            this.Solt = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6779;
            });

            this.TxContactID = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6781;
            });

            this.RxGroupList = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6780;
            });

            this.ContactList = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 7083;
            });

            this.ContactAdd = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6789;
            });

            this.ContactDel = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6784;
            });

            this.ContactEdit = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6783;
            });

            this.ContactView = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6785;
            });

            this.RxGroupMemberEdit = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 7113;
            });

            this.ScramblerEF = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6808;
            });

            this.Squelch = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6461;
            });

            this.Scrambler = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6277;
            });

            this.RxCTCOrCDC = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6677;
            });

            this.TxCTCOrCDC = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6678;
            });

            this.ChSpacing = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6693;
            });

            this.Dial = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6812;
            });

            this.StatusList = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 7026;
            });

            this.Dial2 = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6805;
            });

            this.PBRoam = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6456;
            });

            this.PBRoamList = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6457;
            });

            this.MenuEncrypt = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6464;
            });

            this.EncryptList = Setting.Params.FirstOrDefault(x =>
            {
                return x.Id == 6465;
            });
        }

        /// <summary>
        /// The base constructor calls neither overload, so a subclass's own fields are ready by the
        /// time these run.
        /// </summary>
        public abstract void LinsenceHandler();
        public abstract void LinsenceHandler(string value);

        /// <summary>
        /// Protected and abstract, so only the handler hierarchy can invoke the open and close
        /// steps.
        /// </summary>
        protected abstract void DoOpen();
        protected abstract void DoClose();

        /// <summary>
        /// Merges the general parameter table with the model-number overrides and records every id
        /// that should stay hidden. When an id has a model-number row, that row wins. When CPS
        /// version is 1, a parameter counts as shown unless Visible is 1, 5 or 6. Otherwise it
        /// counts as shown only when Visible is 0, 3 or 4. Both rules also need DeleteFlag 0.
        /// Example: Visible 2 with DeleteFlag 0 is shown under version 1 but hidden otherwise.
        /// Visible 3 with DeleteFlag 1 is hidden under both.
        /// </summary>
        protected void GetMNHiddenIds()
        {
            // Resets the list so that calling this again does not pile up duplicate ids.
            this.MNHiddenIds = new List<int>();

            List<DBParam> mnParams = DataBaseAdapter.Instance.GetParamsByModelNumber(linsence.Template.ModelNumber);

            foreach (DBParam normalParam in DataBaseAdapter.Instance.Params)
            {
                DBParam dbParam = null;

                // A model-number row with the same id replaces the general row wholesale,
                // including its DeleteFlag.
                DBParam mnParam = mnParams.FirstOrDefault(x =>
                {
                    return x.Id == normalParam.Id;
                });

                if (mnParam != null)
                {
                    dbParam = mnParam;
                }
                else
                {
                    dbParam = normalParam;
                }

                bool flag;

                if (Data.Language.LanguageSetting.CurrentCpsVersion == 1)
                {
                    flag = dbParam.Visible != 1 && dbParam.Visible != 5 && dbParam.Visible != 6 && dbParam.DeleteFlag == 0;
                }
                else
                {
                    flag = (dbParam.Visible == 0 || dbParam.Visible == 3 || dbParam.Visible == 4) && dbParam.DeleteFlag == 0;
                }

                if (!flag)
                {
                    MNHiddenIds.Add(dbParam.Id);
                }
            }
        }

        /// <summary>
        /// Hides the parameter and leaves its value untouched, with no link notification.
        /// </summary>
        protected void SetPBHiddenOnly(ParamBase paramBase)
        {
            if (paramBase != null)
            {
                paramBase.Visiable = false;
            }
        }

        /// <summary>
        /// Hides the parameter and forces "0" without calling TryAppliedLink, so rules that depend
        /// on this value are not re-run here.
        /// </summary>
        protected void SetPBHiddenAndClose(ParamBase paramBase)
        {
            if (paramBase != null)
            {
                paramBase.Visiable = false;
                paramBase.Value = "0";
            }
        }

        /// <summary>
        /// Hides the parameter, sets the given value and notifies the link service only when the
        /// value actually changed. Example: old "2" with the default "0" fires TryAppliedLink
        /// carrying old "2". Old "0" fires nothing.
        /// </summary>
        protected void SetPBHiddenAndBasicLink(ParamBase paramBase, string value = "0")
        {
            if (paramBase != null)
            {
                // Captured before the assignment so the notification can carry the previous value.
                string old = paramBase.Value;

                paramBase.Visiable = false;
                paramBase.Value = value;

                if (old != value)
                {
                    ComplexLinkService.Instance.TryAppliedLink(this.linsence.Template, new ValueChangedArgs(paramBase, old));
                }
            }
        }

        /// <summary>
        /// Makes the parameter visible and leaves its value as is. Ids in MNHiddenIds are skipped.
        /// </summary>
        protected void SetPBVisibleOnly(ParamBase paramBase)
        {
            if (paramBase != null)
            {
                if (this.MNHiddenIds.Contains(paramBase.Id))
                {
                    return;
                }

                paramBase.Visiable = true;
            }
        }

        /// <summary>
        /// The value changes depending on whether the parameter was hidden. A hidden parameter
        /// becomes visible and takes the given value, or DefaultValue when value is null. An
        /// already visible parameter changes only when a value is given. Example: hidden with Value
        /// "0" and DefaultValue "1", value null, gives visible "1". Visible "2" with value null
        /// stays "2".
        /// </summary>
        protected void SetPBVisible(ParamBase paramBase, string value = null)
        {
            if (paramBase != null)
            {
                if (this.MNHiddenIds.Contains(paramBase.Id))
                {
                    return;
                }

                if (!paramBase.Visiable)
                {
                    paramBase.Visiable = true;

                    if (value == null)
                    {
                        paramBase.Value = paramBase.DefaultValue;
                    }
                    else
                    {
                        paramBase.Value = value;
                    }
                }
                else
                {
                    if (value != null)
                    {
                        paramBase.Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the parameter through SetPBVisible with no explicit value, so only a hidden
        /// parameter can change, and then to its DefaultValue. That change is reported to the link
        /// service. Model-hidden ids return before anything is read.
        /// </summary>
        protected void SetPBVisibleAndBasicLink(ParamBase paramBase)
        {
            if (paramBase == null)
            {
                return;
            }

            if (this.MNHiddenIds.Contains(paramBase.Id))
            {
                return;
            }

            string old = null;

            if (paramBase != null)
            {
                old = paramBase.Value;
            }

            this.SetPBVisible(paramBase);

            // A null old value skips the notification even if SetPBVisible assigned a default.
            if (old != null)
            {
                if (old != paramBase.Value)
                {
                    ComplexLinkService.Instance.TryAppliedLink(this.linsence.Template, new ValueChangedArgs(paramBase, old));
                }
            }
        }

        /// <summary>
        /// Inserts the key or overwrites its text when present, so a later call for the same key
        /// wins.
        /// </summary>
        protected void AddKeyValue(Dictionary<string, string> values, string key, string value)
        {
            if (!values.ContainsKey(key))
            {
                values.Add(key, value);
            }
            else
            {
                values[key] = value;
            }
        }

        /// <summary>
        /// Does nothing when the key is absent.
        /// </summary>
        protected void RemoveKey(Dictionary<string, string> values, string key)
        {
            if (values.ContainsKey(key))
            {
                values.Remove(key);
            }
        }

        /// <summary>
        /// Inserts or overwrites the status for nodeName, the same upsert as AddKeyValue but for
        /// int values.
        /// </summary>
        protected void SetNodeStatus(Dictionary<string, int> nodes, string nodeName, int status)
        {
            if (!nodes.ContainsKey(nodeName))
            {
                nodes.Add(nodeName, status);
            }
            else
            {
                nodes[nodeName] = status;
            }
        }

        /// <summary>
        /// Uses String.Substring, so it throws ArgumentOutOfRangeException when startIndex plus
        /// length runs past the model number's end.
        /// </summary>
        protected string MNSubString(int startIndex, int length)
        {
            return linsence.Template.ModelNumber.Substring(startIndex, length);
        }

        /// <summary>
        /// Rebuilds the option range of each cached programming-key parameter. Parameters without a
        /// range are skipped. For the others, removals are applied before additions, so a key in
        /// both lists ends up present with the added text. Example: range 0,3,5 with current "3",
        /// removeKeys ["3"] and addKeyValues {"4":"X"}, becomes 0,4,5 and the value resets to "0".
        /// The reset does not call TryAppliedLink.
        /// </summary>
        protected void ProgramKeySetting(List<string> removeKeys, Dictionary<string, string> addKeyValues)
        {
            foreach (ParamBase paramBase in ProgramKeyParams)
            {
                if (paramBase.CollectionRange == null
                    || paramBase.CollectionRange.Values == null
                    || paramBase.CollectionRange.Values.Count == 0)
                {
                    continue;
                }

                // Works on a new dictionary built from the range, so the existing range is only
                // replaced through SetRange.
                Dictionary<string, string> values = new Dictionary<string, string>(paramBase.CollectionRange.Values);
                string currentValue = paramBase.Value;

                if (removeKeys != null)
                {
                    foreach (string removeKey in removeKeys)
                    {
                        this.RemoveKey(values, removeKey);
                    }
                }

                if (addKeyValues != null)
                {
                    foreach (KeyValuePair<string, string> kv in addKeyValues)
                    {
                        this.AddKeyValue(values, kv.Key, kv.Value);
                    }
                }

                // Sorting by Convert.ToInt32 orders "10" after "9" rather than after "1", and it
                // requires every key to be an integer string, otherwise it throws FormatException.
                values = values.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);

                paramBase.SetRange(values, true);

                // When the old selection is no longer an option, the parameter falls back to "0".
                if (!values.ContainsKey(currentValue))
                {
                    paramBase.Value = "0";
                }
            }
        }

        /// <summary>
        /// Re-ranges parameter 6446 in every existing row of the ConvOneTouchCall table. The
        /// table's data template is not touched. Unlike ProgramKeySetting, the add runs first and
        /// never overwrites existing text, and the remove runs after it. So when addKey equals
        /// removeKey, that key ends up removed.
        /// </summary>
        protected void OneTouchCallSetting(string removeKey, string addKey,
            string addValue
            )
        {
            foreach (RowItemParam rowItemParam in ConvOneTouchCall.Table.RowParams)
            {
                ParamBase one = rowItemParam.GetParamByParamId(6446);

                Dictionary<string, string> values = new Dictionary<string, string>(one.CollectionRange.Values);

                string current = one.Value;

                if (addKey != null && !values.ContainsKey(addKey))
                {
                    values.Add(addKey, addValue);
                }

                if (removeKey != null && values.ContainsKey(removeKey))
                {
                    values.Remove(removeKey);
                }

                values = values.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);

                one.SetRange(values, true);

                // A row that had the removed key selected is reset to "0". The change is reported
                // as a row-level DELETE so the link service can react for that row.
                if (current == removeKey)
                {
                    one.Value = "0";
                    ComplexLinkService.Instance.TryAppliedLink(this.linsence.Template, new RowValueChangedArgs(rowItemParam, one.Id, current, null, false, RowValueChangedOperate.DELETE));
                }
            }
        }

        /// <summary>
        /// Re-ranges parameter 1191 and sets the visibility of parameter 1187 in the attached data
        /// of every Table2D entry of block 619, and also in its AttachDataTemplate. Including the
        /// template means tables created later start with the same range. The block is looked up on
        /// each call rather than cached. Add and remove follow the same order as
        /// OneTouchCallSetting.
        /// </summary>
        protected void ScanSetting(string removeKey, string addKey,
            string addValue,
            bool isSMVisible
            )
        {
            BlockData ScanSetting = BlockDataFactory.Instance.FindBlockData(619, linsence.Template, false);

            // The List constructor materializes the projection, so adding the template below does
            // not change Table2D itself.
            List<List<ParamBase>> list = new List<List<ParamBase>>(ScanSetting.Table2D.TableParams.Select(x => x.AttachedData));
            list.Add(ScanSetting.Table2D.AttachDataTemplate);

            foreach (List<ParamBase> paramBases in list)
            {
                ParamBase one = paramBases.FirstOrDefault(x => x.Id == 1191);

                string current = one.Value;

                Dictionary<string, string> values = new Dictionary<string, string>(one.CollectionRange.Values);

                if (addKey != null && !values.ContainsKey(addKey))
                {
                    values.Add(addKey, addValue);
                }

                if (removeKey != null && values.ContainsKey(removeKey))
                {
                    values.Remove(removeKey);
                }

                values = values.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);

                one.SetRange(values, true);

                // Unlike the one-touch case, the value moves to addKey instead of "0". Example:
                // current "2", removeKey "2", addKey "3" sets "3" and reports the old value "2".
                if (current == removeKey)
                {
                    one.Value = addKey;
                    ComplexLinkService.Instance.TryAppliedLink(this.linsence.Template, new ValueChangedArgs(one, current));
                }

                ParamBase two = paramBases.FirstOrDefault(x => x.Id == 1187);
                // Applied to every attached list whatever happened to the range.
                two.Visiable = isSMVisible;
            }
        }

        /// <summary>
        /// Both dictionaries are keyed by AnalogEmergency parameter id. For removals, the key is
        /// dropped from a copy of the range, and the copy is only used as a test. When "0" would be
        /// the sole remaining option, the parameter is hidden and set to "0". For additions, the
        /// parameter is shown first, then the key is upserted and the sorted range applied. A
        /// parameter hidden for the model number still receives the new range.
        /// </summary>
        protected void AnalogEmergencySetting(Dictionary<int, string> removeKeyValues,
            Dictionary<int, KeyValuePair<string, string>> addKeyValuePairs
            )
        {
            if (removeKeyValues != null)
            {
                foreach (KeyValuePair<int, string> kv in removeKeyValues)
                {
                    int paramID = kv.Key;
                    string removeKey = kv.Value;

                    ParamBase paramBase = AnalogEmergency.Params.FirstOrDefault(x => x.Id == paramID);

                    Dictionary<string, string> list = new Dictionary<string, string>(paramBase.CollectionRange.Values);

                    this.RemoveKey(list, removeKey);

                    // Example: range 0,1 with removeKey "1" leaves only "0", so the parameter is
                    // hidden and closed. Range 0,1,2 leaves two options and nothing changes.
                    if (list.Count == 1)
                    {
                        KeyValuePair<string, string> kv1 = list.FirstOrDefault();

                        if (kv1.Key == "0")
                        {
                            this.SetPBHiddenAndClose(paramBase);
                        }
                    }
                }
            }

            if (addKeyValuePairs != null)
            {
                foreach (KeyValuePair<int, KeyValuePair<string, string>> kv in addKeyValuePairs)
                {
                    int paramID = kv.Key;
                    string addKey = kv.Value.Key;
                    string addValue = kv.Value.Value;

                    ParamBase paramBase = AnalogEmergency.Params.FirstOrDefault(x => x.Id == paramID);

                    Dictionary<string, string> list = new Dictionary<string, string>(paramBase.CollectionRange.Values);

                    // Runs before SetRange, so a parameter shown here takes its DefaultValue or
                    // keeps its current value, even if that value is not among the new options.
                    this.SetPBVisible(paramBase);
                    this.AddKeyValue(list, addKey, addValue);
                    list = list.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(x => x.Key, y => y.Value);

                    paramBase.SetRange(list, true);
                }
            }
        }

        /// <summary>
        /// Hides and zeroes, or shows, the given parameter ids in every digital channel row and in
        /// the table's DataTemplate, so new channels inherit the same state. Hidden ids are
        /// processed before shown ids, so an id in both lists ends visible unless MNHiddenIds holds
        /// it. Zeroing here sends no link notification.
        /// </summary>
        protected void DigitalChannelSetting(List<int> hiddenIds, List<int> showIds)
        {
            if ((hiddenIds == null || hiddenIds.Count == 0)
                &&
                (showIds == null || showIds.Count == 0))
            {
                return;
            }

            List<RowItemParam> list = new List<RowItemParam>(DigitalChannel.Table.RowParams);
            list.Add(DigitalChannel.Table.DataTemplate);

            foreach (RowItemParam rowItemParam in list)
            {
                if (hiddenIds != null)
                {
                    foreach (int paramID in hiddenIds)
                    {
                        ParamBase paramBase = rowItemParam.GetParamByParamId(paramID);

                        this.SetPBHiddenAndClose(paramBase);
                    }
                }

                if (showIds != null)
                {
                    foreach (int paramID in showIds)
                    {
                        ParamBase paramBase = rowItemParam.GetParamByParamId(paramID);

                        this.SetPBVisible(paramBase);
                    }
                }
            }
        }

        /// <summary>
        /// Moves rows of a Table2D block from type removeKey to type targetKey. typeId and indexId
        /// are the parameter ids holding each row's type and index. The template row gets targetKey
        /// so new rows use it. In each table, rows whose index is "65535" are retargeted and other
        /// rows of removeKey are queued for deletion. A candidate row is added when no row has
        /// targetKey yet. Deletions go through the link service, followed by one virtual-data
        /// update per changed table.
        /// </summary>
        protected void SettingTable2D(string removeKey, string targetKey,
            int blockId, int typeId, int indexId
            )
        {
            TemplateBase template = linsence.Template;

            BlockData db = BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            RowItemParam attachData = db.Table2D.DataTemplate;

            attachData.GetParamByParamId(typeId).Value = targetKey;

            foreach (TableParam tableParam in db.Table2D.TableParams)
            {
                Dictionary<int, RowItemParam> removeRowItems = new Dictionary<int, RowItemParam>();
                bool paramFlag = false;

                for (int i = 0; i < tableParam.RowParams.Count; i++)
                {
                    RowItemParam rap = tableParam.RowParams[i];

                    ParamBase index = rap.GetParamByParamId(indexId);
                    ParamBase type = rap.GetParamByParamId(typeId);

                    if (index.Value == "65535")
                    {
                        type.Value = targetKey;
                    }
                    else if (type.Value == removeKey)
                    {
                        removeRowItems.Add(i, tableParam.RowParams[i]);
                    }
                }

                // This check runs before the deletions and after the retargeting above. So any
                // table with an index "65535" row already has a targetKey row and gets no new one.
                if (tableParam.RowParams.FirstOrDefault(x =>
                {
                    return x.GetParamByParamId(typeId).Value == targetKey;
                }) == null)
                {
                    List<CanUseItem> canUses = LinkRuleService.Instance.QueryRelatedRows(template, tableParam, attachData);

                    if (canUses != null && canUses.Any<CanUseItem>())
                    {
                        // Filters the candidates from QueryRelatedRows. A source item that has
                        // parameter 2 is rejected when targetKey is "1" or its parameter 4019 is
                        // "1". One that has parameter 78 is rejected when targetKey is "0". Any
                        // other source item is accepted, and the first candidate that passes is
                        // used.
                        CanUseItem canUseItem = canUses.FirstOrDefault(x =>
                        {
                            if (x.SourceItem.GetParamByParamId(2) != null)
                            {
                                if (targetKey == "1")
                                {
                                    return false;
                                }

                                if (x.SourceItem.GetParamByParamId(4019).Value == "1")
                                {
                                    return false;
                                }
                            }
                            else if (x.SourceItem.GetParamByParamId(78) != null)
                            {
                                if (targetKey == "0")
                                {
                                    return false;
                                }
                            }

                            return true;
                        });

                        if (canUseItem != null)
                        {
                            // The block's complex rule supplies which parameter ids hold the index
                            // and type of a new row. Without a rule, no row is added.
                            WELRITO.Config.ComplexRule rule = ComplexRelateAdapter.Instance.GetComplexRule(blockId);

                            if (rule != null)
                            {
                                // Built from the template row, whose type was set to targetKey
                                // above, then given the candidate's type and index.
                                RowItemParam newData = new RowItemParam(blockId, attachData);

                                ParamBase newIndex = newData.GetParamByParamId(rule.IndexParamId);
                                ParamBase newType = newData.GetParamByParamId(rule.TypeParamId);

                                if (newType != null)
                                {
                                    newType.SetRamValue(canUseItem.Type, false);
                                }

                                newIndex.SetRamValue(canUseItem.Index, false);

                                // Only the first virtual parameter receives the candidate's value.
                                if (newData.VirtualParams != null)
                                {
                                    VirtualParam vp = newData.VirtualParams.FirstOrDefault();

                                    if (vp != null)
                                    {
                                        vp.Value = canUseItem.Value;
                                    }
                                }

                                tableParam.RowParams.Add(newData);
                                paramFlag = true;
                            }
                        }
                    }
                }

                if (removeRowItems != null && removeRowItems.Count > 0)
                {
                    // Deleting from the highest index down keeps the lower indexes valid while
                    // earlier rows are removed.
                    removeRowItems = removeRowItems.OrderByDescending(x => x.Key).ToDictionary(x => x.Key, y => y.Value);

                    BatchDeleteRowArgs bdr = new BatchDeleteRowArgs
                        (
                        removeRowItems.Select(x => x.Key).ToList(),
                        removeRowItems.Select(x => x.Value).ToList(),
                        tableParam);

                    ComplexLinkService.Instance.TryAppliedLink(template, bdr);

                    paramFlag = true;
                }

                // Sent once per table after an addition or a batch deletion, so virtual data is
                // refreshed only for tables that changed.
                if (paramFlag)
                {
                    UpdateVirtualArgs arg = new UpdateVirtualArgs(tableParam);

                    ComplexLinkService.Instance.TryAppliedLink(template, arg);
                }
            }
        }
    }
}
