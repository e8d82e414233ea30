/*
 * Classifies a parameter id as a common, row or table-attached parameter and caches the answer in
 * a lazily created singleton. Negative ids are row parameters and need no database lookup; other
 * ids are resolved through the block that owns them. Results, including null, are stored on first
 * request, so later calls for the same id return the cached value without querying the database
 * again.
 */
using System.Collections.Generic;
using DBService.Common.EnumsDefine;
using WELRITO.DataBaseService;
using WELRITO.DBService.DBData.DeviceImagery;

namespace WELRITO.DataValidationService
{
    internal class ParamHelper
    {
        private static ParamHelper _instance = null;
        private static readonly object _thisLock = new object();

        public static ParamHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ParamHelper();
                        }
                    }
                }

                return _instance;
            }
        }

        private readonly Dictionary<int, ParamType?> _paramTypes = new Dictionary<int, ParamType?>();

        private ParamHelper()
        {
        }

        public ParamType? GetParamType(int paramId)
        {
            // A cached null is returned here too, so an id whose block was missing or of an
            // unlisted type stays null for the life of the process.
            if (_paramTypes.ContainsKey(paramId))
            {
                return _paramTypes[paramId];
            }
            ParamType? paramType = null;

            if (paramId < 0)
            {
                paramType = ParamType.RowParam;
            }
            else
            {
                var block = DataBaseAdapter.Instance.FindBlockByParamId(paramId);
                if (block != null)
                {
                    switch (block.BlockType)
                    {
                        case BlockType.FixParam:
                            paramType = ParamType.CommonParam;
                            break;
                        case BlockType.OneDimenTable:
                        case BlockType.TableFix:
                            {
                                // A one-dimension or fixed table counts as attached when some 2D
                                // link names it as its OneDimenBlockId; otherwise its parameters
                                // are per-row.
                                bool exist = DataBaseAdapter.Instance.Table2DLinkDatas.Exists(p => p.OneDimenBlockId == block.Id);
                                if (exist)
                                {
                                    paramType = ParamType.TableAttachParam;
                                }
                                else
                                {
                                    paramType = ParamType.RowParam;
                                }
                            }
                            break;
                        case BlockType.TwoDimenTable:
                            paramType = ParamType.RowParam;
                            break;
                    }
                }
            }

            _paramTypes.Add(paramId, paramType);
            return paramType;
        }
    }
}
