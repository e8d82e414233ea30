/*
 * Maps a device language value and a package version to the path of a font or fixed-string
 * language package, and sets a template's language parameters from the newest font package.
 * Initial, run by the singleton getter, scans the FontPackage and FixedStringPackage folders under
 * the application directory into per-version language lists and component lists, then picks the
 * newest font version and caches its languages. GetLangPkgFilePath reads those component lists and
 * falls back to a disk scan for versions that were not loaded. Both SetLanguages overloads turn
 * the cached language names into parameter ids and switch the parameters of block 598 on or off.
 */
using DotNet.Language;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WELRITO.ParamTemplateBiz.Helpers
{
    public class ComponentHelper
    {
        #region 实现单例模式
        /// <summary>
        /// Guards creation and first initialization of the single instance in Instance.
        /// </summary>
        private static readonly object _lock = new object();
        private static ComponentHelper _instance;
        private ComponentHelper()
        {
            // Values are folder names joined to the package root. A package type missing from this
            // map makes GetLangPkgFile return empty, and LoadLangPkgResource indexes it directly.
            LangPkgFileName = new Dictionary<LangPkgType, string>()
            {

                {LangPkgType.Font,"FontPackage" },
                {LangPkgType.FixedString,"FixedStringPackage" }
            };
            // Keys are device language register values and values are matched as substrings of
            // package paths. A duplicate key throws while the singleton is built; a repeated
            // value is allowed.
            FontLangName = new Dictionary<int, string>()
            {
                { 1041, "jaJP" },
                { 1028, "zhCH" },
                { 1042, "koKR" },
                { 1049, "ruRU" },
                { 1055, "trTR" },
                { 1025, "arSA" },
                { 1057, "idID" },
                { 2058, "esMX" },
                { 1046, "ptBR" },
                { 1031, "deDE" },
                { 1043, "nlNL" },
                { 1036, "frFR" },
                { 1045, "plPL" },
                { 1029, "csCZ" },
                { 1032, "elGR" },
                { 2070, "ptPT" },
                { 1040, "itIT" },
                { 1038, "huHU" },
                { 1034, "esES" },
                { 1048, "roRO" },
                { 1065, "faIR" },
                { 1054, "thTH" },
                { 1044, "noNO" },
                { 1053, "svSE" },
                { 1087, "kkKZ" },
                { 1118, "amET" },
                { 1037, "heIL" },
                { 1060, "slSI" },
                { 1062, "lvLV" },
                { 1063, "ltLT" },
                { 3081, "enAU" },
                { 1026, "bgBG" },
                { 1050, "hrHR" },
                { 1035, "fiFI" },
                { 3098, "srRS" },
                { 2052, "zhCN" },
                { 1056, "urPK" }
            };
            // Maps four-character package language tags to parameter ids in block 598.
            // SetLanguages switches on the parameters whose ids come from the newest languages,
            // and a tag missing here maps to -1, which switches nothing on.
            LangName_ParamId = new Dictionary<string, int>
            {
                { "zhCH",1020},
                { "deDE",1021},
                { "enUS",1022},
                { "esES",1023},
                {"frFR",1024 },
                {"itIT",1025},
                {"plPL",1026},
                {"ruRU",1027 },
                {"trTR",1028 },
                {"zhCN",1029 },
                {"ptPT",1030 },
                {"koKR",1031 },
                {"elGR",1032 },
                {"faIR",1033 },
                {"arAR",1034},
                {"thTH",1035 },
                {"jaJP",1036 },
                {"nbNO",1037},
                {"svSE",1038},
                {"kkKZ",1039 },
                {"idID",4346},//1066,0X10A
                {"amET",4547},//1083,0X10B
                {"heIL",4548},//1080,0X10C
                {"huHU",4958 },//1086
                {"csCZ",4960},//1079,0x10D
                {"slSI",1040 },//1060
                {"nlNL",5155 },//1043,0x10E
                {"lvLV",5156},//1062,0x10F
                {"roMD",5157},//1048,0x110
                {"ltLT",5158},//1063,0X111
                {"roRO",5159 },//1048
                {"enAU",6044},//3081
                {"esMX",7190 },//2058
                {"ptBR",7191 },//1046
                {"viVN",7201}//1066
            };
            // Starts empty so GetLatestLangIds recomputes it until Initial or that method fills
            // it.
            LatestLangIds = new List<string>();
            // Parameters with these ids are skipped by SetLanguages and keep whatever value they
            // had.
            NotLanguagePbIds = new HashSet<int>() { 1170,6901};//1170,Show_in_Language_List 6901 : CO-Color / TP-Polarity
        }
        /// <summary>
        /// Creation and the first Initial run under the lock with a second null check. After
        /// Initial has run, the four dictionaries are non-null even if it failed, because
        /// LoadLangPkgResource assigns them before reading any folder. A failure is therefore
        /// logged and not retried here, and the instance is returned either way.
        /// </summary>
        public static ComponentHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            _instance = new ComponentHelper();

                        if(_instance.FixedStringVer_components==null ||
                            _instance.FixedStringVer_Languages == null ||
                            _instance.FontVer_components == null ||
                            _instance.FontVer_Languages == null)
                        {
                            // Initialization reads the DeviceLanguagePackages folder, the same
                            // root that GetLangPkgFile uses for its disk fallback.
                            var init = _instance.Initial("DeviceLanguagePackages");
                            if (!init)
                                LogBuilder.Logger.Error(@"ComponentHelper Instance Initial failed");
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion
        private Dictionary<LangPkgType, string> LangPkgFileName;
        /// <summary>
        /// 设备字体与语言ID的映射
        /// </summary>
        public Dictionary<int, string> FontLangName;
        /// <summary>
        /// 语言名称与RCDB中的paramId的对应关系
        /// </summary>
        /// <remarks>RCDB包含的所有，不是设备支持的语言列表。用于设置语言包版本大于1.1.01.001的templatemodel</remarks>
        private Dictionary<string, int> LangName_ParamId;
        /// <summary>
        /// 所有字体语言包版本和语言的对应关系
        /// </summary>
        public Dictionary<string, List<string>> FontVer_Languages;
        /// <summary>
        /// Keyed by version folder name. Each list holds one component per language folder, or a
        /// single component for font versions up to V1.1.02.002.
        /// </summary>
        public Dictionary<string, List<component>> FontVer_components;
        /// <summary>
        /// Four-character tags of the language folders per version, with enUS appended whenever no
        /// folder yields it.
        /// </summary>
        public Dictionary<string, List<string>> FixedStringVer_Languages;
        public Dictionary<string, List<component>> FixedStringVer_components;

        /// <summary>
        /// 语言包最新版本对应的语言
        /// </summary>
        List<string> LatestLangIds;
        /// <summary>
        /// 非参数语言设置项（DE Block属性=Show_In_Language_List）
        /// </summary>
        HashSet<int> NotLanguagePbIds;

        public string GetLangPkgFilePath(string langId, string version, LangPkgType pkgType)
        {
            if (string.IsNullOrEmpty(langId) || string.IsNullOrEmpty(version))
                return string.Empty;

            string langName = GetPackageLangId(langId);
            if (string.IsNullOrEmpty(langName))
                return string.Empty;

            if (pkgType == LangPkgType.Font)
            {
                if (!FontVer_components.ContainsKey(version))
                    return GetLangPkgFile(langId, version, pkgType);
                else
                {
                    var target = (string.Compare(version, "V1.1.02.002") <= 0) ? FontVer_components[version].FirstOrDefault()
                        : FontVer_components[version].FirstOrDefault(cp => cp.CurPath.Contains(langName));
                    if (target != null)
                        return target.CurPath;
                }
            }
            else if (pkgType == LangPkgType.FixedString)
            {
                if (!FixedStringVer_components.ContainsKey(version))
                    return GetLangPkgFile(langId, version, pkgType);
                else
                {
                    //遍历该字体代表的主机语言包
                    var targetLang = FixedStringVer_components[version].FirstOrDefault(cp => cp.CurPath.Contains(langName));
                    if (targetLang != null)
                        return targetLang.CurPath;
                }
            }

            // Reached when the version is loaded but no component path contains the language tag,
            // or when pkgType is neither package type.
            return string.Empty;
        }
        /// <summary>
        /// 根据字体语言包版本选择语言包
        /// </summary>
        /// <param name="langId">RCDB LanguageSetting 参数值</param>
        /// <param name="version"></param>
        /// <returns>字体语言包路径</returns>
        private string GetLangPkgFile(string langId, string version, LangPkgType langPkgType)
        {
            // Disk fallback that lists every .bin file under
            // <base>\DeviceLanguagePackages\<package folder>\<version>\, always under that root
            // whatever DirName Initial was given. The version folder must exist, or
            // Directory.GetFiles throws.
            if (LangPkgFileName.ContainsKey(langPkgType) && !string.IsNullOrEmpty(langId) && !string.IsNullOrEmpty(version))
            {
                string currentPath = AppDomain.CurrentDomain.BaseDirectory;
                string deviceLanguagePackagesPath = Path.Combine(currentPath, "DeviceLanguagePackages\\" + LangPkgFileName[langPkgType] + "\\" + version + "\\");
                // Removing the root prefix leaves relative paths, so the language tag is matched
                // only against the part below the version folder.
                var packageNames = Directory.GetFiles(deviceLanguagePackagesPath, "*.bin", SearchOption.AllDirectories).Select(f => f.Replace(deviceLanguagePackagesPath, ""));
                string packageLangFile = string.Empty;
                if (packageNames == null || packageNames.Count() == 0)
                {
                    return string.Empty;
                }
                else
                {
                    string targetFile = string.Empty;
                    //显示改为需要通过文件夹确认语言、
                    if ((langPkgType == LangPkgType.Font) && (string.Compare(version, "V1.1.02.002") <= 0))//越小越先
                    {
                        // Old font versions have one package for all languages, so the first file
                        // the enumeration yields is used.
                        targetFile = packageNames.FirstOrDefault();
                    }
                    else
                    {
                        string packageLangNum = GetPackageLangId(langId);
                        // Takes the first relative path that contains the tag, e.g. "zhCN" for
                        // langId "2052", and the result is joined back to the root below.
                        targetFile = packageNames.FirstOrDefault(f => f.Contains(packageLangNum));
                    }
                    if (string.IsNullOrEmpty(targetFile))
                    {
                        return string.Empty;
                    }
                    else
                        return Path.Combine(deviceLanguagePackagesPath, targetFile);
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// 根据设备语言寄存器代表的语言，获取对应的语言包名称
        /// </summary>
        /// <param name="langId"></param>
        /// <returns></returns>
        private string GetPackageLangId(string langId)
        {
            string packageLangNum = string.Empty;
            // Throws FormatException for non-numeric text and OverflowException for values outside
            // the int range. Both callers pass only non-empty values.
            int langNum = Convert.ToInt32(langId);
            // A missing key gives an empty result plus a warning, and callers treat that as no
            // package. Example: "1028" gives "zhCH" and "2052" gives "zhCN".
            if (FontLangName.ContainsKey(langNum))
            {
                packageLangNum = FontLangName[langNum];
            }
            else
                LogBuilder.Logger.Warn("GlobalHelper.FontLangName don't contain" + langId);
            return packageLangNum;
        }

        /// <summary>
        /// Holds the folder name chosen as newest by Initial or GetLatestLangIds, or null when no
        /// version folder exists.
        /// </summary>
        string LatestFontVersion { get; set; }
        /// <summary>
        /// 设置语言列表及对应关系
        /// </summary>
        /// <returns></returns>
        public bool Initial(string DirName)
        {
            try
            {
                // Fills all four dictionaries before the latest version is looked up. A load
                // failure returns false without touching LatestLangIds.
                if (!LoadLangComponets(DirName))
                    return false;

                //v1.1.02.002之后字体与字体语言包分开显示
                LatestFontVersion = GetLangPkgLatestVersion(DirName, LangPkgType.Font);
                // LatestLangIds becomes the same list object stored in FontVer_Languages. A null
                // LatestFontVersion makes ContainsKey throw, and the catch below turns that into
                // false.
                if (FontVer_Languages.ContainsKey(LatestFontVersion))
                    LatestLangIds = FontVer_Languages[LatestFontVersion];
                else
                {
                    LogBuilder.Logger.Error("ComponentHelper.cs Func:Initial FontVer_Languages don't containKey LatestFontVersion");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("ComponentHelper.cs Func:Initial Error:" + ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 读取语言包资源文件夹
        /// </summary>
        /// <param name="fontVersion_LangPkgs"></param>
        /// <returns></returns>
        private bool LoadLangPkgResource(string DirName, out Dictionary<string, List<string>> fontVersion_LangPkgs, out Dictionary<string, List<component>> fontVer_components,
            out Dictionary<string, List<string>> FixedStringVersion_LangPkgs, out Dictionary<string, List<component>> FixedStringVer_components)
        {
            // Called from LoadLangComponets, these out parameters are the helper's own fields.
            // They are replaced by empty dictionaries here, before any folder is read, so a
            // failure later leaves them partly filled.
            fontVersion_LangPkgs = new Dictionary<string, List<string>>();
            fontVer_components = new Dictionary<string, List<component>>();
            FixedStringVersion_LangPkgs = new Dictionary<string, List<string>>();
            FixedStringVer_components = new Dictionary<string, List<component>>();

            var path = AppDomain.CurrentDomain.BaseDirectory;
            try
            {
                //font----------------------------------------
                //创建语言包关系字典
                string langPkgPath = Path.Combine(path, DirName, LangPkgFileName[LangPkgType.Font]);
                if (!Directory.Exists(langPkgPath))
                    return false;
                // Select is lazy, so the S35 subfolders are listed inside the foreach below, and
                // any error there is caught by this try.
                var p = Directory.GetDirectories(langPkgPath).Select(VerFilePath =>
                {
                    string version = new DirectoryInfo(VerFilePath).Name;
                    VerFilePath = Path.Combine(VerFilePath, "S35");
                    //根据版本组织语言包
                    List<string> langpkgpaths = new List<string>() { VerFilePath };
                    if (version.CompareTo("V1.1.02.002") > 0)//字体下构建主机语言文件夹
                        langpkgpaths = Directory.GetDirectories(VerFilePath).ToList();
                    return new { Version = version, LanguagePackages = langpkgpaths };
                });

                foreach (var vl in p)
                {
                    //总体复制
                    List<string> langIds = new List<string>() { "zhCN", "enUS" };//first zhCN,enUS如不符合要求可调整默认值zhCN
                    if (vl.Version.CompareTo("V1.1.02.002") > 0)
                        langIds = vl.LanguagePackages.Select(langpkgPath =>//GetFileName（）为空如结尾是反斜杠
                        {
                            // The tag is the first four characters of the folder name, e.g. a
                            // folder starting with jaJP gives "jaJP". Names shorter than four
                            // characters are kept whole.
                            string langpkg = Path.GetFileName(langpkgPath);
                            if (langpkg != null && langpkg.Length >= 4)
                                langpkg = langpkg.Substring(0, 4);
                            return langpkg;
                        }).ToList();
                    // enUS is appended when no folder yields it, so every font version lists it.
                    if (!langIds.Contains("enUS"))
                        langIds.Add("enUS");

                    //每个语言只有一个包
                    string defaultPath = Directory.GetFiles(vl.LanguagePackages.FirstOrDefault(), "*.bin", SearchOption.AllDirectories).FirstOrDefault();
                    // Old versions get one component tagged zhCN, which GetLangPkgFilePath returns
                    // for every language.
                    List<component> components = new List<component>() { new component("zhCN", defaultPath, new List<string>() { defaultPath }) };
                    if (vl.Version.CompareTo("V1.1.02.002") > 0)
                    {
                        // Builds one component per language folder from its tag, its first .bin
                        // file and all its .bin files. A folder without any .bin file gives a null
                        // first file.
                        components = vl.LanguagePackages.Select(langpkgPath=> {
                            string langpkg = new DirectoryInfo(langpkgPath).Name;
                            if (langpkg != null && langpkg.Length >= 4)
                                langpkg = langpkg.Substring(0, 4);
                            var files = Directory.GetFiles(langpkgPath, "*.bin", SearchOption.AllDirectories).ToList();
                            return new component(langpkg, files.FirstOrDefault(), files);
                        }).ToList();
                    }
                    // A repeated version overwrites the earlier entry instead of throwing.
                    if (!fontVersion_LangPkgs.ContainsKey(vl.Version)) fontVersion_LangPkgs.Add(vl.Version, langIds);
                    else fontVersion_LangPkgs[vl.Version] = langIds;//coverd
                    if (!fontVer_components.ContainsKey(vl.Version))fontVer_components.Add(vl.Version, components);
                    else fontVer_components[vl.Version] = components;//coverd
                }
                //-------------------------------------------
                //FixedString-------------------------------
                string hostLanguageVerPath = Path.Combine(path, DirName, LangPkgFileName[LangPkgType.FixedString]);
                if (!Directory.Exists(hostLanguageVerPath))
                    return false;
                //主机语言目录
                var q = Directory.GetDirectories(hostLanguageVerPath).Select(VerFilePath =>
                {
                    return new { Version = new DirectoryInfo(VerFilePath).Name, LanguagePackages = Directory.GetDirectories(VerFilePath).ToList() };
                });

                foreach (var vl in q)
                {
                    //总体复制
                    List<string> langIds = vl.LanguagePackages.Select(langpkgPath =>
                    {
                        string langpkg = Path.GetFileName(langpkgPath);
                        if (langpkg != null && langpkg.Length >= 4)
                            langpkg = langpkg.Substring(0, 4);
                        return langpkg;
                    }).ToList();
                    if (!langIds.Contains("enUS"))
                        langIds.Add("enUS");

                    //每个语言只有一个包
                    List<component> components = vl.LanguagePackages.Select(langpkgPath =>
                    {
                        string langpkg = new DirectoryInfo(langpkgPath).Name;
                        if (langpkg != null && langpkg.Length >= 4)
                            langpkg = langpkg.Substring(0, 4);
                        var files = Directory.GetFiles(langpkgPath, "*.bin", SearchOption.AllDirectories).ToList();
                        return new component(langpkg, files.FirstOrDefault(), files);
                    }).ToList();
                    if (!FixedStringVersion_LangPkgs.ContainsKey(vl.Version)) FixedStringVersion_LangPkgs.Add(vl.Version, langIds);
                    else FixedStringVersion_LangPkgs[vl.Version] = langIds;
                    if (!FixedStringVer_components.ContainsKey(vl.Version)) FixedStringVer_components.Add(vl.Version, components);
                    else FixedStringVer_components[vl.Version] = components;
                }
                //---------------------------------------------
            }
            catch (Exception ex)
            {
                // Any I/O or argument exception ends the load with false, and entries added before
                // it stay in the dictionaries.
                LogBuilder.Logger.Error("ReadWriteFileHelper func:LoadLangPkgResource exception:" + ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reloads the four dictionaries from the given folder but does not refresh
        /// LatestFontVersion or LatestLangIds.
        /// </summary>
        public bool LoadLangComponets(string DirName)
        {
            return LoadLangPkgResource(DirName, out FontVer_Languages, out FontVer_components,out FixedStringVer_Languages, out FixedStringVer_components);
        }
        /// <summary>
        /// 获取最新版本的语言包
        /// </summary>
        /// <returns></returns>
        public string GetLangPkgLatestVersion(string DirName,LangPkgType pkgType)
        {
            // Returns the newest version folder name under <base>\<DirName>\<package folder>, or
            // null when there is none. A missing package folder makes GetDirectories throw.
            string path = AppDomain.CurrentDomain.BaseDirectory;
            string langPkgPath = Path.Combine(path, DirName, LangPkgFileName[pkgType]);
            var verFiles = Directory.GetDirectories(langPkgPath).Select(VerFilePath =>
            {
                return new DirectoryInfo(VerFilePath).Name;
            }).ToList();
            verFiles.Sort();//按照字符排序将大版本号版本排序在前
            verFiles.Sort((a, b) =>
              {
                  int[] aNums = a.Substring(1).Split('.').Select(int.Parse).ToArray();
                  int[] bNums = b.Substring(1).Split('.').Select(int.Parse).ToArray();
                  for (int i = 0; i < Math.Max(aNums.Length, bNums.Length); i++)
                  {
                      if (i < aNums.Length && i < bNums.Length)
                      {
                          if (aNums[i] > bNums[i])
                              return -1;
                          else if (aNums[i] < bNums[i])
                              return 1;
                      }
                      else
                      {
                          if (i < aNums.Length)
                          {
                              return 1;
                          }

                          return -1;
                      }
                  }

                  return 0;
              });
            return verFiles.FirstOrDefault();
        }
        /// <summary>
        /// 获取最新版本语言包支持的语言
        /// </summary>
        /// <returns></returns>
        public List<string> GetLatestLangIds(string DirName)
        {
            // Recomputes only when the cache is null or empty. Otherwise the list chosen earlier
            // is returned even if newer version folders have appeared since.
            if (LatestLangIds == null || !LatestLangIds.Any())
            {
                LatestFontVersion = GetLangPkgLatestVersion(DirName, LangPkgType.Font);
                if (FontVer_Languages.ContainsKey(LatestFontVersion))
                    LatestLangIds = FontVer_Languages[LatestFontVersion];
                else
                {
                    LogBuilder.Logger.Error("ComponentHelper.cs Func:GetLatestLangIds FontVer_Languages don't containKey LatestFontVersion");
                    // Null tells both SetLanguages overloads to leave the template unchanged.
                    return null;
                }
            }
            return LatestLangIds;
        }
        /// <summary>
        /// 基于最新版本字体语言包设置公用LanguageSetting
        /// </summary>
        /// <param name="templateModel"></param>
        public void SetLanguages(string DirName,TemplateModel templateModel)
        {
            // Works on the TemplateBase from ToTemplateBase and assigns its ParamStores back to
            // templateModel at the end. Any early return leaves templateModel untouched.
            TemplateBase templateBase = templateModel.ToTemplateBase();
            var langIds = GetLatestLangIds(DirName);
            if (langIds == null || templateBase==null)
            {
               return;
            }
            // If FindBlockData finds no block with this id, it returns null and nothing is
            // changed.
            int LanguageSettingDEID = 598;
            BlockData languageSettingbd = BlockDataFactory.Instance.FindBlockData(LanguageSettingDEID, templateBase,false);
            if (languageSettingbd == null)
            {
                return;
            }
            // Unknown names map to -1. Select is lazy, so this mapping runs again for every
            // parameter that Contains checks below.
            var languageParameIDs = langIds.Select(langName =>
            {
                int pId = -1;
                if (LangName_ParamId.ContainsKey(langName))
                {
                    pId = LangName_ParamId[langName];
                }
                return pId;
            });
            // Example: newest languages jaJP and enUS give ids 1036 and 1022. Those parameters and
            // 7191 get "1", 1170 and 6901 keep their values, and every other parameter gets "0".
            foreach (var pb in languageSettingbd.Params)
            {
                if (NotLanguagePbIds.Contains(pb.Id))
                    continue;
                if (languageParameIDs.Contains(pb.Id) || pb.Id == 7191)//验证中文中文简体特殊，有color和mono的区分
                    pb.Value = "1";
                else
                    pb.Value = "0";
            }
            // Assigns the edited stores back so that templateModel carries the new values.
            templateModel.ParamStores = templateBase.ParamStores;
        }
        /// <summary>
        /// NewTemplate中根据最新的语言包支持的语言修改模板
        /// </summary>
        /// <param name="template"></param>
        public void SetLanguages(string DirName, TemplateBase template)
        {
            // Applies the same rules as the TemplateModel overload, but edits template in place
            // and copies nothing back.
            var langIds = GetLatestLangIds(DirName);
            if(langIds==null||template==null)
            {
                return;
            }
            int LanguageSettingDEID = 598;
            BlockData languageSettingbd = BlockDataFactory.Instance.FindBlockData(LanguageSettingDEID, template,false);
            if (languageSettingbd == null)
            {
                return;
            }
            // The warning is logged each time this lazy sequence is enumerated, so it appears once
            // per checked parameter for each unmapped name.
            var languageParameIDs = langIds.Select(langName =>
            {
                int pId = -1;
                if (LangName_ParamId.ContainsKey(langName))
                {
                    pId = LangName_ParamId[langName];
                }
                else
                    LogBuilder.Logger.Warn("RCDB don't contain LanguageParame :" + langName);
                return pId;
            });
            foreach (var pb in languageSettingbd.Params)
            {
                if (NotLanguagePbIds.Contains(pb.Id))
                    continue;
                if (languageParameIDs.Contains(pb.Id) || pb.Id == 7191)//验证中文中文简体特殊，有color和mono的区分
                    pb.Value = "1";
                else
                    pb.Value = "0";
            }
        }
    }
}
