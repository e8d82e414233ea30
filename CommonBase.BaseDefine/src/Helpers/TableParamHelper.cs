using WELRITO.Data.BusinessData;
using System;
using CommonBase.CommonLib;

namespace CommonBase.BaseDefine.Helpers
{
    /// <summary>
    /// The numeric order matters: TableParamExistParam treats every value up to ParamStateNotExist
    /// as "not found".
    /// </summary>
    public enum ParamExistState
    {
        ParamStateError = 0,
        ParamStateNotExist = 1,
        ParamStateNormal = 2,
        ParamStateAttach = 3,
        ParamStateVirtual = 4
    }

    /// <summary>
    /// TableParam tools helper
    /// </summary>
    public class TableParamHelper : InstanceBase<TableParamHelper>
    {
        /// <summary>
        /// Judge the Paramter exit in TableParam state
        /// 
        /// If  return ParamStateNormal or ParamStateAttach means that paramter exit 
        /// You can get paramter through TemplateBase.GetParamById
        /// </summary>
        /// <param name="tpData">TableParam</param>
        /// <param name="ParamId">the paramter id in AttachedData </param>
        /// <returns>ParamExistState</returns>
        public ParamExistState TableParamExistState(TableParam tpData, int ParamId)
        {
            // The template is checked before the attached data, so an id found in both reports
            // ParamStateNormal. A null table gives ParamStateError.
            if (tpData != null)
            {
                if (tpData.DataTemplate.GetParamByParamId(ParamId) != null)
                    return ParamExistState.ParamStateNormal;
                if (tpData.AttachedData.Exists(x => x.Id == ParamId))
                    return ParamExistState.ParamStateAttach;
                return ParamExistState.ParamStateNotExist;
            }
            return ParamExistState.ParamStateError;
        }

        /// <summary>
        /// Judge the ParamExistState
        /// </summary>
        /// <param name="state">ParamExistState</param>
        /// <returns>If ParamStateError or ParamStateNotExist Return true</returns>
        public bool TableParamExistParam(ParamExistState state)
        {
            if ( state <= ParamExistState.ParamStateNotExist)
                return true;
            return false;
        }

        /// <summary>
        /// Judge the Paramter exit in Table2dParam state
        /// 
        /// If  return ParamStateNormal or ParamStateAttach means that paramter exit 
        /// You can get paramter through TemplateBase.GetParamById
        /// </summary>
        /// <param name="tpData">Table2dParam</param>
        /// <param name="ParamId">the paramter id in AttachedData </param>
        /// <returns>ParamExistState</returns>
        public ParamExistState TableParamExistState(Table2dParam tpData, int ParamId)
        {
            if (tpData != null)
            {
                if (tpData.DataTemplate.GetParamByParamId(ParamId) != null)
                    return ParamExistState.ParamStateNormal;
                // For 2D tables the attached lookup uses AttachDataTemplate.
                if (tpData.AttachDataTemplate.Exists(x => x.Id == ParamId))
                    return ParamExistState.ParamStateAttach;
                return ParamExistState.ParamStateNotExist;
            }
            return ParamExistState.ParamStateError;
        }

        /// <summary>
        /// Set Paramter Proerty in TableParam RowParams
        /// </summary>
        /// <param name="tpData">TableParam</param>
        /// <param name="action">Action, uset to set theparamter porperty</param>
        public void TableParamPropertySetter(TableParam tpData, Action<RowItemParam, int> action )
        {
            // Each row is passed together with its Index, which is read through a cast to
            // ParamBase. A null tpData throws.
            foreach (var rowParam in tpData.RowParams)
            {
                action(rowParam, ((ParamBase)rowParam).Index);
            }
        }
    }
}
