/*
 * Payload that ADPretreatTopCntIsOverViewModel.OnInit copies: the groups, both selection limits
 * and the initial error tip.
 */
using System.Collections.Generic;

namespace WELRITO.FileDataPretreatmentService
{
    public class TopCntIsOverMessageInfo
    {
        public List<ItemGroup> ItemGroupList { get; set; }
        public int TopCnt { get; set; }
        public int ItemCnt { get; set; }
        public string ErrorTip { get; set; }
    }
}
