namespace CommonLibrary.Zip
{
    /// <summary>
    /// Zip结果
    /// </summary>
    public class ZipResult
    {
        /// <summary>
        /// 是否执行成功
        /// </summary>
        public bool Success { set; get; }
        /// <summary>
        /// Either a ZipMessage code or the full text of a caught exception.
        /// </summary>
        public string Msg { set; get; }
        /// <summary>
        /// Set only when unzipping.
        /// </summary>
        public string FileName { set; get; }
    }
}
