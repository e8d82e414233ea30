/*
 * Enumerations that classify a data file by generation and data kind, plus language and sheet
 * layout values.
 */
namespace WELRITO.FileDataDefine
{
    /// <summary>
    /// GetUid writes these member names into its hyphen-joined uid, so renaming a member here or in
    /// FileDataType changes every uid built from it.
    /// </summary>
    public enum FileGenerationType
    {
        FirstGeneration,
        SecondGeneration,
        OtherFile
    }

    public enum FileDataType
    {
        Conventional,
        Trunk,
        DMO,
        DRANONO,
        ActiveDirectoryDomain,
        Common,
        Table,
        Table2D,
        Date,
        Definition,
        Data,
        TFTS_TS,
        TFTS_ST,
        IXSANIX_ACT,
        IXSANIX_RLT,
        NetElementFile,
        LorbenoFile,
    }

    public enum LanguageType
    {
        Chinese,
        English,
    }

    /// <summary>
    /// Values start at 1, so default(SheetType) matches none of the named members.
    /// </summary>
    public enum SheetType
    {
        Group = 1,
        Table = 2,
        SimpleTable2D = 3,
        Table2D = 4
    }
}
