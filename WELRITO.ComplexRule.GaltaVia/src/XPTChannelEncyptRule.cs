/*
 * Sets which channel-table encryption cells are editable, and resets some of them to "0", from
 * three switches among the initiative parameters. It runs on first load (no args), on row-value
 * changes and on link-rule updates. Depending on the encryption switch and the key type, it either
 * disables and zeroes cells on every channel row and on the table's data template, or enables them
 * row by row according to the encryption type and each row's own values. Only a row-value change
 * produces a result: five cells of the edited row.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 信道加密规则
    /// </summary>
    public class XPTChannelEncyptRule : ComlpexRuleBase
    {
        //隧道加密开关参数值设置
        private const string Open_XPTEncrypt = "1";
        private const string Close_XPTEncrypt = "0";

        public override int GetLinkType()
        {
            return 2078;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }


        public override void SetSerialNumber()
        {
            this.SerialNumber = 1;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
           ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null)
            {
                return null;
            }

            if (!initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            //args为空时代表系统初次加载
            if (args != null && args.Source != UpdateSource.RowDataChanged && args.Source != UpdateSource.LinkRule)
            {
                return null;
            }


            // Entries are chosen by their Index in the relation. For the two passivity block
            // entries, the BlockId of entry 0 locates the channel block, while the ParamId of both
            // entries is used as a cell id within channel rows.
            var EncryptionControlConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0); //信道加密开关
            var EncryptConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1); //信道密钥类型
            var EncryptTypeConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2); //信道加密类型
            var ActiveBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0); //信道表
            var MultikeyDecryptConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);  //多密钥解密 
            var RandomKeyEncryptConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3); //随机加密 
            var EncryptKeyConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4); //加密秘钥
            var Aimblock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1); //加密表


            // The switch values come from initiativeParamBases, matched by the ids configured
            // above; if any of the three is absent, or the channel block or its table is missing,
            // nothing is changed.
            BlockData XPTChannelBlock = BlockDataFactory.Instance.FindBlockData(ActiveBlock.BlockId, template, false);
            ParamBase XPTEncrypt = initiativeParamBases.FirstOrDefault(x => x.Id == EncryptionControlConfig.ParamId);
            ParamBase value = initiativeParamBases.FirstOrDefault(x => x.Id == EncryptConfig.ParamId);
            ParamBase EncryptType = initiativeParamBases.FirstOrDefault(x => x.Id == EncryptTypeConfig.ParamId);

            if (XPTChannelBlock == null  || XPTChannelBlock.Table == null || XPTEncrypt == null || EncryptType == null || value == null)
            {
                return null;
            }

            // Switch "0", or switch "1" with key type "0", disables and zeroes the cells; switch
            // "1" with key type "1" enables them according to the encryption type; any other
            // combination, such as switch "2", leaves the table as it is. The ids are passed by
            // position, so their order must follow each callee's parameter list.
            if (XPTEncrypt.Value.Equals("0"))
            {
                setXPTUnUseable(XPTChannelBlock, ActiveBlock.ParamId, MultikeyDecryptConfig.ParamId,
                    RandomKeyEncryptConfig.ParamId, EncryptKeyConfig.ParamId, Aimblock.ParamId);
            }
            else if (XPTEncrypt.Value.Equals("1"))
            {
                if (value.Value.Equals("0"))
                {
                    setXPTUnUseable(XPTChannelBlock, ActiveBlock.ParamId, MultikeyDecryptConfig.ParamId,
                        RandomKeyEncryptConfig.ParamId, EncryptKeyConfig.ParamId, Aimblock.ParamId);
                }
                else if (value.Value.Equals("1"))
                {
                    setXPTUseable(XPTChannelBlock, MultikeyDecryptConfig.ParamId, RandomKeyEncryptConfig.ParamId,
                        EncryptKeyConfig.ParamId, Aimblock.ParamId, ActiveBlock.ParamId, EncryptType);
                }
            }
              
            // The table is updated in every accepted case, but only a row-value change returns
            // parameters: the five cells of the edited row, in this order, as the set that
            // changed. Load and link-rule passes return null.
            if (args != null && args.Source == UpdateSource.RowDataChanged)
            {
                List<ParamBase> tempRow = new List<ParamBase>();
                var rowArgs = args as RowValueChangedArgs;

                tempRow.Add(rowArgs.CurrentRow.GetParamByParamId(MultikeyDecryptConfig.ParamId));
                tempRow.Add(rowArgs.CurrentRow.GetParamByParamId(RandomKeyEncryptConfig.ParamId));
                tempRow.Add(rowArgs.CurrentRow.GetParamByParamId(EncryptKeyConfig.ParamId));
                tempRow.Add(rowArgs.CurrentRow.GetParamByParamId(Aimblock.ParamId));

                tempRow.Add(rowArgs.CurrentRow.GetParamByParamId(ActiveBlock.ParamId));
                return tempRow;
            }

            return null;
        }

        /// <summary>
        /// 信道加密有效，设置密钥和解密
        /// </summary>
        /// <param name="XPTChannelBlock"></param>
        /// <param name="XPTTypeId"></param>
        /// <param name="MultikeyDecryptConfig"></param>
        /// <param name="RandomKeyEncryptConfig"></param>
        /// <param name="EncryptKeyConfig"></param>
        /// <param name="XPTEncryptConfig"></param>
        /// <param name="EncryptType"></param>
        private void setXPTUseable(BlockData XPTChannelBlock, int XPTTypeId, int MultikeyDecryptConfig, int RandomKeyEncryptConfig, int EncryptKeyConfig, int XPTEncryptConfig, ParamBase EncryptType)
        {
            // The data template is processed after all rows and gets the same settings, so it is
            // treated as one more row.
            List<RowItemParam> rowItemParams = new List<RowItemParam>();
            rowItemParams.AddRange(XPTChannelBlock.Table.RowParams);
            rowItemParams.Add(XPTChannelBlock.Table.DataTemplate);
            foreach (var item in rowItemParams)
            {
                var xptType = item.GetParamByParamId(XPTTypeId);
                var multikeyDecryptConfig = item.GetParamByParamId(MultikeyDecryptConfig);
                var randomKeyEncryptConfig = item.GetParamByParamId(RandomKeyEncryptConfig);
                var encryptKey = item.GetParamByParamId(EncryptKeyConfig);

                // With encryption type "1", the XPTEncryptConfig cell is reset to "0" and disabled
                // and the other four cells are locked with their values kept; with any other type,
                // the XPTEncryptConfig cell is unlocked with its value kept, and the XPTTypeId
                // cell is unlocked.
                if (EncryptType.Value.Equals("1"))
                {
                    SetXPTEncrySwitchUnable(item, XPTEncryptConfig);
                    xptType.Enable = false;
                    multikeyDecryptConfig.Enable = false;
                    randomKeyEncryptConfig.Enable = false;
                    encryptKey.Enable = false;
                }
                else
                {
                    setXPTEncrpySwitchUseable(item, XPTEncryptConfig);
                    xptType.Enable = true;
                    // An XPTTypeId value of "0" forces the next two cells to "0" and locks them;
                    // any other value unlocks them without changing them. The key cell is decided
                    // from these values afterwards, so this step must come before
                    // setXPTEncryptKey.
                    if (xptType.Value.Equals("0"))
                    {
                        multikeyDecryptConfig.SetRamValue("0", false);
                        multikeyDecryptConfig.Enable = false;
                        randomKeyEncryptConfig.SetRamValue("0", false);
                        randomKeyEncryptConfig.Enable = false;
                    }
                    else
                    {
                        multikeyDecryptConfig.Enable = true;
                        randomKeyEncryptConfig.Enable = true;
                    }
                    //都为1时
                    setXPTEncryptKey(item, MultikeyDecryptConfig, RandomKeyEncryptConfig, EncryptKeyConfig);
                }
            }
        }

        /// <summary>
        /// 信道加密有效时，设置密钥
        /// </summary>
        /// <param name="row"></param>
        /// <param name="MultikeyDecryptConfig"></param>
        /// <param name="RandomKeyEncryptConfig"></param>
        /// <param name="EncryptKeyConfig"></param>
        private void setXPTEncryptKey(RowItemParam row, int MultikeyDecryptConfig, int RandomKeyEncryptConfig, int EncryptKeyConfig)
        {
            var multikeyDecryptConfig = row.GetParamByParamId(MultikeyDecryptConfig);
            var randomKeyEncryptConfig = row.GetParamByParamId(RandomKeyEncryptConfig);
            var encryptKey = row.GetParamByParamId(EncryptKeyConfig);

            // A row lacking any of the three cells is left untouched.
            if (multikeyDecryptConfig == null || randomKeyEncryptConfig == null || encryptKey == null)
            {
                return;
            }

            // The key cell is locked only when both other cells read "1"; a "1" and a "0", or two
            // "0" values as set by the branch in setXPTUseable, unlock it.
            if (multikeyDecryptConfig.Value.Equals("1") && randomKeyEncryptConfig.Value.Equals("1"))
            {
                encryptKey.Enable = false;
                return;
            }

            encryptKey.Enable = true;
        }

        /// <summary>
        /// 信隧道加密开关置为0时，将信道加密类型 置
        /// </summary>
        /// <param name="row"></param>
        /// <param name="XPTEncryptId"></param>
        private void SetXPTEncrySwitchUnable(RowItemParam row, int XPTEncryptId)
        {
            // Unlike setXPTEncrpySwitchUseable, which only unlocks this cell, this method also
            // resets its value to "0".
            var param2 = row.GetParamByParamId(XPTEncryptId);
            param2.SetRamValue("0", false);
            param2.Enable = false;
        }
    
       

        /// <summary>
        /// 设置加密无效，无须验证此处需要保存信道参数值，使预览能正确显示对应的信道参数值列。
        /// </summary>
        /// <param name="XPTChannelBlock"></param>
        /// <param name="XPTEncryptId"></param>
        /// <param name="XPTTypeId"></param>
        /// <param name="MultikeyDecryptConfig"></param>
        /// <param name="RandomKeyEncryptConfig"></param>
        /// <param name="EncryptKeyConfig"></param>
        private void setXPTUnUseable(BlockData XPTChannelBlock, int XPTEncryptId, int XPTTypeId, int MultikeyDecryptConfig, int RandomKeyEncryptConfig, int EncryptKeyConfig)
        {
            // On every row, the first four cells are reset to "0" and locked; the EncryptKeyConfig
            // cell is locked but keeps its value.
            foreach (RowItemParam row in XPTChannelBlock.Table.RowParams)
            {
                var xptEncrypt = row.GetParamByParamId(XPTEncryptId);
                var xptType = row.GetParamByParamId(XPTTypeId);
                var multikeyDecryptConfig = row.GetParamByParamId(MultikeyDecryptConfig);
                var randomKeyEncryptConfig = row.GetParamByParamId(RandomKeyEncryptConfig);
                var encryptKey = row.GetParamByParamId(EncryptKeyConfig);

                xptEncrypt.SetRamValue("0", false);
                xptEncrypt.Enable = false;

                xptType.SetRamValue("0", false);
                xptType.Enable = false;

                multikeyDecryptConfig.SetRamValue("0", false);
                multikeyDecryptConfig.Enable = false;

                randomKeyEncryptConfig.SetRamValue("0", false);
                randomKeyEncryptConfig.Enable = false;

                encryptKey.Enable = false;
            }

            //设置模板
            var xptEncrypt1 = XPTChannelBlock.Table.DataTemplate.GetParamByParamId(XPTEncryptId);
            // The data template gets the same treatment as the rows above, so the template matches
            // its rows.
            var xptType1 = XPTChannelBlock.Table.DataTemplate.GetParamByParamId(XPTTypeId);
            var multikeyDecryptConfig1 = XPTChannelBlock.Table.DataTemplate.GetParamByParamId(MultikeyDecryptConfig);
            var randomKeyEncryptConfig1 = XPTChannelBlock.Table.DataTemplate.GetParamByParamId(RandomKeyEncryptConfig);
            var encryptKey1 = XPTChannelBlock.Table.DataTemplate.GetParamByParamId(EncryptKeyConfig);

            xptEncrypt1.SetRamValue("0", false);
            xptEncrypt1.Enable = false;

            xptType1.SetRamValue("0", false);
            xptType1.Enable = false;

            multikeyDecryptConfig1.SetRamValue("0", false);
            multikeyDecryptConfig1.Enable = false;

            randomKeyEncryptConfig1.SetRamValue("0", false);
            randomKeyEncryptConfig1.Enable = false;

            encryptKey1.Enable = false;
        }

        /// <summary>
        /// 信道加密开关为有效时，置信道加密的值为加密的通道
        /// </summary>
        /// <param name="row"></param>
        /// <param name="XPTEncryptId"></param>
        private void setXPTEncrpySwitchUseable(RowItemParam row, int XPTEncryptId)
        {
            // Only Enable changes; the value set earlier is kept.
            var param1 = row.GetParamByParamId(XPTEncryptId);
            param1.Enable = true;
        }
    }
}
