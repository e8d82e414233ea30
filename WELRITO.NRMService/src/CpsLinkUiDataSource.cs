/*
 * Pushes changed parameter objects into the WPF controls of one panel that show them. Direct
 * children whose Tag is a parameter are matched by UniqueId against the affected list. Each match
 * gets the affected object with that id as its new DataContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.NRMInterface;
using WELRITO.ParamControls;
namespace WELRITO.NRMService
{
    public class CpsLinkUiDataSource : ILinkUiDataSource
    {
        public Panel ParamPanel { get; set; }
        public ParamStore ParamStore { get; set; }
        /// <summary>
        /// Both arguments must be non-null, otherwise ArgumentNullException is thrown.
        /// </summary>
        public CpsLinkUiDataSource(Panel paramPanel,ParamStore paramStore)
        {
            if(paramPanel== null)
            {
                throw new System.ArgumentNullException("paramPanel");
            }
            if(paramStore==null)
            {
                throw new System.ArgumentNullException("paramStore");
            }
            this.ParamPanel = paramPanel;
            this.ParamStore = paramStore;
        }
        /// <summary>
        /// 更新Ui界面
        /// </summary>
        /// <param name="affectedDatas">受影响的参数列表</param>
        public void ReactingBasicParamChangesOnUi(ParamBase[] affectedDatas)
        {
            if (affectedDatas == null || affectedDatas.Length <= 0)
            {
                return;
            }
            List<uint> unqKeyIds;
            unqKeyIds = affectedDatas.Select(a => { return a.UniqueId; }).ToList();
            // Only direct children are searched, not controls nested inside child panels; e.g. ids
            // {3, 7} against children tagged 3, 5 and 7 give two targets.
            var updateTargets = ParamPanel.Children.OfType<FrameworkElement>()
                                                   .Where(ele=>ele.Tag is ParamBase)
                                                   .Select(ele=> new {ele,dataContext=ele.Tag as ParamBase})
                                                   .Select(a=>new {da=a,uniqueId= a.dataContext.UniqueId})
                                                   .Where(a => unqKeyIds.Contains(a.uniqueId))
                                                   .Select(a => { return new { ele = a.da.ele, a.uniqueId }; }).ToArray();
            if(updateTargets==null || updateTargets.Length==0)
            {
                return;
            }
            for (int i = 0; i < updateTargets.Length; i++)
            {
                var ui = updateTargets[i].ele;
                // Clearing first makes WPF see a change even when the new object is the same
                // reference already set, so the bindings refresh.
                ui.DataContext=null;
                uint uniqueId = updateTargets[i].uniqueId;
                // The id came from affectedDatas, so a match always exists; with duplicate ids the
                // first entry wins.
                ParamBase data=affectedDatas.FirstOrDefault(a => a.UniqueId == uniqueId);
                ui.DataContext =data;
                ParamElement newEle = new ParamElement(data, ElementMode.RossesUpdate);
                ui = newEle.Element;
            }
        }
    }
}
