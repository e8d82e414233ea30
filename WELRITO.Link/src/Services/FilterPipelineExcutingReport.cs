/*
 * Records a filter pipeline run's outcome as a matched parameter index plus a schema-match flag;
 * construction and Reset both clear them through Initialize.
 */
namespace WELRITO.Link.Services
{
    internal class FilterPipelineExcutingReport
    {
        /// <summary>
        /// -1 marks that no parameter matched.
        /// </summary>
        public static readonly int NULL_MATCHED_INDEX = -1;

        internal int InitiativeParamMacthedIndex { get; set; }

        internal bool IsRelationInitiativeParamSchemaMatched { get; set; }

        public FilterPipelineExcutingReport()
        {
            Initialize();
        }

        public void Reset()
        {
            Initialize();
        }

        public bool IsNullOrEmpty()
        {
            // Empty only if both fields still hold their cleared values; a set index or flag alone
            // makes it non-empty.
            return InitiativeParamMacthedIndex == NULL_MATCHED_INDEX
                && !IsRelationInitiativeParamSchemaMatched;
        }

        private void Initialize()
        {
            InitiativeParamMacthedIndex = NULL_MATCHED_INDEX;
            IsRelationInitiativeParamSchemaMatched = false;
        }
    }
}
