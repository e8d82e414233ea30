/*
 * Refuses to delete channel rows on S35 models when a zone would be left with no surviving channel
 * and every unreferenced channel is also being deleted. Delete runs the digital check first, and
 * runs the analog check only if the digital result still reports success. Each check reads the
 * zone tables in block 7, keeps the visible zones of its kind, and compares the channel numbers
 * they reference with the rows being deleted.
 */
using DotNet.Language;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Linq;

namespace WELRITO.Special
{
    public class S35DeleteInterception
    {
        public static SpecialResult Delete(TemplateBase template, TableParam table, System.Collections.Generic.List<int> selectIndexs)
        {
            SpecialResult result = new SpecialResult();
            if (!template.ModelNumber.IsS35()) return result;
            result = DigitalCHInterception(template, table, selectIndexs);
            if (!result.IsSucesses) return result;
            result = AnalogCHInterception(template, table, selectIndexs);
            return result;
        }

        private static SpecialResult DigitalCHInterception(TemplateBase template, TableParam table, System.Collections.Generic.List<int> selectIndexs)
        {
            SpecialResult result = new SpecialResult();
            if (table.BlockID != 1) return result;
            Table2dParam telTable = BlockDataFactory.Instance.FindBlockData(7, template).Table2D;
            // Selected indexes are zero-based, but zone rows store one-based channel numbers as
            // strings, so 0 becomes "1".
            var deleteIndexs = selectIndexs.Select(x => (x + 1).ToString()).ToList();
            // First throws if a zone lacks attached data 6908. Zones whose entry is "0" are
            // checked here, and the analog check takes "1".
            var zones = telTable.TableParams.Where(x => x.AttachedData.First(m => m.Id == 6908).Value == "0" && x.Visiable).ToList();
            var usedIndexs = zones.SelectMany(x => x.RowParams).Select(x => x.GetParamByParamId(135).Value).ToList();
            // Holds channel numbers not referenced by any checked zone. The query is lazy and is
            // re-evaluated inside the loop.
            var emptyIndexs = table.RowParams.Select(x => (table.RowParams.IndexOf(x) + 1).ToString()).Where(x => !usedIndexs.Contains(x));
            for (int i = 0; i < zones.Count; i++)
            {
                var zone = zones[i];
                // True when every row of the zone points at a deleted channel, or when the zone
                // has no rows. Example: with three channels and a zone using 1 and 2, deleting 1
                // and 2 leaves unreferenced channel 3, so the delete passes. Deleting all three
                // fails and names the zone.
                if (zone.RowParams.Where(x => !deleteIndexs.Contains(x.GetParamByParamId(135).Value)).Count() == 0)
                {
                    if (emptyIndexs.Where(x => !deleteIndexs.Contains(x)).Count() == 0)
                    {
                        result.IsSucesses = false;
                        result.Msg = string.Format(LanguagePackage.FindKey(@"ZoneCHEmptyTip"), zone.Name);
                        // Only the first failing zone is reported.
                        break;
                    }
                }
            }
            return result;
        }

        private static SpecialResult AnalogCHInterception(TemplateBase template, TableParam table, System.Collections.Generic.List<int> selectIndexs)
        {
            SpecialResult result = new SpecialResult();
            // Runs the same test as the digital check, for table block 4 and zones whose 6908
            // entry is "1".
            if (table.BlockID != 4) return result;
            var telTable = BlockDataFactory.Instance.FindBlockData(7, template).Table2D;
            var zones = telTable.TableParams.Where(x => x.AttachedData.First(m => m.Id == 6908).Value == "1" && x.Visiable).ToList();
            var usedIndexs = zones.SelectMany(x => x.RowParams).Select(x => x.GetParamByParamId(135).Value).ToList();
            var emptyIndexs = table.RowParams.Select(x => (table.RowParams.IndexOf(x) + 1).ToString()).Where(x => !usedIndexs.Contains(x));
            var deleteIndexs = selectIndexs.Select(x => (x + 1).ToString()).ToList();
            for (int i = 0; i < zones.Count; i++)
            {
                var zone = zones[i];
                if (zone.RowParams.Where(x => !deleteIndexs.Contains(x.GetParamByParamId(135).Value)).Count() == 0)
                {
                    if (emptyIndexs.Where(x => !deleteIndexs.Contains(x)).Count() == 0)
                    {
                        result.IsSucesses = false;
                        result.Msg = string.Format(LanguagePackage.FindKey(@"ZoneCHEmptyTip"), zone.Name);
                        break;
                    }
                }
            }
            return result;
        }
    }
}
