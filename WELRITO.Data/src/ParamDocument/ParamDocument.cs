namespace WELRITO.Data.ParamDocument
{
    /// <summary>
    /// Help texts for one parameter, in Chinese and English. The Lorbeno properties hold a separate
    /// variant of the description, notice and declaration texts.
    /// </summary>
    public class ParamDocument
    {
        public int ParamID { get; set; }

        public string ParamNameCN { get; set; }
        public string ParamNameEN { get; set; }

        public string DescriptionCN { get; set; }
        public string DescriptionEN { get; set; }

        public string NoticeCN { get; set; }
        public string NoticeEN { get; set; }

        public string DeclareCN { get; set; }
        public string DeclareEN { get; set; }

        public string DescriptionCNLorbeno { get; set; }
        public string DescriptionENLorbeno { get; set; }

        public string NoticeCNLorbeno { get; set; }
        public string NoticeENLorbeno { get; set; }

        public string DeclareCNLorbeno { get; set; }
        public string DeclareENLorbeno { get; set; }
    }
}
