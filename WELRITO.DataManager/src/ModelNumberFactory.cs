using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;

namespace WELRITO.DataManager
{
    /// <summary>
    /// The model number library: ModelNumber.csv in the program folder, lines of
    /// "Model,ModelNumber" under a "Model,ModelNumber" header, as the model number settings save it.
    /// </summary>
    public class ModelNumberFactory
    {
        private static readonly object _lock = new object();
        private static ModelNumberFactory _instance;

        public static ModelNumberFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ModelNumberFactory();
                        }
                    }
                }
                return _instance;
            }
        }

        private ModelNumberFactory()
        {
            ModelNumbers = new List<G2ModelNumber>();
        }

        public static string ModelNumberFilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ModelNumber.csv"); }
        }

        public List<G2ModelNumber> ModelNumbers { get; private set; }

        /// <summary>
        /// Reloads the library. Each model number is filed under the model database's RCDB
        /// version, with its product type and protocol standard read from the number itself.
        /// Malformed lines are skipped.
        /// </summary>
        public void ReadLoadModelNumbers()
        {
            var modelNumbers = new List<G2ModelNumber>();
            try
            {
                if (File.Exists(ModelNumberFilePath))
                {
                    var version = DataBaseAdapter.Instance.GetCurrentRcdbVersion();
                    foreach (var line in File.ReadAllLines(ModelNumberFilePath, Encoding.UTF8))
                    {
                        var parts = line.Split(',');
                        if (line.Contains("ModelNumber") || parts.Length != 2 || string.IsNullOrWhiteSpace(parts[1]))
                        {
                            continue;
                        }
                        var modelNumber = parts[1].Trim();
                        var g2 = new G2ModelNumber(ModelNumberAdapter.Instance.GetModelNumber_ProductType(modelNumber),
                            ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(modelNumber),
                            parts[0].Trim(), parts[0].Trim(), modelNumber, version);
                        g2.CurrentModelNumber = modelNumber;
                        modelNumbers.Add(g2);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ReadLoadModelNumbers error : " + ex.Message, ex);
            }
            ModelNumbers = modelNumbers;
        }
    }
}
