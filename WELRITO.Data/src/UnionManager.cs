/*
 * Keeps a process-wide map from a primary parameter id to the one parameter id that depends on it.
 * When a registered primary changes, it raises DataUpdate with both ids and the new value. Callers
 * register pairs with RegisterUnion, then call ExectionDataUpdate on change, and subscribers
 * receive the event synchronously on the calling thread. HasContainPrimaryId gives the reverse
 * lookup, and InternalInitUnionConfigs turns database link relations into UnionConfig objects
 * pairing condition strings with result strings.
 */
using WELRITO.DataBaseService;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Data
{
    /// <summary>
    /// Event payload; its values are set once in the constructor.
    /// </summary>
    public class UnionEventargs : EventArgs
    {
        public int PrimaryId { get; private set; }
        public int DependencyId { get; private set; }
        public string Value { get; private set; }

        public UnionEventargs(int primaryId, int dependencyId, string value)
        {
            PrimaryId = primaryId;
            DependencyId = dependencyId;
            Value = value;
        }
    }

    public class UnionManager
    {
        /// <summary>
        /// Each primary maps to exactly one dependent; ConcurrentDictionary keeps single reads and
        /// adds consistent across threads.
        /// </summary>
        private ConcurrentDictionary<int, int> _primaryUnions = new ConcurrentDictionary<int, int>();

        private static UnionManager _instance = null;
        private static object _thisLock = new object();
        /// <summary>
        /// Created lazily on first access; the second null check inside the lock keeps two threads
        /// from creating separate instances.
        /// </summary>
        public static UnionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new UnionManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 反射联动事件更新
        /// </summary>
        public event EventHandler<UnionEventargs> DataUpdate;

        /// <summary>
        /// 注册联动参数
        /// </summary>
        /// <param name="primaryId"></param>
        /// <param name="dependencyId"></param>
        /// <returns>重复注册返回true</returns>
        public bool RegisterUnion(int primaryId, int dependencyId)
        {
            //重复注册返回true
            if (HasContain(primaryId)) return true;
            // A repeated primary keeps its first dependent even when a different dependencyId is
            // passed. TryAdd can only return false if another thread added the same key after the
            // check.
            return _primaryUnions.TryAdd(primaryId, dependencyId);
        }

        /// <summary>
        /// 联动
        /// </summary>
        /// <param name="primaryId"></param>
        /// <param name="value"></param>
        public void ExectionDataUpdate(int primaryId, string value)
        {
            if (!HasContain(primaryId)) return;

            int dependencyId;
            // Nothing is raised for an unregistered primary.
            if (!_primaryUnions.TryGetValue(primaryId, out dependencyId)) return;

            var e = new UnionEventargs(primaryId, dependencyId, value);
            OnDataUpdate(e);
        }

        /// <summary>
        /// 是否包含
        /// </summary>
        /// <param name="primaryId"></param>
        /// <returns></returns>
        public bool HasContain(int primaryId)
        {
            return _primaryUnions.ContainsKey(primaryId);
        }

        /// <summary>
        /// 是否包含主动者
        /// </summary>
        /// <param name="dependencyId">被动者</param>
        /// <returns></returns>
        public bool HasContainPrimaryId(int dependencyId, ref int primaryId)
        {
            // Searches values, not keys. When several primaries share a dependent, the one
            // returned depends on the dictionary's enumeration order, and primaryId is left
            // unchanged when false is returned.
            var p = _primaryUnions.FirstOrDefault(x => x.Value == dependencyId);
            if (p.Value == dependencyId)
            {
                primaryId = p.Key;
                return true;
            }
            return false;
        }

        private void OnDataUpdate(UnionEventargs e)
        {
            // Without subscribers the update is dropped.
            if (DataUpdate == null) return;
            DataUpdate(this, e);
        }

        #region 初始化参数联动

        private List<UnionConfig> InternalInitUnionConfigs()
        {
            var res = new List<UnionConfig>();
            // Only relations of type 2 become configs, and each uses just its first initiative and
            // first passive param.
            foreach (var linkRelationMain in DataBaseAdapter.Instance.LinkRelations)
            {
                //反射联动
                if (linkRelationMain.LinkRelationType == 2)
                {
                    //主动
                    var active = linkRelationMain.InitiativeParams.FirstOrDefault();
                    // A relation lacking either side ends the whole scan, returning the configs
                    // built so far without looking at later relations.
                    if (active == null) return res;
                    //被动
                    var passivity = linkRelationMain.PassivityParams.FirstOrDefault();
                    if (passivity == null) return res;

                    var config = new UnionConfig
                    {
                        InitiativeParamId = active.InitiativeParam.Id,
                        PassivityParamId = passivity.PassivityParam.Id
                    };

                    foreach (var con in active.Conditions)
                    {
                        // Conditions are paired with results of equal index. For example, a
                        // condition at index 2 with text "ON" and a result at index 2 with text
                        // "5" add the pair ("ON", "5"), and conditions with no result are skipped.
                        var result = passivity.LinkResults.FirstOrDefault(a => a.ResultIndex == con.ConditionIndex);
                        if (result == null) continue;

                        config.Configs.Add(new KeyValuePair<string, string>(con.Condition, result.LinkResult));
                    }
                    res.Add(config);
                }
            }
            return res;
        }
        #endregion
    }

    /// <summary>
    /// Describes one type-2 relation: the initiative and passive param ids, plus
    /// condition-to-result string pairs in condition order.
    /// </summary>
    class UnionConfig
    {
        public int InitiativeParamId { get; set; }
        public int PassivityParamId { get; set; }
        public List<KeyValuePair<string, string>> Configs { get; set; }
        
        public UnionConfig()
        {
            // Configs starts empty, so Add works without a null check.
            Configs = new List<KeyValuePair<string, string>>();
        }
    }
}
