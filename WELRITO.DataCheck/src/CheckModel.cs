/*
 * Flag set of data kinds a check covers; Mix combines all three.
 */
using System;

namespace WELRITO.DataCheck
{
    [Flags]
    public enum CheckModel
    {
        Params = 1,
        Table=2,
        Table2D=4,
        Mix=Params|Table|Table2D
    }
}
