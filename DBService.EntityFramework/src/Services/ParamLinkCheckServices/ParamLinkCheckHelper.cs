/*
 * Warns the user when a parameter's settings clash with link relations that reference it. DoCheck
 * asks DoCheckLinkValid for the relations that fail. GetLinkMessage turns them into an ID-to-title
 * map, and DoCheck shows them all in one warning dialog. Relations are gathered from both sides of
 * a link: those where the parameter is the initiative one and those where it is the passive one.
 * Each side is checked through its own CheckValid, using the relation's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using DBService.Services.ServiceInterface.RelationServices;

namespace DBService.Services.ParamLinkCheckServices
{
    /// <summary>
    /// 参数关联检测
    /// </summary>
    public class ParamLinkCheckHelper
    {

        /// <summary>
        /// 检测参数是否影响其他关联项目
        /// </summary>
        public static void DoCheck(DBParam param)
        {
            List<DbLinkRelationMain> errorList = DoCheckLinkValid(param);
            // An empty result means every relation passed, and no dialog is shown.
            if (errorList != null && errorList.Any())
            {
                var messageDictionary = GetLinkMessage(errorList);
                var  message = string.Empty;
                foreach (KeyValuePair<int, string> keyValuePair in messageDictionary)
                {
                    // Each failing relation adds one line. For example, ID 7 with title A gives
                    // 关联ID[7]- A followed by a newline.
                    message += string.Format("关联ID[{0}]- {1}\n", keyValuePair.Key, keyValuePair.Value);
                }
                MessageBox.Show(string.Format("当前的范围配置将会影响以下关联:\n{0}\n请修改相应关联项!", message), "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private static  List<DbLinkRelationMain> DoCheckLinkValid(DBParam dbParam)
        {
            // A null parameter throws here, so DoCheck fails instead of showing a dialog.
            if (dbParam == null)  throw  new Exception("参数对象不能为null");
            IDbLinkQueryService linkQueryService = new DbLinkQueryService();
            // Despite its name, this list collects the relations whose check did not succeed.
            List<DbLinkRelationMain> validLinkRelations = new List<DbLinkRelationMain>();
            List<DbLinkRelationMain> linkRelationsForInitiativeParam = linkQueryService.GetDbLinkRelationsWithInitiativeParamId(dbParam.Id);
            foreach (DbLinkRelationMain linkRelation in linkRelationsForInitiativeParam)
            {
                DbLinkRelationMain dbLinkRelationMain = linkRelation;
                DbLinkInitiativeParam dbLinkInitiativeParam = dbLinkRelationMain.GetDbLinkInitiativeParam(dbParam.Id);
                CheckPropertyResult result = dbLinkInitiativeParam.CheckValid(dbParam, dbLinkRelationMain.LinkRelationType);
                // Any result other than Succeed counts as a failure.
                if (result != CheckPropertyResult.Succeed)
                {
                    validLinkRelations.Add(dbLinkRelationMain);
                }
            }
            // The passive side is queried after the initiative side, so initiative failures come
            // first in the list and in the dialog.
            List<DbLinkRelationMain> linkRelationsForPassivityParam = linkQueryService.GetDbLinkRelationsWithPassivityParamId(dbParam.Id);
            foreach (DbLinkRelationMain linkRelation in linkRelationsForPassivityParam)
            {
                DbLinkRelationMain dbLinkRelationMain = linkRelation;
                DbLinkPassivityParam dbLinkPassivityParam = dbLinkRelationMain.GetDbLinkPassivityParam(dbParam.Id);
                CheckPropertyResult result= dbLinkPassivityParam.CheckValid(dbParam, dbLinkRelationMain.LinkRelationType);
                if (result != CheckPropertyResult.Succeed)
                {
                    validLinkRelations.Add(dbLinkRelationMain);
                }
            }
            return validLinkRelations;
        }

        private static Dictionary<int, string> GetLinkMessage(List<DbLinkRelationMain> linkRelationMains)
        {
            // Keys are relation Ids, and values are the relation titles shown to the user.
            Dictionary<int,string> messageDictionary=new Dictionary<int, string>();
            foreach (var linkRelationMain in linkRelationMains)
            {
               messageDictionary.Add(linkRelationMain.Id,linkRelationMain.LinkTitle);
            }
            return messageDictionary;
        }
    }
}
