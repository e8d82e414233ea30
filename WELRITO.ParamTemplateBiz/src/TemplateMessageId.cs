/*
 * Holds the integer message IDs exchanged by the template, read-list, task and fast-programming
 * pages, as compile-time constants. Each page's block starts one past a multiple of 256: 257, 513,
 * 769, then 1025 and 1281. Fast-programming uses 0x6001. Values skip within blocks, so a new ID
 * must be checked against every existing value, not just its neighbours. Because const values are
 * copied into the assemblies that use them, changing one means rebuilding those assemblies.
 */
namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// 机型模板页面消息ID
    /// </summary>
    public static class TemplateMessageId
    {
        //////////////////////////////////////////参数模板信息页面消息ID//////////////////////////////////////////
        public const int ShowTemplateInfoWindow      = 257;     //显示参数模板信息窗口
        public const int UpdateTemplateInfo          = 258;     //更新参数模板信息
        public const int ClosedTemplateInfoWindow    = 259;     //关闭参数模板信息窗口

        /// <summary>
        /// The wizard IDs run 260 to 264, directly after the info-window IDs with no gap.
        /// </summary>
        public const int ShowCreateTemplateWindow    = 260;     //显示参数模板向导窗口
        public const int ClosedCreateTemplateWindow  = 261;     //关闭参数模板向导窗口
        public const int CreateTemplateNext          = 262;     //参数模板向导下一步
        public const int CreateTemplatePrevious      = 263;     //参数模板向导上一步
        public const int CreateTemplateDispose       = 264;     //释放参数模板向导内的资源

        /// <summary>
        /// The next ID, ResetParams, is 275, which leaves 266 to 274 unused.
        /// </summary>
        public const int TemplateViewShowLoading     = 265;     //显示loading

        public const int ResetParams                 = 275;     //表格数据重置参数
        public const int SaveParams                  = 276;     //表格数据保存参数
        public const int EditParamsStoreName         = 277;     //修改常存名
        public const int OpenParamsStoreEdit         = 278;     //开放常存名编辑状态
        /// <summary>
        /// 281 skips 279 and 280, and EditTableParamCompleted below jumps again to 288.
        /// </summary>
        public const int CloseParamsStoreName        = 281;     //关闭常存名编辑状态
        public const int EditTableParamCompleted     = 288;     //编辑表格结束

        //////////////////////////////////////////此机型已读列表界面消息ID//////////////////////////////////////////
        public const int ClosedReadFreQuencyWindow   = 513;     //关闭此机型已读列表界面
        public const int ReadFreQuencyNext           = 514;     //此机型已读列表界面下一步
        public const int ReadFreQuencyPrevious       = 515;     //此机型已读列表界面上一步
        public const int EditTemplate                = 520;     //编辑参数模板
        public const int NewTemplate                 = 521;     //新建参数模板
        /// <summary>
        /// 528 follows 521, leaving 522 to 527 free. From here the IDs run 528 to 537 without gaps.
        /// </summary>
        public const int InitTemplateData            = 528;     //初始化参数模板数据
        public const int SelectedTemplateData        = 529;     //选中参数模板
        public const int StateChanged                = 530; //改变导航菜单状态
        public const int SendReadDeviceInfo          = 531; //发送读机器信息
        public const int CMessage                    = 532; //c++弹窗提示
        public const int InitTableParamRowsBatchAddingCountSettingViewModel = 533; //Init添加表参数批量添加参数个数设置视图
        public const int CancelTableParamRowsBatchAddingCountSettingViewModel = 534; //Cancel添加表参数批量添加参数个数设置视图
        public const int SaveTableParamRowsBatchAddingCountSettingViewModel = 535; //Save添加表参数批量添加参数个数设置视图
        public const int LinkRelationOccured         = 536; //联动关系发生
        public const int SendMessage                 = 537; //发送消息
        /// <summary>
        /// 544 follows 537, skipping 538 to 543.
        /// </summary>
        public const int ReadFrequencyShowLoadingWindow = 544; //读频率loading消息
        public const int ModelMumberSetting          = 545; //机型编号设置


        //////////////////////////////////////////参数任务信息界面消息ID//////////////////////////////////////////
        public const int ShowTaskInfoWindow          = 769;     //显示参数任务信息窗口
        /// <summary>
        /// The task-page IDs run 769 to 771 and then resume at 786.
        /// </summary>
        public const int ShowTaskInfoWindowMessage = 770; //显示参数任务信息提示窗口
        public const int ClosedTaskInfoWindow        = 771;     //关闭参数任务信息窗口
        public const int TaskStateChanged            = 786;     //任务状态改变
        public const int TaskCompleted               = 787;     //任务完成
        public const int InitFastProgramDevice       = 788;     //初始化
        public const int TaskInfoViewShowLoading     = 789;     //显示loading

        /// <summary>
        /// This is not the same message as ClosedCreateTemplateWindow (261). The names are close
        /// but the values differ, so sender and receiver must name the same constant.
        /// </summary>
        public const int CloseCreateTemplate         = 1025;    //编辑参数模板向导，窗口关闭
        public const int InitTemplateTree            = 1026;     //加载参数模板树
        public const int TemplateStep                = 1027;     //选中一个参数模板节点
        public const int RefreshTemplate             = 1028;     //刷新参数模板树
        public const int LoadTemplateData            = 1029;     //加载参数模板数据
        public const int TemplateEditor              = 1030;     //编辑参数模板节点
        public const int TemplateSave                = 1031; //保存参数模板节点
        public const int TemplateAdd                 = 1032;     //增删参数模板节点
        public const int NextToComplete              = 1033;     //下一步，完成按钮点击
        /// <summary>
        /// 1040 follows 1033, so 1034 to 1039 are free.
        /// </summary>
        public const int Program                     = 1040; //编程
        public const int BackToEditor                = 1041; //返回编辑
        public const int RefreshInfoList             = 1042; //编程进度刷新
        /// <summary>
        /// 1281 starts the next 256-wide block, which is used here for closing small dialogs.
        /// </summary>
        public const int CloseEditModelNumber        = 1281; //关闭机型编辑框
        public const int CloseConvertTemplate        = 1282; //关闭参数模板转换窗体
        /// <summary>
        /// This is the last ID of the 1281 block. FastProgramViewShowLoading after it is 0x6001,
        /// that is 24577, far above every other value.
        /// </summary>
        public const int CloseInputPwd               = 1283; //关闭输入密码的窗体

        //////////////////////////////////////////快速编程消息ID//////////////////////////////////////////
        public const int FastProgramViewShowLoading = 0x6001; //显示loading
    }
}
