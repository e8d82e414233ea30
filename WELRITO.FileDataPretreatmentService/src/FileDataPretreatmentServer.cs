/*
 * Gathers converter checks and pretreatment steps, then serves them per file. CheckSupportConvert
 * runs the checks, and DataPretreatment runs the steps that apply to a file's generation type,
 * data types and version. The constructor fills two pools: parameterless subclasses found by
 * reflection, and items from the two XML-driven config helpers. Lookups filter those pools and
 * cache the result by the file information's uid. The pools are filled only in the constructor, so
 * a cached uid keeps its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;
using System.Reflection;

namespace WELRITO.FileDataPretreatmentService
{
    public class FileDataPretreatmentServer : InstanceBase<FileDataPretreatmentServer>
    {
        private List<SupportConvertCheckBase> _convertCheckers = new List<SupportConvertCheckBase>();
        private List<PretreatmentBase> _pretreatmenters = new List<PretreatmentBase>();
        /// <summary>
        /// The list is stored in the cache before it is filled, and the same list object is
        /// returned on every later call for that uid.
        /// </summary>
        private Dictionary<string, List<SupportConvertCheckBase>> _checkerDic = new Dictionary<string, List<SupportConvertCheckBase>>();
        private Dictionary<string, List<PretreatmentBase>> _pretreatmenterDic = new Dictionary<string, List<PretreatmentBase>>();

        public FileDataPretreatmentServer()
        {
            LoadPretreatmenters();
            LoadCheckers();
            LoadConfigPretreatmenters();
        }

        private void LoadPretreatmenters()
        {
            var assembly = Assembly.GetCallingAssembly();
            foreach (var type in assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(SupportConvertCheckBase))))
            {
                if (type.IsAbstract)
                {
                    continue;
                }

                // Only classes with a parameterless constructor are created here, so
                // ConfigConvertChecker, whose constructor takes a config item, is added by
                // LoadCheckers instead.
                if (type.GetConstructors().Any(p => !p.GetParameters().Any()))
                {
                    var convertChecker = Activator.CreateInstance(type) as SupportConvertCheckBase;
                    // Reflected checkers without a start version are dropped; the pretreatment
                    // steps below have no such filter.
                    if (convertChecker != null && !string.IsNullOrEmpty(convertChecker.StartVersion))
                    {
                        _convertCheckers.Add(convertChecker);
                    }
                }
            }

            foreach (var type in assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(PretreatmentBase))))
            {
                if (type.IsAbstract)
                {
                    continue;
                }

                if (type.GetConstructors().Any(p => !p.GetParameters().Any()))
                {
                    var pretreatmenter = Activator.CreateInstance(type) as PretreatmentBase;
                    if (pretreatmenter != null)
                    {
                        _pretreatmenters.Add(pretreatmenter);
                    }
                }
            }
        }

        private void LoadCheckers()
        {
            foreach (var checkConfig in ConvertCheckConfigHelper.Instance.ConvertCheckItems)
            {
                var configChecker = new ConfigConvertChecker(checkConfig);
                _convertCheckers.Add(configChecker);
            }
        }

        private void LoadConfigPretreatmenters()
        {
            foreach (var pretreatmenter in PretreatmentConfigHelper.Instance.Pretreatmenters)
            {
                var configPretreatmenter = new ConfigPretreatmenter(pretreatmenter);
                _pretreatmenters.Add(configPretreatmenter);
            }
        }

        public bool CheckSupportConvert(FileData fileData)
        {
            if (fileData == null)
            {
                return false;
            }

            // An empty checker list means nothing can fail, so the file counts as supported.
            foreach (var convertCheckItem in GetCheckers(fileData.FileInformation))
            {
                if (!convertCheckItem.CheckSupportConvert(fileData))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Steps run grouped by the file's data types in order and, within each type, in pool
        /// order, with reflected classes before configured ones.
        /// </summary>
        public void DataPretreatment(FileData fileData, TemplateBase template)
        {
            if (fileData == null)
            {
                return;
            }

            foreach (var pretreatmenter in GetPretreatmenters(fileData.FileInformation))
            {
                pretreatmenter.Pretreatment(fileData, template);
            }
        }

        private List<SupportConvertCheckBase> GetCheckers(FileInformation fileInformation)
        {
            var uid = fileInformation.GetUid();
            if (_checkerDic.ContainsKey(uid))
            {
                return _checkerDic[uid];
            }

            var result = new List<SupportConvertCheckBase>();
            _checkerDic.Add(uid, result);

            // Each data type of the file needs at least one checker whose start version is at or
            // below the file version and whose end version, if set, is at or above it.
            var convertCheckItems = _convertCheckers.Where(p => p.GenerationType == fileInformation.GenerationType);
            foreach (var dataType in fileInformation.DataTypes)
            {
                // Versions compare part by part, numerically where both parts are numbers (a
                // leading V aside, as in "V2.0.09.000").
                var convertCheckers = convertCheckItems.Where(p => p.DataType == dataType &&
                        fileInformation.IsMatchedVersion(p.StartVersion) &&
                        FileInformation.CompareVersion(fileInformation.Version, p.StartVersion) >= 0);
                convertCheckers = convertCheckers.Where(p => string.IsNullOrEmpty((p.EndVersion)) || (FileInformation.CompareVersion(fileInformation.Version, p.EndVersion) <= 0));
                if (!convertCheckers.Any())
                {
                    // If any data type has no matching checker, the whole list is cleared and
                    // cached empty, so CheckSupportConvert then returns true for this uid.
                    result.Clear();
                    return result;
                }

                result.AddRange(convertCheckers);
            }

            return result;
        }

        private List<PretreatmentBase> GetPretreatmenters(FileInformation fileInformation)
        {
            var uid = fileInformation.GetUid();
            if (_pretreatmenterDic.ContainsKey(uid))
            {
                return _pretreatmenterDic[uid];
            }

            var result = new List<PretreatmentBase>();
            _pretreatmenterDic.Add(uid, result);

            var pretreatmenterItems = _pretreatmenters.Where(p => p.GenerationType == fileInformation.GenerationType);
            foreach (var dataType in fileInformation.DataTypes)
            {
                // Same version window as GetCheckers, but a data type without steps is skipped
                // instead of emptying the result.
                var pretreatmenters = pretreatmenterItems.Where(p => p.DataType == dataType &&
                        fileInformation.IsMatchedVersion(p.StartVersion) &&
                        FileInformation.CompareVersion(fileInformation.Version, p.StartVersion) >= 0);
                pretreatmenters = pretreatmenters.Where(p => string.IsNullOrEmpty((p.EndVersion)) || (FileInformation.CompareVersion(fileInformation.Version, p.EndVersion) <= 0));
                if (pretreatmenters.Any())
                {
                    result.AddRange(pretreatmenters);
                }
            }

            return result;
        }
    }
}
