/*
 * Dictionary of 2D tables keyed by integer, where adding a duplicate key throws.
 */
using System;
using System.Collections.Generic;

namespace WELRITO.InterActionData
{
    public class Table2DsInformation : Dictionary<Int32, Table2DInformation>
    {

    }
}
