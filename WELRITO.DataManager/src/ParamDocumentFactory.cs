/*
 * Holds one help text per param id, built from the model database's param list by Init and read by
 * GetParamDocumentByParamId. Init must run after the database is loaded; lookups before it, or for
 * unknown ids, give null.
 */
using System.Collections.Generic;
using WELRITO.Data.ParamDocument;
using WELRITO.DataBaseService;

namespace WELRITO.DataManager
{
    /// <summary>
    /// The help texts of the params, taken from the model database (each DBParam's names and
    /// descriptions), by param id.
    /// </summary>
    public class ParamDocumentFactory
    {
        private static readonly object _lock = new object();
        private static ParamDocumentFactory _instance;
        /// <summary>
        /// Null until Init runs; stays empty when the database had no params.
        /// </summary>
        private Dictionary<int, ParamDocument> _documents;

        public static ParamDocumentFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ParamDocumentFactory();
                        }
                    }
                }
                return _instance;
            }
        }

        private ParamDocumentFactory()
        {
        }

        /// <summary>
        /// Builds the documents once from the loaded database; later calls keep them.
        /// </summary>
        public void Init()
        {
            // Shares the lock used to create the instance, so two Init calls cannot build at once.
            lock (_lock)
            {
                // An empty result does not count as built, so calling Init again after the
                // database loads retries.
                if (_documents != null && _documents.Count > 0)
                {
                    return;
                }
                var documents = new Dictionary<int, ParamDocument>();
                var dbParams = DataBaseAdapter.Instance.Params;
                if (dbParams != null)
                {
                    foreach (var dbParam in dbParams)
                    {
                        // On a repeated id the first DBParam wins; null entries are skipped.
                        if (dbParam == null || documents.ContainsKey(dbParam.Id))
                        {
                            continue;
                        }
                        documents.Add(dbParam.Id, new ParamDocument
                        {
                            ParamID = dbParam.Id,
                            ParamNameCN = dbParam.AliasCn,
                            ParamNameEN = dbParam.AliasEn,
                            DescriptionCN = dbParam.Description,
                            DescriptionEN = dbParam.DescriptionEn,
                        });
                    }
                }
                // Filled in a local first and swapped in whole, so a lookup sees either no
                // documents or all of them.
                _documents = documents;
            }
        }

        /// <summary>
        /// Null when the param has no document (or Init has not run).
        /// </summary>
        public ParamDocument GetParamDocumentByParamId(int paramId)
        {
            ParamDocument document = null;
            if (_documents != null)
            {
                // TryGetValue leaves document null when the id is missing.
                _documents.TryGetValue(paramId, out document);
            }
            return document;
        }
    }
}
