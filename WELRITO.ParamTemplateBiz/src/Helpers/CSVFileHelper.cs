using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace WELRITO.ParamTemplateBiz.Helpers
{
    /// <summary>
    /// Writes the parameter table of a template (TemplateViewModel's export CSV) as a CSV file:
    /// a header of the column names, then one line a row; a value with a comma, quote or line
    /// break is quoted.
    /// </summary>
    public static class CSVFileHelper
    {
        public static void SaveCSV(DataTable table, string filePath)
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Join(",", table.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName))));
            foreach (DataRow row in table.Rows)
            {
                sb.AppendLine(string.Join(",", row.ItemArray.Select(v => Quote(v == null ? string.Empty : v.ToString()))));
            }
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }

        private static string Quote(string value)
        {
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
