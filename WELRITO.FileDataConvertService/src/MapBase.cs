/*
 * Base for map definitions, holding the lists of source aliases and a single destination alias in
 * each language; it declares no behaviour of its own.
 */
using System.Collections.Generic;
using DotNet.Log4Net.LogBuilder;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    public abstract class MapBase
    {
        public List<string> AliasCn { get; set; }
        public List<string> AliasEn { get; set; }
        public string DestAliasCn { get; set; }
        public string DestAliasEn { get; set; }
    }
}
