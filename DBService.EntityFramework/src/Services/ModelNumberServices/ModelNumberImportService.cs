/*
 * Replaces the whole ModelNumberDescription table with a new set of descriptions.
 * UpdateModelNumber opens a transaction on the static entity context, deletes every row with raw
 * SQL, then adds the converted descriptions and saves them once. On any failure it detaches the
 * rows it added and rethrows.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBService;
using DBService.DBData;
using DBService.Entities;
using DBService.DBData.LinkRelationOnly;
using DBService.Common;

#endregion

namespace DBService.Services.ModelNumberServices
{
    public class ModelNumberImportService
    {
        #region Property

        private static readonly XMLStudioDataEntities Entities = XMLStudioDataEntities.GetInstance();
        private static ModelNumberImportService _modelNumberImportService = null;

        #endregion

        #region Constructor

        private ModelNumberImportService()
        {
        }

        #endregion

        #region Public Function

        /// <summary>
        /// Created on the first call and reused afterwards.
        /// </summary>
        public static ModelNumberImportService GetInstance()
        {
            if (_modelNumberImportService == null)
                _modelNumberImportService = new ModelNumberImportService();

            return _modelNumberImportService;
        }

        /// <summary>
        /// Replaces all stored descriptions. The delete and the inserts run in one transaction, so
        /// a failed insert keeps the old rows, and its unsaved rows are dropped from the context.
        /// </summary>
        public void UpdateModelNumber(List<DbModelNumberDescription> modelNumberDescriptions)
        {
            using (var transaction = Entities.Database.BeginTransaction())
            {
                try
                {
                    ClearModelNumber();

                    InsertModelNumber(modelNumberDescriptions);
                    transaction.Commit();
                }
                catch
                {
                    // ToList copies the added entities first, because removing from Local while
                    // enumerating it would change the collection being read. Removing an Added
                    // entity only detaches it from the context.
                    foreach (var added in Entities.ModelNumberDescriptionEntities.Local.Where(x => Entities.Entry(x).State == System.Data.Entity.EntityState.Added).ToList())
                    {
                        Entities.ModelNumberDescriptionEntities.Remove(added);
                    }
                    throw;
                }
            }
        }

        #endregion

        #region Private Function

        private void ClearModelNumber()
        {
            // The raw delete runs inside the caller's transaction and bypasses the context's
            // change tracking.
            Entities.Database.ExecuteSqlCommand("delete [ModelNumberDescription]");
        }

        private void InsertModelNumber(List<DbModelNumberDescription> modelNumberDescriptions)
        {
            // A null or empty list inserts nothing, so UpdateModelNumber commits an empty table.
            if (modelNumberDescriptions == null || !modelNumberDescriptions.Any())
                return;

            foreach (DbModelNumberDescription modelNumberDescription in modelNumberDescriptions)
            {
                ModelNumberDescriptionEntity entity = DbDataConvert.Convert(modelNumberDescription);
                // Descriptions that do not convert are skipped rather than failing the import.
                if (entity == null)
                    continue;

                Entities.ModelNumberDescriptionEntities.Add(entity);
            }

            Entities.SaveChanges();
        }

        #endregion
    }
}
