/*
 * Pairs Chinese and English lists of source parameter aliases with one destination parameter alias
 * per language.
 */
using System.Collections.Generic;

public class RowOrientateItem
{
    public List<string> SourceOrientateParamAliasCn { get; set; }

    public List<string> SourceOrientateParamAliasEn { get; set; }

    public string DestOrientateParamAliasCn { get; set; }

    public string DestOrientateParamAliasEn { get; set; }
}
