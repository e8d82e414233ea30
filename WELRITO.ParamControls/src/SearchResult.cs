/*
 * Bindable search result that pairs a searched Url with either a found ParamBase or a display
 * Name. LinkValue exposes the text from ToString, and the Url and paramBase setters raise its
 * change so that bindings refresh it.
 */
using WELRITO.Data.BusinessData;
using WELRITO.ParamControls.Extentions;
using GalaSoft.MvvmLight;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 一个Model中对象的查找结果
    /// </summary>
    public class SearchResult : ViewModelBase
    {
        string _url;
        ParamBase _paramBase;
        string _name;
        /// <summary>
        /// 通过查找的Name和查到的参数构造一个查询结果
        /// </summary>
        /// <param name="url">需要查找的Name</param>
        /// <param name="pb">查到的参数</param>
        public SearchResult(string url, ParamBase pb)
        {
            this.Url = url;
            this.paramBase = pb;
        }

        /// <summary>
        /// 通过字符串构造一个查询结果，用于Model显示文件名
        /// </summary>
        /// <param name="url"></param>
        /// <param name="name"></param>
        public SearchResult(string url, string name)
        {
            this.Url = url;
            this.Name = name;
        }

        /// <summary>
        /// Url alone leaves Name and paramBase null, so the link text is just Url.
        /// </summary>
        public SearchResult(string url )
        {
            this.Url = url;
        }
        /// <summary>
        /// 需要查找的Name
        /// </summary>
        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
                // Raises LinkValue rather than Url, because the displayed link text is computed
                // from Url.
                this.RaisePropertyChanged("LinkValue");
            }
        }

        /// <summary>
        /// 查到的参数
        /// </summary>
        public ParamBase paramBase
        {
            get
            {
                return _paramBase;
            }
            set
            {
                _paramBase = value;
                this.RaisePropertyChanged("LinkValue");
            }
        }

        /// <summary>
        /// 用于Model显示的参数
        /// </summary>
        public string Name // Model中用于显示的Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Name takes precedence over paramBase. Url "a" with Name "b" gives "a=====&gt;b"; with no
        /// Name and a parameter whose Alias is "c" it gives "a=====&gt;c"; with neither, it gives
        /// just "a".
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Name))
            {
                if (null == paramBase)
                {
                    return string.Format("{0}", Url);
                }
                return string.Format("{0}=====>{1}", Url, paramBase.Alias);
            }
            return string.Format("{0}=====>{1}", Url, Name);
        }

        public string LinkValue
        {
            get
            {
                // Computed on every read, so it changes on screen only when a setter raises
                // LinkValue.
                return ToString();
            }
        }
    }
}
