/*
 * Named parameter holding separate display and memory value strings.
 */
namespace WELRITO.FileDataDefine
{
    public class ParamData : DisplayBase
    {
        public string Alias { get; set; }

        public string DisplayValue { get; set; }

        public string MemoryValue { get; set; }
    }
}
