/*
 * Picks and runs the conversion checks and data pretreatments that apply to a file. The
 * constructor fills two pools: concrete classes found by reflection, followed by checkers and
 * pretreatmenters built from the two configuration helpers. For each file the pools are filtered
 * by generation type, by each of the file's data types and by version range, and the result is
 * cached under the file's uid. CheckSupportConvert passes only if every selected checker passes.
 * DataPretreatment runs the selected pretreatments in pool order on the file, together with the
 * template.
 */
namespace WELRITO.FileDataPretreatmentService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using WELRITO.Data.BusinessData;
    using WELRITO.FileDataDefine;

    public class FileDataPretreatmentServer : InstanceBase<FileDataPretreatmentServer>
    {
        #region 转换检查相关数据

        private List<SupportConvertCheckBase> _convertCheckers = new List<SupportConvertCheckBase>();

        private List<PretreatmentBase> _pretreatmenters = new List<PretreatmentBase>();

        /// <summary>
        /// The selections are cached by file uid, and once a uid is stored its list is returned
        /// without filtering again.
        /// </summary>
        private Dictionary<string, List<SupportConvertCheckBase>> _checkerDic = new Dictionary<string, List<SupportConvertCheckBase>>();

        private Dictionary<string, List<PretreatmentBase>> _pretreatmenterDic = new Dictionary<string, List<PretreatmentBase>>();

        #endregion

        /// <summary>
        /// Reflected types are loaded first, so they come before the configured ones in each pool
        /// and in every selection.
        /// </summary>
        public FileDataPretreatmentServer()
        {
            this.LoadPretreatmenters();

            this.LoadCheckers();

            this.LoadConfigPretreatmenters();
        }

        private void LoadPretreatmenters()
        {
            var callingAssembly = Assembly.GetCallingAssembly();
            var pretreatmentTypes = callingAssembly.GetTypes().Where(x => x.IsSubclassOf(typeof(SupportConvertCheckBase)));
            foreach (var pretreatmentType in pretreatmentTypes)
            {
                if (pretreatmentType.IsAbstract) continue;
                // Only non-abstract types with a public parameterless constructor are created.
                // ConfigConvertChecker needs an item, so LoadCheckers adds it instead.
                if (!pretreatmentType.GetConstructors().Any(p => !p.GetParameters().Any())) continue;

                var instance = Activator.CreateInstance(pretreatmentType) as SupportConvertCheckBase;
                // A reflected checker is kept only if its own constructor set StartVersion, which
                // selection compares against.
                if (instance != null && !string.IsNullOrEmpty(instance.StartVersion))
                {
                    this._convertCheckers.Add(instance);
                }
            }

            pretreatmentTypes = callingAssembly.GetTypes().Where(x => x.IsSubclassOf(typeof(PretreatmentBase)));
            foreach (var pretreatmentType in pretreatmentTypes)
            {
                if (pretreatmentType.IsAbstract) continue;
                if (!pretreatmentType.GetConstructors().Any(p => !p.GetParameters().Any())) continue;

                var instance = Activator.CreateInstance(pretreatmentType) as PretreatmentBase;
                if (instance != null)
                {
                    this._pretreatmenters.Add(instance);
                }
            }
        }

        private void LoadCheckers()
        {
            foreach (ConfigConvertCheckItem convertCheckItem in ConvertCheckConfigHelper.Instance.ConvertCheckItems)
            {
                ConfigConvertChecker checker = new ConfigConvertChecker(convertCheckItem);
                this._convertCheckers.Add(checker);
            }
        }

        private void LoadConfigPretreatmenters()
        {
            foreach (Pretreatmenter convertCheckItem in PretreatmentConfigHelper.Instance.Pretreatmenters)
            {
                ConfigPretreatmenter checker = new ConfigPretreatmenter(convertCheckItem);
                this._pretreatmenters.Add(checker);
            }
        }

        /// <summary>
        /// A file with no selected checkers passes.
        /// </summary>
        public bool CheckSupportConvert(FileData fileData)
        {
            if (fileData == null) return false;

            List<SupportConvertCheckBase> checkers = this.GetCheckers(fileData.FileInformation);
            foreach (SupportConvertCheckBase convertChecker in checkers)
            {
                if (!convertChecker.CheckSupportConvert(fileData)) return false;
            }
            return true;
        }

        public void DataPretreatment(FileData fileData, TemplateBase template)
        {
            if (fileData == null) return;

            List<PretreatmentBase> pretreatmentBases = this.GetPretreatmenters(fileData.FileInformation);
            foreach (PretreatmentBase pretreatmentBase in pretreatmentBases)
            {
                pretreatmentBase.Pretreatment(fileData, template);
            }
        }

        private List<SupportConvertCheckBase> GetCheckers(FileInformation fileInformation)
        {
            string uid = fileInformation.GetUid();
            if (this._checkerDic.ContainsKey(uid)) return this._checkerDic[uid];

            List<SupportConvertCheckBase> checkers = new List<SupportConvertCheckBase>();
            // The list is cached before it is filled; a data type with no checker empties it.
            this._checkerDic.Add(uid, checkers);

            var tempCheckers = this._convertCheckers.Where(p => p.GenerationType == fileInformation.GenerationType);
            foreach (FileDataType dataType in fileInformation.DataTypes)
            {
                var checker =
                    tempCheckers.
                        Where(
                            p =>
                            p.DataType == dataType && fileInformation.IsMatchedVersion(p.StartVersion) &&
                            !(FileInformation.CompareVersion(fileInformation.Version, p.StartVersion) < 0)).Where(
                                        p =>
                                        string.IsNullOrEmpty(p.EndVersion) || !(FileInformation.CompareVersion(fileInformation.Version, p.EndVersion) > 0));
                // If any data type has no checker, the cached list is emptied and returned, so the
                // file passes on this and later calls.
                if (!checker.Any())
                {
                    checkers.Clear();
                    return checkers;
                }

                checkers.AddRange(checker);
            }

            return checkers;
        }

        /// <summary>
        /// Like GetCheckers, it caches the list under the uid before filling it.
        /// </summary>
        private List<PretreatmentBase> GetPretreatmenters(FileInformation fileInformation)
        {
            string uid = fileInformation.GetUid();
            if (this._pretreatmenterDic.ContainsKey(uid)) return this._pretreatmenterDic[uid];

            List<PretreatmentBase> pretreatmentBases = new List<PretreatmentBase>();
            this._pretreatmenterDic.Add(uid, pretreatmentBases);

            var tempPretreatmenters = this._pretreatmenters.Where(p => p.GenerationType == fileInformation.GenerationType);
            foreach (FileDataType dataType in fileInformation.DataTypes)
            {
                var pretreatmentBase =
                    tempPretreatmenters.
                        Where(
                            p =>
                            p.DataType == dataType && fileInformation.IsMatchedVersion(p.StartVersion) &&
                            !(FileInformation.CompareVersion(fileInformation.Version, p.StartVersion) < 0)).Where(
                                        p =>
                                        string.IsNullOrEmpty(p.EndVersion) || !(FileInformation.CompareVersion(fileInformation.Version, p.EndVersion) > 0));
                // Unlike GetCheckers, a data type with no pretreatment is skipped, and the
                // pretreatments found for the other data types still apply.
                if (!pretreatmentBase.Any()) continue;

                pretreatmentBases.AddRange(pretreatmentBase);
            }

            return pretreatmentBases;
        }

        /// <summary>
        /// Versions compare part by part, numerically where both parts are numbers (a leading V
        /// aside, as in "V2.0.09.000").
        /// </summary>
    }
}
