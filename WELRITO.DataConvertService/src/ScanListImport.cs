/*
 * Refills the pages of block 619 from imported page data, then sets each page's two priority
 * channels. Entries are kept when their name matches a digital channel of block 1, an analog
 * channel of block 4 or the current-channel text. GetAliases numbers both channel tables by row
 * position from 1. SetRowValues writes each kept entry as index, type and name, with type 0 for
 * digital and 1 for analog. Once a page's rows are written, SetTablePriorityChannelValues
 * renumbers that page's own channels and maps the source priority names onto those numbers.
 */
namespace WELRITO.DataConvertService
{
  using DotNet.Language;
  using WELRITO.BusinessData;
  using WELRITO.Data.BusinessData;
  using WELRITO.DataManager;
  using WELRITO.ErrorService;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// ÂºïÂÖ•ÂàóË°®-Êâ´ÊèèË°®ÂêØÁî®ÈÄöÈÅìËΩ¨Êç¢Á±ª
  /// </summary>
  class ScanListImport : ImportConvertBase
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
    /// Ê®°ÊãüÈÄöÈÅì‰∏öÂä°Âùó
    /// </summary>
    private readonly int _analogChannelBlockId = 4;

    /// <summary>
    /// Ê®°ÊãüÈÄöÈÅìÂà´Âêç
    /// </summary>
    private readonly int _analogChannelAliasParamId = 77;

    /// <summary>
    /// Êâ´ÊèèË°®Âà´Âêç
    /// </summary>
    private readonly int _scanAliasParamId = -7;

    /// <summary>
    /// ÈÄöÈÅìÁ±ªÂûã
    /// </summary>
    private readonly int _channelTypeParamId = 1183;

    /// <summary>
    /// ÈÄöÈÅìÁ¥¢Âºï
    /// </summary>
    private readonly int _channelIndexParamId = 1182;

    /// <summary>
    /// Á¨¨‰∏Ä‰ºòÂÖàÈÄöÈÅì
    /// </summary>
    private readonly int _firstPriorityChannelParamId = 1193;

    /// <summary>
    /// Á¨¨‰∏Ä‰ºòÂÖàÈÄöÈÅìÁ±ªÂûã
    /// </summary>
    private readonly int _firstPriorityChannelTypeParamId = 1194;

    /// <summary>
    /// Á¨¨‰∫å‰ºòÂÖàÈÄöÈÅì
    /// </summary>
    private readonly int _secondPriorityChannelParamId = 1196;

    /// <summary>
    /// Á¨¨‰∫å‰ºòÂÖàÈÄöÈÅìÁ±ªÂûã
    /// </summary>
    private readonly int _secondPriorityChannelTypeParamId = 1197;

    /// <summary>
    /// ÂΩìÂâçÈÄöÈÅìÁ¥¢Âºï
    /// </summary>
    private readonly int _currentChanelIndex = 65535;

    #endregion

    #region ÊûÑÈÄ†ÂáΩÊï∞

    /// <summary>
    /// Registers the parameters this conversion reads or writes: the alias -7, index 1182 and type
    /// 1183, and the first and second priority channel pairs 1193/1194 and 1196/1197.
    /// </summary>
    public ScanListImport()
    {
      ParamIds.Add(_scanAliasParamId);
      ParamIds.Add(_channelTypeParamId);
      ParamIds.Add(_channelIndexParamId);
      ParamIds.Add(_firstPriorityChannelParamId);
      ParamIds.Add(_firstPriorityChannelTypeParamId);
      ParamIds.Add(_secondPriorityChannelParamId);
      ParamIds.Add(_secondPriorityChannelTypeParamId);
      BlockId = 619;
      DependencyItems.Add(new DependencyItem(_digitalChannelBlockId, _digitalChannelAliasParamId));
      DependencyItems.Add(new DependencyItem(_analogChannelBlockId, _analogChannelAliasParamId));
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

      // Êü•ÊâæÊ®°ÊãüÈÄöÈÅì‰∏öÂä°Âùó
      var analogChannelBlockData = businessData.TablesData.FirstOrDefault(p => p.BlockId == _analogChannelBlockId);

      // Both channel blocks must be present in the file data or the import fails, while missing
      // template blocks below only stop the import with nothing changed.
      if (digitalChannelBlockData == null || analogChannelBlockData == null)
      {
        throw new ErrorCodeException(1245187);
      }

      // Êü•ÊâæÊï∞Â≠óÈÄöÈÅì‰∏öÂä°ÂùóÊï∞ÊçÆ
      var digitalChannelBlock = BlockDataFactory.Instance.FindBlockData(_digitalChannelBlockId, template);
      if (digitalChannelBlock == null || digitalChannelBlock.Table == null)
      {
        return;
      }
      var digitalChannelAliases = GetAliases(digitalChannelBlock.Table, _digitalChannelAliasParamId, 1);

      // Êü•ÊâæÊ®°ÊãüÈÄöÈÅì‰∏öÂä°ÂùóÊï∞ÊçÆ
      var analogChannelBlock = BlockDataFactory.Instance.FindBlockData(_analogChannelBlockId, template);
      if (analogChannelBlock == null || analogChannelBlock.Table == null)
      {
        return;
      }
      // Digital and analog keys are both 1-based row positions in their own tables, so one index
      // can occur in each, and the type written with the row tells them apart.
      var analogChannelAliases = GetAliases(analogChannelBlock.Table, _analogChannelAliasParamId, 1);

      // Êü•ÊâæÊâ´ÊèèË°®‰∏öÂä°Âùó
      var scanListTable = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template).Table2D;
      var currentChanelTxt = LanguagePackage.FindKey("CurrentChanel");
      if (string.IsNullOrEmpty(currentChanelTxt))
      {
        currentChanelTxt = "CurrentChanel";
      }

      for (int i = 0; i < table2DInformation.TablesData.Count; i++)
      {
        TableInformation tableData = table2DInformation.TablesData[i];

        TableParam tableParam = null;
        // Source page i reuses destination page i after its rows are cleared, and further source
        // pages are appended.
        if (i < scanListTable.TableParams.Count)
        {
          tableParam = scanListTable.TableParams[i];
          tableParam.RowParams.Clear();
        }
        else
        {
          tableParam = scanListTable.AddPage();
        }

        tableParam.Name = tableData.Name;

        foreach (var paramGroup in tableData.TableData)
        {
          var aliasParam = paramGroup.ParamsData.FirstOrDefault(p => p.Id == _scanAliasParamId);
          if (aliasParam != null && !string.IsNullOrEmpty(aliasParam.Value))
          {
            // Digital channels are tried first, so a name present in both tables is written as
            // digital with type 0. A missed lookup gives a pair with a null Value, which the empty
            // check treats as no match.
            var digitalChannelAlias = digitalChannelAliases.FirstOrDefault(p => p.Value == aliasParam.Value);
            if (!string.IsNullOrEmpty(digitalChannelAlias.Value))
            {
              var row = new RowItemParam(scanListTable.DataTemplate);
              SetRowValues(row, digitalChannelAlias.Key, aliasParam.Value, 0);
              tableParam.RowParams.Add(row);
            }
            else
            {
              var analogChannelAlias = analogChannelAliases.FirstOrDefault(p => p.Value == aliasParam.Value);
              if (!string.IsNullOrEmpty(analogChannelAlias.Value))
              {
                var row = new RowItemParam(scanListTable.DataTemplate);
                SetRowValues(row, analogChannelAlias.Key, aliasParam.Value, 1);
                tableParam.RowParams.Add(row);
              }
              else if (aliasParam.Value.Equals(currentChanelTxt))
              {
                var row = new RowItemParam(scanListTable.DataTemplate);
                // The current-channel row gets index 65535 and no type argument, so its type
                // parameter keeps the value the template row started with.
                SetRowValues(row, _currentChanelIndex.ToString(), currentChanelTxt);
                tableParam.RowParams.Add(row);
              }
            }
          }
        }

        // A page with no kept entries gets one current-channel row, so every processed page ends
        // with at least one row.
        if (!tableParam.RowParams.Any())
        {
          var row = new RowItemParam(scanListTable.DataTemplate);
          SetRowValues(row, _currentChanelIndex.ToString(), currentChanelTxt);
          tableParam.RowParams.Add(row);
        }

        // Runs only after the rows are final, because the priority numbering is built from this
        // page's rows.
        SetTablePriorityChannelValues(tableData, tableParam, digitalChannelAliases.Values, analogChannelAliases.Values);
      }
    }

    /// <summary>
    /// Turns the source page's first and second priority channel names into numbers on this page.
    /// If either of the two source parameters or any of the four destination parameters is absent,
    /// nothing changes.
    /// </summary>
    private void SetTablePriorityChannelValues(TableInformation sourceTable, TableParam destTable, IEnumerable<string> digitalChannelAliases, IEnumerable<string> analogChannelAliases)
    {
      if (sourceTable == null || destTable == null)
      {
        return;
      }

      var sourceFirstPriorityChannelParam = sourceTable.AttachParams.SelectMany(p => p.ParamsData).FirstOrDefault(p => p.Id == _firstPriorityChannelParamId);
      var sourceSecondPriorityChannelParam = sourceTable.AttachParams.SelectMany(p => p.ParamsData).FirstOrDefault(p => p.Id == _secondPriorityChannelParamId);
      if (sourceFirstPriorityChannelParam == null || sourceSecondPriorityChannelParam == null)
      {
        return;
      }

      var destFirstPriorityChannelParam = destTable.AttachedData.FirstOrDefault(p => p.Id == _firstPriorityChannelParamId);
      var destFirstPriorityChannelTypeParam = destTable.AttachedData.FirstOrDefault(p => p.Id == _firstPriorityChannelTypeParamId);
      var destSecondPriorityChannelParam = destTable.AttachedData.FirstOrDefault(p => p.Id == _secondPriorityChannelParamId);
      var destSecondPriorityChannelTypeParam = destTable.AttachedData.FirstOrDefault(p => p.Id == _secondPriorityChannelTypeParamId);
      if (destFirstPriorityChannelParam == null || destFirstPriorityChannelTypeParam == null || destSecondPriorityChannelParam == null || destSecondPriorityChannelTypeParam == null)
      {
        return;
      }

      // The page's digital and analog channels are numbered 1, 2, ... in row order, as the scan
      // list's priority channel rules number them, so 0 stays free for None. Entries whose name is
      // not a digital or analog channel name (the current channel) are dropped.
      var scanIndexAliases = new Dictionary<string, string>();
      // Only the names are used, and the keys from GetAliases are dropped. For example, rows D1
      // (digital), current channel and A1 (analog) give {1: D1, 2: A1}.
      foreach (var alias in GetAliases(destTable, _scanAliasParamId, 0).Values)
      {
        if (digitalChannelAliases.Contains(alias) || analogChannelAliases.Contains(alias))
        {
          scanIndexAliases.Add((scanIndexAliases.Count + 1).ToString(), alias);
        }
      }

      // With 0 and 65535 added, the example map is {1: D1, 2: A1, 0: None text, 65535:
      // current-channel text}. Both texts come straight from the language package, without the
      // fallback ImportConvert uses.
      scanIndexAliases.Add("0", LanguagePackage.FindKey("None"));
      scanIndexAliases.Add(_currentChanelIndex.ToString(), LanguagePackage.FindKey("CurrentChanel"));
      // A source name of A1 resolves to key 2. The destination then gets the whole map as its
      // range, the value 2, and type 1 because A1 is an analog name. A name that is not in the map
      // leaves the destination value, type and range unchanged.
      var pair1 = scanIndexAliases.FirstOrDefault(p => p.Value == sourceFirstPriorityChannelParam.Value);
      if (!string.IsNullOrEmpty(pair1.Value))
      {
        destFirstPriorityChannelParam.SetRange(scanIndexAliases, true);
        destFirstPriorityChannelParam.Value = pair1.Key.ToString();
        // Type is 1 only for analog names, so digital names, None and the current channel all get
        // 0.
        if (analogChannelAliases.Contains(sourceFirstPriorityChannelParam.Value))
        {
          destFirstPriorityChannelTypeParam.Value = "1";
        }
        else
        {
          destFirstPriorityChannelTypeParam.Value = "0";
        }
      }

      // Same lookup for the second priority channel, with its own type parameter.
      var pair2 = scanIndexAliases.FirstOrDefault(p => p.Value == sourceSecondPriorityChannelParam.Value);
      if (!string.IsNullOrEmpty(pair2.Value))
      {
        destSecondPriorityChannelParam.SetRange(scanIndexAliases, true);
        destSecondPriorityChannelParam.Value = pair2.Key.ToString();
        if (analogChannelAliases.Contains(sourceSecondPriorityChannelParam.Value))
        {
          destSecondPriorityChannelTypeParam.Value = "1";
        }
        else
        {
          destSecondPriorityChannelTypeParam.Value = "0";
        }
      }
    }

    #endregion

    #region ÁßÅÊúâÊñπÊ≥ï

    /// <summary>
    /// If the type, index or virtual alias parameter is missing, the method returns with the row at
    /// its template defaults, and the caller adds it anyway. The type is written only when given.
    /// The alias is linked to both index and type before the row is locked.
    /// </summary>
    private void SetRowValues(RowItemParam row, string index, string alias, int? type = null)
    {
      if (row == null)
      {
        return;
      }

      var typeParam = row.GetParamByParamId(_channelTypeParamId);
      var indexParam = row.GetParamByParamId(_channelIndexParamId);
      var aliasParam = row.GetVirtualParamById(_scanAliasParamId);

      if (typeParam == null || indexParam == null || aliasParam == null)
      {
        return;
      }

      indexParam.Value = index;
      aliasParam.Value = alias;
      if (type != null)
      {
        typeParam.Value = type.Value.ToString();
      }

      aliasParam.IndexPb = indexParam;
      aliasParam.TypePb = typeParam;
      row.CanEdit = false;
    }

    /// <summary>
    /// Keys are row position plus startIndex, as strings. Rows without the parameter still use up
    /// their number, so rows A, (none), C from 1 give {"1": A, "3": C}.
    /// </summary>
    private Dictionary<string, string> GetAliases(TableParam table, int aliasId, int startIndex)
    {
      var aliases = new Dictionary<string, string>();

      if (table == null || !table.RowParams.Any())
      {
        return aliases;
      }

      for (int i = 0; i < table.RowParams.Count; i++)
      {
        var aliasParam = table.RowParams[i].GetParamByParamId(aliasId);
        if (aliasParam != null)
        {
          aliases.Add((i + startIndex).ToString(), aliasParam.UiValue);
        }
      }
      return aliases;
    }

    #endregion
  }
}
