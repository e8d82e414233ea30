// TMP scratch only
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
namespace WELRITO.Special {
 public class QueryMPT1343Scheme { public static QueryMPT1343Scheme Instance; public List<string> GetNps(DialIdType d, string s)=>null; public Dictionary<string,string> GetSchemeRowFns(DialIdType d,string s)=>null; public string GetUsableID_In1343scheme(List<string> e, string s, int n, DialIdType d, List<string> nps, Dictionary<string,string> f)=>null; }
 public class P3InnerTableParam { public P3InnerTableParam(int index, ParamBase callIdParam, int callValue, int callTypeValue, RowItemParam row){} public int CallIdMax; public int CallIdMin; }
}
