/*
 * Splits a "Name(Id)" header into Name and the raw id text IDStr. IsTrue is set only when the text
 * yields exactly two parts, so "Speed" and "A(1)(2)" are both rejected.
 */
namespace WELRITO.Office
{
    using System;

    internal class ParamTitleInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// Parses IDStr directly, or drops its first character as a letter prefix: "-3" gives -3
        /// and "G5" gives 5. IDStr is null when IsTrue is false, so check IsTrue before reading ID.
        /// </summary>
        public int ID
        {
            get
            {
                int id = 0;
                if (int.TryParse(this.IDStr, out id))
                {
                    return id;
                }
                return int.Parse(this.IDStr.Substring(1, this.IDStr.Length - 1));
            }
        }

        public bool IsTrue { get; set; }

        public string IDStr { get; set; }

        internal static ParamTitleInfo ConvertParamTitleInfo(string txt)
        {
            ParamTitleInfo info = new ParamTitleInfo();
            string[] strArray = txt.Replace(")", "").Replace("(", "|").Split(new char[] { '|' });
            if (strArray.Length == 2)
            {
                info.Name = strArray[0].Trim();
                info.IDStr = strArray[1].Trim();
                info.IsTrue = true;
            }
            else
            {
                info.IsTrue = false;
            }
            return info;
        }
    }
}
