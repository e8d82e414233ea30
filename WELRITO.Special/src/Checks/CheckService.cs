/*
 * Answers whether rows may be added to a table, dispatching first on the check kind and then on
 * the block ID. Only CheckType.CanAdd with BlockIds.BackGroup_Trunking or BackGroup_MPT is passed
 * to CheckBackGroup or CheckBackGroup_MPT. Every other combination returns a default success
 * result, so an unlisted block is never refused here.
 */
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Special.Checks;

namespace WELRITO.Special.Checks
{
    public class CheckService
    {
        static CheckService _instance;

        internal static CheckService Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new CheckService();
                return _instance;
            }
        }

        public SpecialResult CheckCanAdd(TemplateBase template,TableParam table, int addCount, CheckType type, int blockId)
        {
            SpecialResult result = new SpecialResult();

            switch (type)
            {
                case CheckType.CanAdd:
                    result =GetCheckCanAddResult(template, table, addCount, blockId);
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// The blockId argument, rather than anything read from table, selects the branch. addCount
        /// is passed on unchanged for the block-specific check to judge.
        /// </summary>
        SpecialResult GetCheckCanAddResult(TemplateBase template, TableParam table, int addCount, int blockId)
        {
            SpecialResult result = null;
            switch ((BlockIds)blockId)
            {
                case BlockIds.BackGroup_Trunking:
                    result = CheckBackGroup.CheckBackGroupCanAdd(template, table, addCount, blockId);
                    break;
                case BlockIds.BackGroup_MPT:
                    result = CheckBackGroup_MPT.CheckBackGroupCanAdd(template, table, addCount, blockId);
                    break;
                default:
                    result = new SpecialResult();
                    break;
            }
            return result;
        }

    }
}
