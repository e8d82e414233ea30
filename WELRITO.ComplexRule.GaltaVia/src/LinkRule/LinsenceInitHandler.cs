/*
 * Runs a one-time setup for a pure-digital or pure-analog configuration while the handler is being
 * built. It hides the parameters and page or category nodes that do not apply, sets the one-touch
 * call mode and collects program keys. The other handler overrides do nothing, so all of the work
 * happens through the constructor's call to Init.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data;

namespace WELRITO.ComplexRule.LinkRule
{
    public class LinsenceInitHandler : LinsenceBaseHandler
    {
        public LinsenceInitHandler(LinsenceArgs linsenceArgs)
            : base(linsenceArgs)
        {
            Init();
        }

        public override void LinsenceHandler()
        {
            return;
        }

        public override void LinsenceHandler(string value)
        {
        }

        protected override void DoClose()
        {
        }

        protected override void DoOpen()
        {
        }

        /// <summary>
        /// 根据纯数字/纯模拟配置隐藏相关参数、节点并设置编程按键
        /// </summary>
        private void Init()
        {
            // Setup runs only when no current parameter is set. Otherwise the handler is built
            // without changing anything.
            if (linsence.CurrentParam != null)
            {
                return;
            }
            var programKeys = new List<string>();
            //纯数字
            if (linsence.PureDigital.Value == "1")
            {
                programKeys.AddRange(new List<string> { "7", "9", "10", "31" });
                OneTouchCallSetting("2", null, null);
                // This extra parameter is found by Id in a block fetched from the template, not
                // through one of the predefined parameter properties.
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(646, linsence.Template, false);
                ParamBase pb_646_6707 = blockData.Params.FirstOrDefault(x => x.Id == 6707);
                SetPBHiddenOnly(Squelch);
                SetPBHiddenOnly(Scrambler);
                SetPBHiddenOnly(RxCTCOrCDC);
                SetPBHiddenOnly(TxCTCOrCDC);
                SetPBHiddenOnly(ChSpacing);
                SetPBHiddenOnly(pb_646_6707);
                SetPBHiddenOnly(ScramblerEF);
                SetNodeStatus(linsence.PageNames, "模拟配置", 1);
                SetNodeStatus(linsence.PageNames, "模拟信道", 1);
                SetNodeStatus(linsence.PageNames, "模拟报警", 1);
            }
            //纯模拟
            if (linsence.PureAnalog.Value == "1")
            {
                programKeys.Add("13");
                OneTouchCallSetting("1", null, null);
                SetPBHiddenOnly(DialledCalls);
                SetPBHiddenOnly(Msg);
                SetPBHiddenOnly(NewMsg);
                SetPBHiddenOnly(QuickMsg);
                SetPBHiddenOnly(OutBox);
                SetPBHiddenOnly(InBox);
                SetPBHiddenOnly(Forward);
                SetPBHiddenOnly(Reply);
                SetPBHiddenOnly(Draft);
                SetPBHiddenOnly(UiVoiceEndTone);
                SetPBHiddenOnly(UiVoiceEndToneVolume);
                SetPBHiddenOnly(MenuVoiceEndTone);
                SetPBHiddenOnly(ColorCode);
                SetPBHiddenOnly(Solt);
                SetPBHiddenOnly(TxContactID);
                SetPBHiddenOnly(RxGroupList);
                SetPBHiddenOnly(RxGroupMemberEdit);
                SetPBHiddenOnly(ContactAdd);
                SetPBHiddenOnly(ContactDel);
                SetPBHiddenOnly(ContactEdit);
                SetPBHiddenOnly(ContactView);
                SetNodeStatus(linsence.PageNames, "语音业务", 1);
                SetNodeStatus(linsence.PageNames, "网络", 1);
                SetNodeStatus(linsence.PageNames, "数字信道", 1);
                SetNodeStatus(linsence.PageNames, "数字报警", 1);
                SetNodeStatus(linsence.CategoryNames, "数字设置", 1);
                SetNodeStatus(linsence.CategoryNames, "联系人", 1);
                SetNodeStatus(linsence.CategoryNames, "DMR服务", 1);
            }
            // Program keys are applied only when one of the pure modes added some. A configuration
            // with neither flag set leaves them untouched.
            if (programKeys.Count > 0)
            {
                ProgramKeySetting(programKeys, null);
            }
        }
    }
}
