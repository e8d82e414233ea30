/*
 * Contract for importing sheets from a file, exporting sheets to one, and producing text through a
 * Group-and-int callback.
 */
using System;
using System.Collections.Generic;

namespace WELRITO.Plug.Excle.IService
{
    public interface IExcleService
    {
        List<SheetInfo> Import(string filePath);
        void Export(List<SheetInfo> sheets, string filePath);
        string GetTerminalData(string filePath, int terminalDataType, Func<Group, int, string> predicate);
    }
}
