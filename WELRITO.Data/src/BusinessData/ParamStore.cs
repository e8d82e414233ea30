/*
 * Holds one parameter store: identifying fields (sequence, key, model number, version, type,
 * timestamps) plus a list of ProductFile objects that carry the parameters and tables. Lookup and
 * query methods walk ProductFiles in list order, and either stop at the first match or gather
 * results from every file. DeepClone chooses a copy path from ExportIsAPXMLFile. The NB path
 * converts each file to Rcdb2 and parses it back, while the AP path asks each file to copy itself.
 * Disposal disposes the owned files and sets ProductFiles to null; only GetAllBasicParams,
 * GetAllTableParams and IsBlockIn check for a null list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using DBService.Common;
using DBService.DBData;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data.DataConvertService;
using WELRITO.Data.DataParseService;
using WELRITO.Data.ProductDataService;
using WELRITO.Data.Helpers;
using Rcdb2CLR;

namespace WELRITO.Data.BusinessData
{
    public class ParamStore : DisposeBase
    {
        /// <summary>
        /// Overrides the DisposeBase hook: disposes each owned ProductFile, then drops the list.
        /// </summary>
        protected override void DisposeManagedResource()
        {
            if (this.ProductFiles != null && this.ProductFiles.Count > 0)
            {
                this.ProductFiles.ForEach(x => x.Dispose());
            }

            this.ProductFiles = null;

            Console.WriteLine("ParamStore DisposeManagedResource");
        }

        public override string ToString()
        {
            return "Seqo:" + this.Seqo + " Key:" + this.Key;
        }
        /// <summary>
        /// Chains to the default constructor first, so ProductFiles and the timestamps exist before
        /// ModelNumber and Key are overwritten.
        /// </summary>
        public ParamStore(string modelNumber, string pgKey) : this()
        {
            this.ModelNumber = modelNumber;
            this.Key = pgKey;
        }

        /// <summary>
        /// Sets fixed defaults and an empty ProductFiles list, so callers such as SimpleClone can
        /// add files without a null check. The two timestamps each read the clock separately, so
        /// they can differ slightly.
        /// </summary>
        public ParamStore()
        {
            this.RcdbVersion = "V1.00.01.000";
            this.Type = 0;
            this.Key = string.Empty;
            this.ModelNumber = "G2-IXSANIX-PD800";
            this.CreateTime = DateTime.Now;
            this.ModifiedTime = DateTime.Now;
            this.ProductFiles = new List<ProductFile>();
        }

        public string Seqo { get; set; }

        public string RcdbVersion { get; set; }

        public string Key { get; set; }

        public int Type { get; set; }

        public string ModelNumber { get; set; }

        public DateTime CreateTime { get; set; }

        [XmlIgnore]
        public bool Selected { get; set; }

        public DateTime ModifiedTime { get; set; }

        /// <summary>
        /// With [XmlIgnore], ProductFiles and the flags marked the same way are left out of XML
        /// serialization, so a serialized store carries only its header fields.
        /// </summary>
        [XmlIgnore]
        public List<ProductFile> ProductFiles { get; set; }

        /// <summary>
        /// ParamStore for store the adjust data
        /// </summary>
        [XmlIgnore]
        public bool IsAdjusted { get; set; }

        [XmlIgnore]
        public bool IsAPParamStore { get; set; }

        [XmlIgnore]
        public bool ExportIsAPXMLFile { get; set; }


        /// <summary>
        /// Shallow copy: the result shares this store's ProductFiles list instance, so disposing
        /// either store disposes files the other still references.
        /// </summary>
        public ParamStore Clone()
        {
            return this.MemberwiseClone() as ParamStore;
        }

        /// <summary>
        /// Copies the header fields and IsAPParamStore into a fresh store that has a new empty
        /// ProductFiles list. Selected, IsAdjusted and ExportIsAPXMLFile stay false on the copy.
        /// </summary>
        public ParamStore SimpleClone()
        {
            var cloneData = new ParamStore();
            cloneData.Key = Key;
            cloneData.ModelNumber = ModelNumber;
            cloneData.RcdbVersion = RcdbVersion;
            cloneData.Seqo = Seqo;
            cloneData.Type = Type;
            cloneData.CreateTime = CreateTime;
            cloneData.ModifiedTime = ModifiedTime;
            cloneData.IsAPParamStore = IsAPParamStore;
            return cloneData;
        }
        /// <summary>
        /// The choice depends only on ExportIsAPXMLFile of this store: true uses DeepAPClone, false
        /// uses DeepNBClone.
        /// </summary>
        public ParamStore DeepClone()
        {
            ParamStore ps = null;

            if (this.ExportIsAPXMLFile == true) 
            {
                ps = this.DeepAPClone();
            }
            else
            {
                ps = this.DeepNBClone();
            }
            return ps;
        }
        /// <summary>
        /// Builds the copied files by converting each source file to Rcdb2 and parsing the result,
        /// instead of reusing the source objects. A file whose conversion or parse returns null is
        /// dropped. For example, with three source files of which one converts to null, the copy
        /// holds two files.
        /// </summary>
        public ParamStore DeepNBClone()
        {
            var newParamStore = this.SimpleClone();

            try
            {
                // True when at least one file has both Table2D and Tables. Only then is the link
                // helper called: with false on the source files before conversion, and with true
                // on the parsed files afterwards.
                bool hasLinkData = ProductFiles.Any(x => x.Table2D != null && x.Tables != null);
                if (hasLinkData)
                {
                    DataParserService.Instance.UpdateTable2DLinkData(ProductFiles, false);
                }

                var rcdb2s = new List<Rcdb2>();
                this.ProductFiles.ForEach(x =>
                 {
                     var rcdb = ParamDataConverter.ConvertProductFile(x);
                     if (rcdb != null)
                     {
                         rcdb2s.Add(rcdb);
                     }
                 });

                var pfList = new List<ProductFile>();
                rcdb2s.ForEach(x =>
                {
                    var pf = DataParserService.Instance.ParseRcdb(x);
                    if (pf != null)
                    {
                        pfList.Add(pf);
                    }
                });

                if (hasLinkData)
                {
                    DataParserService.Instance.UpdateTable2DLinkData(pfList, true);
                }

                // Files are added only after every one has been parsed. An exception thrown
                // earlier is rethrown below, so no copy is returned.
                pfList.ForEach(x =>
                {
                    newParamStore.ProductFiles.Add(x);
                });
            }
            catch (Exception exe)
            {
                // Exceptions are logged, with only their source, and rethrown, so callers never
                // receive a copy without its files.
                LogBuilder.Logger.Error("[Exception]:ParamStore DeepClone exception. " + exe.Source);
                throw;
            }


            return newParamStore;
        }
        /// <summary>
        /// Each file copies itself through CopyAPParam, with itself as the argument. No null filter
        /// is applied, so the copy gets one entry per source file, in the same order.
        /// </summary>
        public ParamStore DeepAPClone()
        {
            var newParamStore = this.SimpleClone();

            foreach (var productFile in this.ProductFiles)
            {
                var pf = productFile.CopyAPParam(productFile);
                newParamStore.ProductFiles.Add(pf);
            }

            return newParamStore;
        }

        /// <summary>
        /// Returns the stored object itself, not a copy, for the first parameter with a matching Id
        /// in file order. Null files and files without Params are skipped; the result is null when
        /// nothing matches.
        /// </summary>
        public ParamBase FindParamBaseById(int id)
        {
            ParamBase pb = null;
            foreach (var pf in this.ProductFiles)
            {
                if (pf != null && pf.Params != null)
                {
                    var p = pf.Params.FirstOrDefault(x => x.Id == id);
                    if (p != null)
                    {
                        pb = p;
                        break;
                    }
                }
            }

            return pb;
        }

        /// <summary>
        /// In each file, only the first Union-type parameter is examined, and the id is looked up
        /// among its ChildMembers. A match is wrapped in a new ParamBase, so callers get a fresh
        /// object rather than the stored child. For example, if a file's first Union has children 5
        /// and 6, id 6 returns new ParamBase(child 6).
        /// </summary>
        public ParamBase FindParamBaseBySubId(int id)
        {
            ParamBase pb = null;
            foreach (var pf in this.ProductFiles)
            {
                if (pf != null && pf.Params != null)
                {
                    var p = pf.Params.FirstOrDefault(x => x.ParamDataUnitType == EnumsDefine.DataUnitType.Union);

                    if (p != null && p.ChildMembers != null)
                    {
                        var cm = p.ChildMembers.FirstOrDefault(x => x.Id == id);
                        if (cm != null)
                        {
                            pb = new ParamBase(cm);
                            break;
                        }
                    }
                }
            }

            return pb;
        }

        /// <summary>
        /// Which parameters count as usable is decided by ParamBaseHelper.GetUsableParamList.
        /// </summary>
        public List<ParamBase> GetUseableBasicParams()
        {
            return ParamBaseHelper.GetUsableParamList(this.GetAllBasicParams());
        }

        /// <summary>
        /// Flattens Params from every file in order and keeps duplicates. Returns an empty list
        /// when ProductFiles is null.
        /// </summary>
        public List<ParamBase> GetAllBasicParams()
        {
            var paramsList = new List<ParamBase>();
            if (this.ProductFiles == null)
            {
                return paramsList;
            }
            foreach (var item in this.ProductFiles)
            {
                if (item.Params != null)
                {
                    paramsList.AddRange(item.Params);
                }
            }
            return paramsList;
        }

        /// <summary>
        /// Usable tables are those whose IsAttached is false.
        /// </summary>
        public List<TableParam> GetUseableTableParams()
        {
            return this.GetAllTableParams().Where(a => !a.IsAttached).ToList();
        }

        /// <summary>
        /// For each file, its Tables come first, then its Table2D.TableParams, so the order follows
        /// the files.
        /// </summary>
        public List<TableParam> GetAllTableParams()
        {
            var tableParamsList = new List<TableParam>();

            if (this.ProductFiles == null)
            {
                return tableParamsList;
            }
            foreach (var item in this.ProductFiles)
            {
                if (item.Tables != null)
                {
                    tableParamsList.AddRange(item.Tables);
                }

                if (item.Table2D != null && item.Table2D.TableParams != null)
                {
                    tableParamsList.AddRange(item.Table2D.TableParams);
                }
            }
            return tableParamsList;
        }

        /// <summary>
        /// Returns false for a null or empty file list; otherwise true as soon as any file reports
        /// the block.
        /// </summary>
        public bool IsBlockIn(int blockid)
        {
            if (this.ProductFiles == null || this.ProductFiles.Count <= 0)
            {
                return false;
            }

            return this.ProductFiles.Any(x => x.IsBlockIn(blockid));
        }

        /// <summary>
        /// Offers p to the files in order and stops at the first file that accepts it, so later
        /// files never see it. Returns false when no file accepts.
        /// </summary>
        public bool ApplyNewParams(ParamBase p)
        {
            foreach (var pf in this.ProductFiles)
            {
                if (pf.ApplyNewParams(p))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
