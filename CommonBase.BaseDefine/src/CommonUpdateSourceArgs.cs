/*
 * Wraps an update source and its argument object as EventArgs; Source starts at None until a
 * caller sets it.
 */
using System;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 通用的源参数,用于设置器通知出去时的参数
    /// </summary>
    public class CommonUpdateSourceArgs:EventArgs
    {
        public UpdateSource Source { get; set; }
        public BaseSourceArgs Args { get; set; }
        public CommonUpdateSourceArgs()
        {
            Source = UpdateSource.None;
        }
    }
}
