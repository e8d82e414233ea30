/*
 * Keeps a table that links a primary parameter id to one dependent id, and announces value changes
 * on a primary to DataUpdate subscribers. Callers register pairs with RegisterUnion, then call
 * ExectionDataUpdate with the primary id and its new value. The event carries both ids and the
 * value, and the handlers decide what to do with them. Instance gives a shared object created on
 * first use, but the constructor is public, so managers constructed separately keep their own
 * tables and events. UnionConfig records, built from the database's link relations, pair condition
 * texts with result texts for one primary and one passive parameter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using WELRITO.DataBaseService;

namespace WELRITO.Data
{
    /// <summary>
    /// Event data for one linkage firing; its values are set once by the constructor.
    /// </summary>
    public class UnionEventargs:EventArgs
    {
        public int PrimaryId
        {
            get;
            private set;
        }

        public int DependencyId
        {
            get;
            private set;
        }

        public string Value
        {
            get;
            private set;
        }

        public UnionEventargs(int primaryId,int dependencyId,string value)
        {
            PrimaryId = primaryId;
            DependencyId = dependencyId;
            Value = value;
        }
    }

    public class UnionManager
    {
        /// <summary>
        /// The key is the primary id and the value its single dependent id, so a primary links to
        /// at most one dependent, while several primaries may share a dependent.
        /// </summary>
        private ConcurrentDictionary<int, int> _primaryUnions = new ConcurrentDictionary<int, int>();
        // 定义外部可以依赖的事件
        public event EventHandler<UnionEventargs> DataUpdate;

        // 双重检查加锁保证了多线程环境下进程内只有一个实例
        public static UnionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The inner check handles two threads that both passed the outer one.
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

        public UnionManager()
        {
        }

        // 注册联动关系
        public bool RegisterUnion(int primaryId, int dependencyId)
        {
            // A primary that is already registered returns true and keeps its first dependent, so
            // registering it again with another id changes nothing. TryAdd can still return false
            // if another thread adds the same key between the check and the add.
            if (HasContain(primaryId))
            {
                return true;
            }
            return _primaryUnions.TryAdd(primaryId, dependencyId);
        }

        // 执行因为数据发生改变而执行的联动
        public void ExectionDataUpdate(int primaryId, string value)
        {
            // Nothing is raised for an unregistered primary.
            if (!HasContain(primaryId))
            {
                return;
            }

            int dependencyId;
            if (!_primaryUnions.TryGetValue(primaryId, out dependencyId))
            {
                return;
            }

            UnionEventargs e = new UnionEventargs(primaryId, dependencyId, value);
            OnDataUpdate(e);
        }

        public bool HasContain(int primaryId)
        {
            return _primaryUnions.ContainsKey(primaryId);
        }

        public bool HasContainPrimaryId(int dependencyId, ref int primaryId)
        {
            // Reverse lookup. When several primaries share the dependent, which one comes back
            // depends on the dictionary's enumeration order.
            KeyValuePair<int, int> kvp = _primaryUnions.FirstOrDefault(x => x.Value == dependencyId);

            if (kvp.Value == dependencyId)
            {
                primaryId = kvp.Key;
                return true;
            }

            return false;
        }

        private void OnDataUpdate(UnionEventargs e)
        {
            // 把事件传递给所有检测这个事件的那些对象。
            var handler = DataUpdate;

            // The handlers are read into a local before the null check, so a handler that
            // unsubscribes in between cannot cause a call on null; they run synchronously on the
            // caller's thread.
            if (handler == null)
            {
                return;
            }

            handler(this, e);
        }

        private static UnionManager _instance = null;
        private static Object _thisLock = new Object();

        /// <summary>
        /// 从数据库初始化联动关系
        /// </summary>
        /// <returns></returns>
        private List<UnionConfig> InternalInitUnionConfigs()
        {
            List<UnionConfig> res = new List<UnionConfig>();
            // Only link relations of type 2 are used. From each one, its first initiative
            // parameter and its first passive parameter form one UnionConfig.
            foreach (var dLR in DataBaseAdapter.Instance.LinkRelations)
            {
                if (dLR.LinkRelationType != 2)//仅仅做列表类型数据列表联动
                {
                    continue;
                }
                //主动参数
                var initiativeParam = dLR.InitiativeParams.FirstOrDefault();
                // A relation missing either parameter ends the scan and returns the configs
                // collected so far, and later relations are not read.
                if (initiativeParam == null)
                {
                    return res;
                }
                //被动参数
                var passivityParam = dLR.PassivityParams.FirstOrDefault();
                if (passivityParam == null)
                {
                    return res;
                }
                UnionConfig item = new UnionConfig() { InitiativeParamId = initiativeParam.InitiativeParam.Id, PassivityParamId = passivityParam.PassivityParam.Id };
                foreach (var cond in initiativeParam.Conditions)
                {
                    // Each condition is paired with the passive result that has the same index.
                    var temp = passivityParam.LinkResults.FirstOrDefault((a) => { return a.ResultIndex == cond.ConditionIndex; });
                    // temp is null when no result index matches the condition, and then the
                    // condition is skipped.
                    if (temp == null)
                    {
                        continue;
                    }
                    item.Configs.Add(new KeyValuePair<string, string>(cond.Condition, temp.LinkResult));
                }
                res.Add(item);
            }
            return res;
        }
    }

    /// <summary>
    /// One list linkage: a primary parameter id, a passive parameter id, and (condition, result)
    /// text pairs in the order of the primary's conditions.
    /// </summary>
    class UnionConfig
    {
        public UnionConfig()
        {
            this.Configs = new List<KeyValuePair<string, string>>();
        }
        public int InitiativeParamId
        {
            get;
            set;
        }
        public int PassivityParamId
        {
            get;
            set;
        }

        public List<KeyValuePair<string,string>> Configs { get; set; }
    }
}
