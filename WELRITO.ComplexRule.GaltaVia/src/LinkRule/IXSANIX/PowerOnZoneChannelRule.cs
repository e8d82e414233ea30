/*
 * Rebuilds the option list and value of a passive power-on channel parameter whenever the zone
 * parameter it is linked to is applied. AppliedPassivityParamRule finds the zone among the
 * initiative parameters, using the relation's Index 1 entry. It takes the first passive parameter
 * as the channel and hands both to PowerHandler, which edits the channel in place. PowerHandler
 * asks GetChannelDic for a key-to-label map built from the rows of block 7's table at the zone's
 * index. It then either disables the channel on the "65535" None option, or enables it and keeps,
 * matches or resets its value against the new map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.Config;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// ENS的开机背视默认通道
    /// </summary>
    public class PowerOnZoneChannelRule : ComlpexRuleBase
    {
      

        public override int GetLinkType()
        {
            return 20152;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIXSeries;
        }

        protected override System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // On success the list holds only the channel object that PowerHandler edited; a null
            // return means there is nothing to apply.
            List<ParamBase> list = new List<ParamBase>();

            //判断参数是否为空，无需进行限制处理
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;

            //获取取主动参数（已经进行过替换的参数）601开机背视默认级联
            ParamBase powerOnZone = initiativeParamBases.FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            //获取被动参数
            ParamBase powerOnChannel = passivityParamBases.FirstOrDefault();
            // passivityParamBases is known to be non-empty here, so the channel is its first
            // element.
            powerOnChannel.SetUiType(ParamUiType.IXSANIXZoneType);

            //参数不能为空
            if (powerOnZone == null || powerOnChannel == null)
            {
                return null;
            }
            
            // PowerHandler changes the channel's Enable flag, range and value in place; the
            // returned list holds this same object.
            PowerHandler(template,powerOnZone , powerOnChannel,args);

            list.Add(powerOnChannel);
                
            //返回处理结果
            return list;
        }
        
         private void PowerHandler(TemplateBase template, ParamBase zone, ParamBase channel,BaseSourceArgs args)
        {
            // An empty zone value is turned into "65535", so both this method and GetChannelDic
            // treat it as the None zone.
            if (zone.Value == "")
                zone.Value = "65535";

            Dictionary<string, string> dic = GetChannelDic(template, zone);
            
            // For the None zone the only option is the "65535" key with the translated "None"
            // label, and the channel is locked to it.
            if(zone.Value=="65535")
            {
                channel.Enable = false;
                channel.SetRange(dic, true);
                channel.Value = "65535";
            }
            else
            {
                channel.Enable = true;
                // Without source args the range is refreshed but the current value is left as it
                // is.
                if (args == null)
                {
                    channel.SetRange(dic, true);
                    return;
                }
                   
                {
                    // The displayed label is read before SetRange because the match below is by
                    // label, and after a zone change the same key can stand for a different row.
                    string selectedValue = channel.UiValue;

                    channel.SetRange(dic, true);

                    if (dic.ContainsValue(selectedValue))
                    {
                        // Example: dic {"0":"A","1":"B"} with selected label "B" gives Value "1";
                        // if several rows share a label, the first matching key wins.
                        channel.Value = dic.FirstOrDefault(x => x.Value == selectedValue).Key;

                        if (args is ValueChangedArgs)
                        {
                            // When the change comes from parameter 6114 and row 0 exists, the
                            // value is forced to "0" even though the old label still matched.
                            if ((args as ValueChangedArgs).CurrentParamBase.Id == 6114 && dic.ContainsKey("0"))
                            {
                                //开机背视 终端配置与对应的End通道配置联动
                                channel.Value = "0";
                                return;
                            }
                        }
                    }
                    else
                    {
                        //设置默认值
                        if (dic.ContainsKey("0"))
                        {
                            channel.Value = "0";
                            return;
                        }
                        else
                        {
                            channel.Value = "65535";
                            return;
                        }
                    }                    
                }                 
            }            
        }


        /// <summary>
        /// Returns key-to-label options: the single None entry for zone "65535", otherwise one
        /// entry per row of the table whose index is the zone value.
        /// </summary>
        private Dictionary<string, string> GetChannelDic(TemplateBase template, ParamBase powerOnZone)
        {
            Dictionary<string,string >dic = new Dictionary<string, string>() { 
                {"65535",LanguagePackage.FindKey("None") }
            };

            if (powerOnZone.Value=="65535")
            {
                return dic;
            }
            
            dic = new Dictionary<string, string>();

            BlockData block601= BlockDataFactory.Instance.FindBlockData(7, template);

            // Any zone value other than "65535" must be numeric text, or Convert.ToInt32 throws.
            int powerOnZoneIndex = Convert.ToInt32(powerOnZone.Value);

            // An index past the end returns an empty map. For example, zone "3" with three tables
            // gives an empty map, and PowerHandler then sets the channel to "65535" when args are
            // given.
            if (block601 == null || block601.Table2D == null || block601.Table2D.TableParams == null || block601.Table2D.TableParams.Count < powerOnZoneIndex + 1)
            {
                return dic;
            }

            TableParam table = block601.Table2D.TableParams[powerOnZoneIndex];

            for (int i = 0; i < table.RowParams.Count; i++)
            {
                // Keys are row positions ("0", "1", …), so they are unique; each row needs at
                // least one virtual parameter, because First throws on an empty one.
                dic.Add(i.ToString(), table.RowParams[i].VirtualParams.First().Value);
            }

            return dic;
        }
    }
}
