/*
 * Static delegate slots for delete and add permission checks. Each stays null until some code
 * assigns a function, and invoking one while it is null throws.
 */
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;

namespace WELRITO.ComplexRule
{
    public static class G2SpecialHelper
    {
        public static Func<Table2dParam, ICollection<TableParam>, TemplateBase, bool> CanDeleteFolders;
        public static Func<TemplateBase, string, int, bool> CanAddTableParam;
        public static Func<TableParam,  ICollection<int>, bool> CanDeleteMPT1343SchemeRows;
    }
}
