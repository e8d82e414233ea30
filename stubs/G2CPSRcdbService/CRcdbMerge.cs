// Stand-in for the maker's native RCDB merge library (G2CPSRcdbService), which 059's template upgrade
// calls: a plain file-level merge, not the maker's record-level one. The new version's files (a copy
// in newDmrPath) take the old template's file of the same name; files the new version adds keep their
// defaults. The two JSON layout descriptions are checked for presence only.
using System.IO;

namespace G2CPSRcdbService
{
    public class CRcdbMerge
    {
        public string ModelNumber { get; set; }

        /// <summary>0 when merged; 1 when a folder or layout file is missing.</summary>
        public int UpgradeRcdb(string oldRcdbPath, string oldDmrPath, string newDmrPath, string newRcdbJsonPath)
        {
            if (!Directory.Exists(oldRcdbPath) || !Directory.Exists(newDmrPath) || !File.Exists(oldDmrPath) || !File.Exists(newRcdbJsonPath))
                return 1;
            foreach (var oldFile in Directory.GetFiles(oldRcdbPath))
            {
                var target = Path.Combine(newDmrPath, Path.GetFileName(oldFile));
                if (File.Exists(target))
                    File.Copy(oldFile, target, true);
            }
            return 0;
        }
    }
}
