/*
 * Integer-keyed dictionary of tables, where indexing a missing key throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace WELRITO.InterActionData
{
    public class TablesInformation : Dictionary<Int32, TableInformation>
    {

    }
}
