/*
 * Keeps a language name, a list of candidate file paths and a current path chosen from them.
 * SetFilePath picks the current path by substring patterns and reports failure instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ParamTemplateBiz.Helpers
{
    public class component
    {
        /// <summary>
        /// 语言名称
        /// </summary>
        public string LanguageName { get; set; }
        /// <summary>
        /// 当前路径
        /// </summary>
        public string CurPath { get; set; }
        /// <summary>
        /// 文件列表
        /// </summary>
        public List<string> FilePaths { get; set; }

        public component(string languageName, string curPath, List<string> filePaths)
        {
            LanguageName = languageName;
            CurPath = curPath;
            FilePaths = filePaths;
        }


        /// <summary>
        /// 设置文件路径
        /// </summary>
        public bool SetFilePath(params string[] patterns)
        {
            try
            {
                // Picks the first path that contains every pattern, using case-sensitive substring
                // matching; with no patterns it picks the first path. Example: with patterns "en"
                // and "menu", the path "ui/en/menu.xml" matches but "ui/en/help.xml" does not. No
                // match, an empty list or a null list throws inside First or Where; the exception
                // is caught, false is returned and CurPath keeps its old value.
                CurPath = FilePaths.Where(filePath =>
                {
                    return patterns.All(pattern => filePath.Contains(pattern));
                }).ToList().First();
                return true;
            }
            catch
            {
                return false;
            }
        }


    }
}
