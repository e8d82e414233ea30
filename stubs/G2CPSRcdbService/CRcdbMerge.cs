// Stand-in for the maker's native RCDB merge library (G2CPSRcdbService), which 059's template upgrade
// calls; own code, written from that caller. The merge goes by id, through each version's layout.
//
// Layout file (RcdbJsons/<RCDB version>.txt, this stand-in's format; LayoutWriter/ writes it from a
// model database, 058's build for the program's version): a JSON array of files,
//   [{"Id": file id, "Blocks": [{"Id": block id, "Type": the database's block type,
//     "RowSize": bytes of one row (record), "RowCount": the rows the block holds at most,
//     "Params": [{"Id": parameter id, "Offset": first bit in the row, "Size": bits}]}]}]
// with the positions the program's own parser reads (013 DBConfigCommon; bit n of a row is bit n % 8
// of byte n / 8). The RCDB files are the RCDB stand-in's regions, read and written through 044.
//
// UpgradeRcdb: every file of newDmrPath (the new version's default files, named by file id) whose
// old file stands in oldRcdbPath takes the old values of each block and parameter id that both
// layouts hold, row by row (a 2D block page by page): the rows of a table become as many as the old
// one had, up to what the new default file's block holds, added rows starting as copies of the new
// default's first row (RowSize zero bytes when it has none).
// Blocks, parameters and files that only the new version has keep their defaults.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Rcdb2CLR;

namespace G2CPSRcdbService
{
    public class CRcdbMerge
    {
        public string ModelNumber { get; set; }

        /// <summary>0 when merged; 1 when a folder or layout file is missing, or a file does not read.</summary>
        public int UpgradeRcdb(string oldRcdbPath, string oldDmrPath, string newDmrPath, string newRcdbJsonPath)
        {
            if (!Directory.Exists(oldRcdbPath) || !Directory.Exists(newDmrPath) || !File.Exists(oldDmrPath) || !File.Exists(newRcdbJsonPath))
                return 1;
            var oldLayout = JsonConvert.DeserializeObject<List<RcdbFileLayout>>(File.ReadAllText(oldDmrPath));
            var newLayout = JsonConvert.DeserializeObject<List<RcdbFileLayout>>(File.ReadAllText(newRcdbJsonPath));
            foreach (var target in Directory.GetFiles(newDmrPath))
            {
                var source = Path.Combine(oldRcdbPath, Path.GetFileName(target));
                var oldFile = oldLayout.FirstOrDefault(x => x.Id.ToString() == Path.GetFileName(target));
                var newFile = newLayout.FirstOrDefault(x => x.Id.ToString() == Path.GetFileName(target));
                if (!File.Exists(source) || oldFile == null || newFile == null)
                    continue;
                using (Rcdb2 from = new Rcdb2(), to = new Rcdb2())
                {
                    if (from.LoadRcdb(File.ReadAllBytes(source)) != 0 || to.LoadRcdb(File.ReadAllBytes(target)) != 0)
                        return 1;
                    foreach (var block in newFile.Blocks)
                    {
                        var oldBlock = oldFile.Blocks.FirstOrDefault(x => x.Id == block.Id);
                        if (oldBlock != null && from.GetBlockSize(block.Id) >= 0 && to.GetBlockSize(block.Id) >= 0)
                            MergeBlock(from, to, oldBlock, block);
                    }
                    byte[] data = null;
                    int size = to.Serialize(ref data);
                    if (size <= 0)
                        return 1;
                    File.WriteAllBytes(target, data.Take(size).ToArray());
                }
            }
            return 0;
        }

        private static void MergeBlock(Rcdb2 from, Rcdb2 to, RcdbBlockLayout oldBlock, RcdbBlockLayout block)
        {
            if (to.GetBlockType(block.Id) != 2)
            {
                MergeRows(from, to, oldBlock, block, -1);
                return;
            }
            int pages = Math.Min(from.GetBlockOeCount(block.Id), to.GetBlockMaxOeCount(block.Id));
            while (to.GetBlockOeCount(block.Id) < pages && to.AddOe(block.Id) >= 0)
            {
            }
            if (to.GetBlockOeCount(block.Id) > pages)
                to.RemoveOe(block.Id, pages, to.GetBlockOeCount(block.Id) - pages);
            for (int page = 0; page < pages; page++)
                MergeRows(from, to, oldBlock, block, page);
        }

        /// <summary>The rows of the block (page -1) or of one page of a 2D block.</summary>
        private static void MergeRows(Rcdb2 from, Rcdb2 to, RcdbBlockLayout oldBlock, RcdbBlockLayout block, int page)
        {
            int id = block.Id;
            Func<Rcdb2, int> count = r => page < 0 ? r.GetBlockIeCount(id) : r.GetBlockIeCount(id, page);
            Func<Rcdb2, int, byte[]> read = (r, row) =>
            {
                var data = new byte[page < 0 ? r.GetBlockIeSize(id, row) : r.GetBlockIeSize(id, page, row)];
                if (page < 0) r.GetBlockIeData(id, row, ref data); else r.GetBlockIeData(id, page, row, ref data);
                return data;
            };
            int rows = Math.Min(count(from), page < 0 ? to.GetBlockMaxIeCount(id) : to.GetBlockMaxIeCount(id, page));
            var first = count(to) > 0 ? read(to, 0) : new byte[block.RowSize];
            if (count(to) < rows)
            {
                var added = Enumerable.Repeat(first, rows - count(to)).ToArray();
                if (page < 0) to.AddIe(id, added); else to.AddIe(id, page, added);
            }
            if (count(to) > rows)
            {
                if (page < 0) to.RemoveIe(id, rows, count(to) - rows); else to.RemoveIe(id, page, rows, count(to) - rows);
            }
            for (int row = 0; row < rows; row++)
            {
                byte[] source = read(from, row), target = read(to, row);
                foreach (var param in block.Params)
                {
                    var old = oldBlock.Params.FirstOrDefault(x => x.Id == param.Id);
                    for (int bit = 0; old != null && bit < Math.Min(old.Size, param.Size); bit++)
                        CopyBit(source, old.Offset + bit, target, param.Offset + bit);
                }
                if (page < 0) to.SetBlockIeData(id, row, target); else to.SetBlockIeData(id, page, row, target);
            }
        }

        private static void CopyBit(byte[] source, int from, byte[] target, int to)
        {
            if (from / 8 >= source.Length || to / 8 >= target.Length)
                return;
            int mask = 1 << (to % 8);
            if ((source[from / 8] >> (from % 8) & 1) != 0)
                target[to / 8] |= (byte)mask;
            else
                target[to / 8] &= (byte)~mask;
        }
    }

    /// <summary>A file of a layout file (RcdbJsons/&lt;version&gt;.txt).</summary>
    public class RcdbFileLayout
    {
        public int Id { get; set; }
        public List<RcdbBlockLayout> Blocks { get; set; } = new List<RcdbBlockLayout>();
    }

    public class RcdbBlockLayout
    {
        public int Id { get; set; }
        public int Type { get; set; }
        public int RowSize { get; set; }
        public int RowCount { get; set; }
        public List<RcdbParamLayout> Params { get; set; } = new List<RcdbParamLayout>();
    }

    public class RcdbParamLayout
    {
        public int Id { get; set; }
        public int Offset { get; set; }
        public int Size { get; set; }
    }
}
