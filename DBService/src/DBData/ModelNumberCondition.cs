/*
 * Plain holder of a key, a start index, a length, a value and a parameter id, with no change
 * notification.
 */
using DBService.Common;

namespace DBService.DBData
{
    public class ModelNumberCondition
    {
        public int PrimeryKeyId { get; set; }
        public int StartIndex { get; set; }
        public int Length { get; set; }
        public string Value { get; set; }
        public int ParamId { get; set; }
    }
}
