/*
 * Converts each imported group list row's frequency into three indexed parameters (band, carrier
 * number and channel offset) and rewrites the destination frequency from them. ImportConvert
 * requires the source and destination tables to have the same row count and pairs rows by
 * position. SetSelectFolder does the arithmetic for each row, trying the four candidate offsets
 * that GetOffset supplies.
 */
using System;
using System.Globalization;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.DataConvertService
{
	class DMOGroupListImport : ImportConvertBase
	{
		private readonly int _groupListBlockId = 561;
        private readonly int _frequencyParamId = 2113;
        private readonly int _channelOffsetParamId = 496;
        private readonly int _carrierNumberParamId = 497;
        private readonly int _frequencyBandParamId = 498;


		public DMOGroupListImport()
		{
            BlockId = _groupListBlockId;
		}

		public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
		{
            if (sourceData == null || businessData == null || template == null)
                return;

            if (!(sourceData is TableInformation))
                return;

			BlockData destBlockData = BlockDataFactory.Instance.FindBlockData(_groupListBlockId, template, false);
			if (destBlockData == null || destBlockData.Table == null)
				return; 

			TableParam destTable = destBlockData.Table;

            TableInformation importTable = sourceData as TableInformation;
		    // Mismatched row counts stop the whole import, because rows are matched only by index.
		    if (importTable.TableData == null || !importTable.TableData.Any() 
                || importTable.TableData.Count != destTable.RowParams.Count)
		        return; 

		    for (int i = 0; i < importTable.TableData.Count; i++)
		    {
		        SetSelectFolder(importTable.TableData[i], destTable.RowParams[i]);
		    }
		}

	    private void SetSelectFolder(ParamGroupInformation sourceRow, RowItemParam destRow)
	    {
            ParamInformation sourceFreqParam = sourceRow.GetParamInformation(_frequencyParamId);
            ParamBase destFreqParam = destRow.GetParamByParamId(_frequencyParamId);

            ParamBase destChOffsetParam = destRow.GetParamByParamId(_channelOffsetParamId);
            ParamBase destCarrierParam = destRow.GetParamByParamId(_carrierNumberParamId);
            ParamBase destFreqBandParam = destRow.GetParamByParamId(_frequencyBandParamId);
	        if (sourceFreqParam == null || destChOffsetParam == null
	            || destCarrierParam == null || destFreqBandParam == null)
	            return;

            // The frequency is parsed with the invariant culture, and the band is its hundreds
            // part, so 450.00625 gives band 4.
            double freq = double.Parse(sourceFreqParam.Value, CultureInfo.InvariantCulture);
            int freqBand = (int)(freq/100);

            int chOffSetIndex = -1;
            double ramValue = -1;

	        // Offsets are tried in code order 0, +0.00625, -0.00625, +0.0125, and the first one
	        // that leaves a whole multiple of 0.025 once the band is removed wins. For 450.00625,
	        // offset 0 gives 50.00625/0.025 = 2000.25 and fails, while the next gives 50.0/0.025 =
	        // 2000 and passes, so the offset index is 1 and the carrier is 2000. Rounding to 6
	        // places absorbs floating-point error.
	        for (int i = 0; i <= 3; i++)
	        {
   	            double carrierNumber = (freq - freqBand*100 - GetOffset(i, out ramValue))/0.025 ;
	            if (Math.Round(carrierNumber, 6) == Convert.ToInt32(Math.Round(carrierNumber)))
	            {
	                chOffSetIndex = i;
	                break;
	            }
	        }
	        // If no offset matched, chOffSetIndex stays -1 and ramValue holds the last offset
	        // tried, 0.0125.
	        int carrierIndex = (int) Math.Round((freq - freqBand*100 - ramValue)/0.025);

            // The rebuilt frequency is multiplied by 1,000,000 before it is stored as text.
            destFreqParam.Value = ((freqBand * 100 + carrierIndex * 0.025 + ramValue)*1000000).ToString();

            destFreqBandParam.SetRamValue(freqBand.ToString());
            destCarrierParam.SetRamValue(carrierIndex.ToString());
            destChOffsetParam.SetRamValue(chOffSetIndex.ToString());
	    }

	    /// <summary>
	    /// Maps offset codes 0–3 to an offset, returning it and also passing it out through
	    /// ramValue; any other code gives -1.
	    /// </summary>
	    private double GetOffset(int offsetCode, out double ramValue)
	    {
            switch (offsetCode)
            {
                case 0:
                    ramValue = 0;
                    return 0;
                case 1:
                    ramValue = 0.00625;
                    return 0.00625;
                case 2:
                    ramValue = -0.00625;
                    return -0.00625;
                case 3:
                    ramValue = 0.0125;
                    return 0.0125;
                default:
                    ramValue = -1;
                    return -1;
            }
	    }

	}
}
