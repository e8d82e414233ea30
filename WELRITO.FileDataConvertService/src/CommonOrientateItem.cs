/*
 * Holds Chinese and English lists of source parameter aliases, paired with one fixed orientate
 * value per language.
 */
using System.Collections.Generic;

public class CommonOrientateItem
{
    public List<string> SourceOrientateParamAliasCn { get; set; }

    public List<string> SourceOrientateParamAliasEn { get; set; }

    public string OrientateValueCn { get; set; }

    public string OrientateValueEn { get; set; }
}
