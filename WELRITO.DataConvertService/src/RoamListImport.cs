/*
 * Refills the pages of block 575 from imported page data. Entries are kept only when their name
 * matches a digital channel of block 1 or the current-channel text. The constructor registers the
 * parameter ids, the target block and the dependency. ImportConvert then numbers the digital
 * channels by row position through GetAliases and writes each kept entry as an index and name pair
 * through SetRowValues. A page left without matches gets one current-channel row.
 */
namespace WELRITO.DataConvertService
{
  using DotNet.Language;
  using WELRITO.BusinessData;
  using WELRITO.Data.BusinessData;
  using WELRITO.DataManager;
  using WELRITO.ErrorService;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// ÂºïÂÖ•ÂàóË°®-ÊºîÊéíË°®ÂêØÁî®ÈÄöÈÅìËΩ¨Êç¢Á±ª
  /// </summary>
  class RoamListImport : ImportConvertBase
  {
    #region ÁßÅÊúâÂ≠óÊÆµ

    /// <summary>
    /// Êï∞Â≠óÈÄöÈÅì‰∏öÂä°Âùó
    /// </summary>
    private readonly int _digitalChannelBlockId = 1;

    /// <summary>
    /// Êï∞Â≠óÈÄöÈÅìÂà´Âêç
    /// </summary>
    private readonly int _digitalChannelAliasParamId = 1;

    /// <summary>
    /// ÊºîÊéíË°®Âà´Âêç
    /// </summary>
    private readonly int _scanAliasParamId = -6;

    /// <summary>
    /// ÈÄöÈÅìÁ¥¢Âºï
    /// </summary>
    private readonly int _channelIndexParamId = 823;

    /// <summary>
    /// ÂΩìÂâçÈÄöÈÅìÁ¥¢Âºï
    /// </summary>
    private readonly int _currentChanelIndex = 65535;

    #endregion

    #region ÊûÑÈÄ†ÂáΩÊï∞

    public RoamListImport()
    {
      ParamIds.Add(_scanAliasParamId);
      ParamIds.Add(_channelIndexParamId);
      BlockId = 575;
      DependencyItems.Add(new DependencyItem(_digitalChannelBlockId, _digitalChannelAliasParamId));
    }
    
    #endregion

    #region ÂÖ¨ÂÖ±ÊñπÊ≥ï

    public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
    {
      if (sourceData == null || businessData == null || template == null)
      {
        return;
      }

      if (!(sourceData is Table2DInformation))
      {
        return;
      }

      var table2DInformation = sourceData as Table2DInformation;

      // Êü•ÊâæÊï∞Â≠óÈÄöÈÅì‰∏öÂä°Âùó
      var digitalChannelBlockData = businessData.TablesData.FirstOrDefault(p => p.BlockId == _digitalChannelBlockId);

      // Missing block 1 in the file data is an error, while a missing template block below only
      // ends the import with nothing changed.
      if (digitalChannelBlockData == null)
      {
        throw new ErrorCodeException(1245187);
      }

      // Êü•ÊâæÊï∞Â≠óÈÄöÈÅì‰∏öÂä°ÂùóÊï∞ÊçÆ
      var digitalChannelBlock = BlockDataFactory.Instance.FindBlockData(_digitalChannelBlockId, template);
      if (digitalChannelBlock == null || digitalChannelBlock.Table == null)
      {
        return;
      }
      // Keys are 1-based row positions in the digital channel table, so names in rows 0 and 1
      // become {1: first, 2: second}, and these keys are the index values written into the rows.
      var digitalChannelAliases = GetAliases(digitalChannelBlock.Table, _digitalChannelAliasParamId, 1);

      // Êü•ÊâæÊºîÊéíË°®‰∏öÂä°Âùó
      var roamListTable = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template).Table2D;
      // Falls back to the key itself when the language package has no text, so the comparison and
      // the fallback row still have a name.
      var currentChanelTxt = LanguagePackage.FindKey("CurrentChanel");
      if (string.IsNullOrEmpty(currentChanelTxt))
      {
        currentChanelTxt = "CurrentChanel";
      }

      for (int i = 0; i < table2DInformation.TablesData.Count; i++)
      {
        TableInformation tableData = table2DInformation.TablesData[i];

        // Source page i overwrites destination page i after its rows are cleared, and further
        // source pages are appended with AddPage.
        TableParam tableParam = null;
        if (i < roamListTable.TableParams.Count)
        {
          tableParam = roamListTable.TableParams[i];
          tableParam.RowParams.Clear();
        }
        else
        {
          tableParam = roamListTable.AddPage();
        }

        tableParam.Name = tableData.Name;

        foreach (var paramGroup in tableData.TableData)
        {
          var aliasParam = paramGroup.ParamsData.FirstOrDefault(p => p.Id == _scanAliasParamId);
          if (aliasParam != null && !string.IsNullOrEmpty(aliasParam.Value))
          {
            // When nothing matches, FirstOrDefault on a dictionary yields a pair with a null
            // Value, and the empty check below treats that as no digital channel.
            var digitalChannelAlias = digitalChannelAliases.FirstOrDefault(p => p.Value == aliasParam.Value);
            if (!string.IsNullOrEmpty(digitalChannelAlias.Value))
            {
              var row = new RowItemParam(roamListTable.DataTemplate);
              SetRowValues(row, digitalChannelAlias.Key, aliasParam.Value);
              tableParam.RowParams.Add(row);
            }
            else if (aliasParam.Value.Equals(currentChanelTxt))
            {
              var row = new RowItemParam(roamListTable.DataTemplate);
              SetRowValues(row, _currentChanelIndex, currentChanelTxt);
              tableParam.RowParams.Add(row);
            }
          }
        }

        // Names matching neither a digital channel nor the current-channel text are dropped, and a
        // page emptied that way gets one row with index 65535.
        if (!tableParam.RowParams.Any())
        {
          var row = new RowItemParam(roamListTable.DataTemplate);
          SetRowValues(row, _currentChanelIndex, currentChanelTxt);
          tableParam.RowParams.Add(row);
        }
      }
    }

    #endregion

    #region ÁßÅÊúâÊñπÊ≥ï

    /// <summary>
    /// If the index or virtual name parameter is missing, the row keeps its template defaults and
    /// the caller still adds it. Otherwise both values are written, the name is linked to its index
    /// and the row is locked.
    /// </summary>
    private void SetRowValues(RowItemParam row, int index, string alias)
    {
      if (row == null)
      {
        return;
      }

      var indexParam = row.GetParamByParamId(_channelIndexParamId);
      var aliasParam = row.GetVirtualParamById(_scanAliasParamId);

      if (indexParam == null || aliasParam == null)
      {
        return;
      }

      indexParam.Value = index.ToString();
      aliasParam.Value = alias;
      aliasParam.IndexPb = indexParam;
      row.CanEdit = false;
    }

    /// <summary>
    /// Rows without the parameter are skipped but still use up their number, so rows A, (none), C
    /// with startIndex 1 give {1: A, 3: C}.
    /// </summary>
    private Dictionary<int, string> GetAliases(TableParam table, int aliasId, int startIndex)
    {
      var aliases = new Dictionary<int, string>();

      if (table == null || !table.RowParams.Any())
      {
        return aliases;
      }

      for (int i = 0; i < table.RowParams.Count; i++)
      {
        var aliasParam = table.RowParams[i].GetParamByParamId(aliasId);
        if (aliasParam != null)
        {
          aliases.Add(i + startIndex, aliasParam.UiValue);
        }
      }
      return aliases;
    }

    #endregion
  }
}
