/*
 * Holds one parameter store: identity fields that are serialized to XML, plus a runtime list of
 * product files that the query methods search for parameters, tables and blocks. Cloning has three
 * depths. Clone shares everything, SimpleClone copies identity fields into a store with an empty
 * file list, and DeepClone also copies the files, choosing its path by ExportIsAPXMLFile.
 * Disposing the store disposes every product file and sets the list to null, after which the list
 * queries that check for null return empty results.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DataConvertService;
using WELRITO.Data.DataParseService;
using WELRITO.Data.Helpers;
using WELRITO.Data.ProductDataService;
using DBService.Common;
using G2CPS.DBService;
using G2CPS.GenFile;
using Rcdb2CLR;

namespace WELRITO.Data.BusinessData
{
    using LogBuilder = DotNet.Log4Net.LogBuilder;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class ParamStore:DisposeBase
    {

        #region Field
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
        /// This list is not serialized, so after XML deserialization it is the empty list made by
        /// the parameterless constructor.
        /// </summary>
        [XmlIgnore]
        public List<ProductFile> ProductFiles { get; set; }
        [XmlIgnore]
        public bool IsAdjusted { get; set; }
        [XmlIgnore]
        public bool IsAPParamStore { get; set; }
        /// <summary>
        /// Chooses which path DeepClone takes; SimpleClone does not copy it, so a simple clone
        /// always deep-clones by the Rcdb2 path.
        /// </summary>
        [XmlIgnore]
        public bool ExportIsAPXMLFile { get; set; }

        #endregion

        public override string ToString()
        {
            return "Seqo:" + this.Seqo + " Key:" + this.Key;
        }

        #region ctors
        /// <summary>
        /// Chains to the parameterless constructor first, so all defaults are set before
        /// ModelNumber and Key are overwritten.
        /// </summary>
        public ParamStore(string modelNumber, string pgKey):this()
        {
            this.ModelNumber = modelNumber;
            this.Key = pgKey;
        }

        /// <summary>
        /// Seqo is not set here and stays null; ProductFiles starts as an empty list rather than
        /// null and stays non-null until disposal.
        /// </summary>
        public ParamStore()
        {
            RcdbVersion = "V1.00.01.000";
            Type = 0;
            Key = String.Empty;
            ModelNumber = "G2-IXSANIX-PD800";
            CreateTime = DateTime.Now;
            ModifiedTime = DateTime.Now;
            ProductFiles= new List<ProductFile>();
        }
        #endregion

        #region 克隆

        /// <summary>
        /// This is a shallow copy, so the clone shares the same ProductFiles list and file objects;
        /// adding or disposing files through either object affects both.
        /// </summary>
        public ParamStore Clone()
        {
            return this.MemberwiseClone() as ParamStore;
        }

        /// <summary>
        /// Copies only the identity fields and IsAPParamStore. Selected, IsAdjusted and
        /// ExportIsAPXMLFile keep their false defaults, and ProductFiles is a new empty list.
        /// </summary>
        public ParamStore SimpleClone()
        {
            ParamStore newStore = new ParamStore()
            {
                Key = this.Key,
                ModelNumber = this.ModelNumber,
                RcdbVersion = this.RcdbVersion,
                Seqo = this.Seqo,
                Type = this.Type,
                CreateTime = this.CreateTime,
                ModifiedTime = this.ModifiedTime,
                IsAPParamStore=this.IsAPParamStore
            };
            return newStore;
        }

        /// <summary>
        /// For example, with ExportIsAPXMLFile true each file copies itself with CopyAPParam; with
        /// false the files make a round trip through Rcdb2.
        /// </summary>
        public ParamStore DeepClone()
        {
            ParamStore newPS = null;
            if (ExportIsAPXMLFile)
            {
                newPS = DeepAPClone();
            }
            else
            {
                newPS = DeepNBClone();
            }
            return newPS;
        }

        /// <summary>
        /// Gets independent product files by converting each source file to an Rcdb2 record and
        /// parsing that record back into a new ProductFile.
        /// </summary>
        public ParamStore DeepNBClone()
        {
            var newParamStore = this.SimpleClone();
            try
            {
                 // The link update runs only when at least one file has both Table2D and Tables.
                 // It is called with false on the source files before conversion and with true on
                 // the parsed copies afterwards.
                 var needUpdateData=ProductFiles.Any(x => x.Table2D != null && x.Tables != null);
                if (needUpdateData)
                {
                    DataParserService.Instance.UpdateTable2DLinkData(ProductFiles, false);
                }

                List<Rcdb2> rcdb2s = new List<Rcdb2>();
                ProductFiles.ForEach(x =>
                {
                    var r = ParamDataConverter.ConvertProductFile(x);
                    // A file the converter returns null for is dropped, so the clone can have
                    // fewer files than the source.
                    if (r != null)
                    {
                        rcdb2s.Add(r);
                    }
                });

                List<ProductFile>  pfList=new List<ProductFile>();
                rcdb2s.ForEach(x =>
                {
                    var f = DataParserService.Instance.ParseRcdb(x);
                    // Records that fail to parse into a file are dropped in the same way.
                    if (f != null)
                    {
                        pfList.Add(f);
                    }
                });

                if (needUpdateData)
                {
                    DataParserService.Instance.UpdateTable2DLinkData(pfList, true);
                }

               // Files join the new store only after every step has succeeded. On an exception
               // none are added and it is rethrown.
               pfList.ForEach(x=>
                {
                    newParamStore.ProductFiles.Add(x);
                });


            }
            catch (Exception e)
            {
                // The exception is logged and rethrown, so the caller gets no store without its
                // product files.
                LogBuilder.Logger.Error("[Exception]:ParamStore DeepClone exception. " + e.Source);
                throw;
            }

            return newParamStore;
        }

        public ParamStore DeepAPClone()
        {
            var newParamStore = this.SimpleClone();

            // Whatever CopyAPParam returns is added without a null check, so the clone has exactly
            // as many entries as the source.
            foreach (var productFile in this.ProductFiles)
            {
                ProductFile file = productFile.CopyAPParam(productFile);

                newParamStore.ProductFiles.Add(file);
            }
            return newParamStore;
        }
        #endregion

        /// <summary>
        /// Returns the first match in file order, skipping null files and files without Params, or
        /// null when no file has the id. ProductFiles itself must not be null.
        /// </summary>
        public ParamBase FindParamBaseById(int id)
        {
            ParamBase foundBase = null;
            foreach (ProductFile productFile in ProductFiles)
            {
                if (productFile == null || productFile.Params == null)
                    continue;
                var paramBase= productFile.Params.FirstOrDefault(x => x.Id == id);
                if (paramBase != null)
                {
                    foundBase = paramBase;
                    break;
                }
            }
            return foundBase;
        }

        /// <summary>
        /// Searches only the first Structure-typed parameter of each file; a child under a later
        /// structure in the same file is not found. A match is wrapped in a new ParamBase, so the
        /// caller never gets the stored child object.
        /// </summary>
        public ParamBase FindParamBaseBySubId(int id)
        {
            ParamBase foundBase = null;
            foreach (ProductFile productFile in ProductFiles)
            {
                if (productFile == null || productFile.Params == null)
                    continue;
                var paramBase = productFile.Params.FirstOrDefault(x => x.ParamDataUnitType== DataUnitType.Structure);
                if (paramBase != null&&paramBase.ChildMembers!=null)
                {
                    var subParam = paramBase.ChildMembers.FirstOrDefault(x => x.Id == id);
                    if (subParam != null)
                    {
                        foundBase =new ParamBase(subParam);

                        break;
                    }
                }
            }
            return foundBase;
        }

        public List<ParamBase> GetUseableBasicParams()
        {
            List<ParamBase> paramBases=GetAllBasicParams();
            return paramBases.GetUsableParamList();
        }

        /// <summary>
        /// Flattens the Params of every file, in file order, into a new list that holds the same
        /// ParamBase objects. The result is empty when ProductFiles is null, for example after
        /// disposal.
        /// </summary>
        public List<ParamBase> GetAllBasicParams()
        {
            List<ParamBase> paramBases=new List<ParamBase>();

            if (ProductFiles == null)
                return paramBases;

            foreach (ProductFile productFile in ProductFiles)
            {
                if(productFile.Params!=null)
                    paramBases.AddRange(productFile.Params);
            }  
            return paramBases;
        }

        public List<TableParam> GetUseableTableParams()
        {
            List<TableParam> paramBases = GetAllTableParams();
            // Here a table parameter counts as usable only when it is not attached.
            List<TableParam> usableParamBases = paramBases.Where(a => a.IsAttached ==false).ToList();
            return usableParamBases;
        }

        /// <summary>
        /// For each file, its plain Tables come first and then its Table2D.TableParams, so the
        /// result follows file order.
        /// </summary>
        public List<TableParam> GetAllTableParams()
        {
            List<TableParam> paramBases=new List<TableParam>();

            if (ProductFiles == null)
                return paramBases;

            foreach (ProductFile productFile in ProductFiles)
            {
                if (productFile.Tables != null)
                {
                    paramBases.AddRange(productFile.Tables);
                }
                if (productFile.Table2D != null&&productFile.Table2D.TableParams != null)
                {
                    paramBases.AddRange(productFile.Table2D.TableParams);
                }
            }
            return paramBases;
        }

        public bool IsBlockIn(int blockid)
        {
            // Returns false when there are no files, including after disposal.
            if (ProductFiles == null || ProductFiles.Count <= 0)
            {
                return false;
            }
            bool isIn = ProductFiles.Any(x => x.IsBlockIn(blockid));
            return isIn;
        }

        /// <summary>
        /// Offers the parameter to each file in order and stops at the first file that accepts it;
        /// false means no file took it.
        /// </summary>
        public bool ApplyNewParams(ParamBase p)
        {
            foreach (var v in ProductFiles)
            {
                if (v.ApplyNewParams(p))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs only on explicit Dispose, never from the finalizer. It disposes each product file
        /// and then drops the list, so the store no longer holds any files.
        /// </summary>
        protected override void DisposeManagedResource()
        {
            if (ProductFiles != null && ProductFiles.Count > 0)
            {
                ProductFiles.ForEach(x =>
                {
                    x.Dispose();
                });
            }
            ProductFiles = null;
            Console.WriteLine("ParamStore DisposeManagedResource");
        }
    }
}
