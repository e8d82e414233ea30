using System;
using System.Collections.Concurrent;

namespace DBService.Services
{
    /// <summary>
    /// 加载结果
    /// </summary>
    public class LoadResult
    {
        /// <summary>
        /// 加载是否成功
        /// </summary>
        public bool IsLoadSuccess { get; set; }
        /// <summary>
        /// 异常详情
        /// </summary>
        public ConcurrentBag<Exception> ExceptionDetails { get; set; }

        /// <summary>
        /// 加载结果构造函数
        /// </summary>
        public LoadResult()
        {
            // Starts as a success with an empty bag. A ConcurrentBag lets several loaders add
            // exceptions at the same time.
            IsLoadSuccess = true;
            ExceptionDetails = new ConcurrentBag<Exception>();
        }
    }
}
