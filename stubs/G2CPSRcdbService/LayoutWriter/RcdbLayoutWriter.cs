// Stand-in for the maker's tool that ships each RCDB version's upgrade inputs (not in this tree): from
// the model database loaded by DBService it writes, under a program folder,
//   RCDB/DMR/<file id>             the default RCDB file of each database file with blocks (GenFile's
//                                  MakeRcdb, as TemplateFactory makes a new template's stores), which
//                                  CPSPlugStarter copies to CPSPlugins/<version>/DMR;
//   RcdbJsons/<RCDB version>.txt   the layout the merge stand-in reads (format: ../CRcdbMerge.cs), with
//                                  each parameter's bits where 013's parser reads them.
// Run: RcdbLayoutWriter.exe <program folder> (its XMLToolCompactData.sdf); 058's build runs it (Mono off Windows).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using G2CPSRcdbService;
using GenFile;
using Newtonsoft.Json;
using UtilityHelper;
using WELRITO.Data.DBConfigService;
using WELRITO.DataBaseService;

public static class RcdbLayoutWriter
{
    public static int Main(string[] args)
    {
        DataBaseAdapter.SetDataBasePath(Path.Combine(Path.GetFullPath(args[0]), "XMLToolCompactData.sdf"));
        if (!DataBaseAdapter.Instance.Load().IsLoadSuccess)
            return 1;
        Write(args[0]);
        return 0;
    }

    /// <summary>Writes the upgrade inputs of the loaded model database under folder.</summary>
    public static void Write(string folder)
    {
        var dmr = Directory.CreateDirectory(Path.Combine(folder, "RCDB", "DMR")).FullName;
        var layout = new List<RcdbFileLayout>();
        foreach (var file in DataBaseAdapter.Instance.Files.Where(x => x.Blocks != null && x.Blocks.Count > 0))
        {
            byte[] data = new byte[128];
            int size = 0;
            // A file GenFile can't make (TemplateFactory leaves it out of a new template too) gets no default file.
            if (new MakeRcdb().CreateFile(file, ref data, ref size, UserTypeId.RCPS, null))
                File.WriteAllBytes(Path.Combine(dmr, file.Id.ToString()), data);
            else
                System.Console.WriteLine("RcdbLayoutWriter: GenFile makes no default RCDB file for file " + file.Id);
            layout.Add(new RcdbFileLayout
            {
                Id = file.Id,
                Blocks = file.Blocks.Select(block => new RcdbBlockLayout
                {
                    Id = block.Id,
                    Type = block.BlockType,
                    RowSize = block.GetBlockSize(),
                    RowCount = block.XLength,
                    Params = block.Params.Where(p => !p.IsAssistParam && p.Len != 0).Select(p => new RcdbParamLayout
                    {
                        Id = p.Id,
                        Offset = DBConfigCommon.CalulateParamOffset(p, block) * 8 + (p.IsBit() ? DBConfigCommon.GetBitParamBitOffset(p, block) : 0),
                        Size = p.IsBit() ? p.Len : DBConfigCommon.CalculateParamLen(p) * 8,
                    }).ToList(),
                }).ToList(),
            });
        }
        var jsons = Directory.CreateDirectory(Path.Combine(folder, "RcdbJsons")).FullName;
        File.WriteAllText(Path.Combine(jsons, DataBaseAdapter.Instance.GetCurrentRcdbVersion() + ".txt"), JsonConvert.SerializeObject(layout, Formatting.Indented));
    }
}
