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
        /// Lazily creates the one shared instance without locking.
        /// </summary>
        public static ModelNumberImportService GetInstance()
        {
            if (_modelNumberImportService == null)
                _modelNumberImportService = new ModelNumberImportService();

            return _modelNumberImportService;
        }

        /// <summary>
        /// Replaces all stored descriptions. The delete runs immediately and is not in the same
        /// transaction as the inserts, so a failed insert leaves the table empty.
        /// </summary>
        public void UpdateModelNumber(List<DbModelNumberDescription> modelNumberDescriptions)
        {
            ClearModelNumber();

            InsertModelNumber(modelNumberDescriptions);
        }

        #endregion

        #region Private Function

        private void ClearModelNumber()
        {
            Entities.Database.ExecuteSqlCommand("delete [ModelNumberDescription]");
        }

        private void InsertModelNumber(List<DbModelNumberDescription> modelNumberDescriptions)
        {
            // A null or empty list still leaves the table cleared by the earlier delete.
            if (modelNumberDescriptions == null || !modelNumberDescriptions.Any())
                return;

            foreach (DbModelNumberDescription modelNumberDescription in modelNumberDescriptions)
            {
                ModelNumberDescriptionEntity entity = DbDataConvert.Convert(modelNumberDescription);
                if (entity == null)
                    continue;

                Entities.ModelNumberDescriptionEntities.Add(entity);
            }

            // All entities are saved in one SaveChanges call, after the loop.
            Entities.SaveChanges();
        }

        #endregion
    }
}
