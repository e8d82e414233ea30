namespace WELRITO.DataConvertService.ConvertResult
{
    /// <summary>
    /// Fail and Success are fixed at 0 and 1. The later codes count on from 2, so adding an entry
    /// in the middle renumbers the ones after it.
    /// </summary>
    public enum ConvertResultCode
    {
        Fail=0,
        Success=1,
         /// <summary>
        /// The file is empty
        /// </summary>
        NoData,
        /// <summary>
        /// 请查找模板是否有问题
        /// </summary>
        TemplateError,

        /// <summary>
        /// Some Params Cann't be found s
        /// </summary>
        CannotFoundParam,

        /// <summary>
        /// Block cannot be found,but we read some params
        /// </summary>
        CannotFoundTable
    }
}
