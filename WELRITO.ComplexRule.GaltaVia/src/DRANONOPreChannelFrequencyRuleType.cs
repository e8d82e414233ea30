namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Indexes of DRANONOPreChannelFrequencyRule's initiative parameters, as its copy .2 reads them (index 0 the raster
    /// index, 1 the band's start frequency, 2 the centre offset).
    /// </summary>
    public enum DRANONOPreChannelFrequencyRuleType
    {
        DRANONO_CHANNEL_RASTER_INDEX = 0,
        DRANONO_BAND_CLASS_TRUE_START_FREQUENCY = 1,
        DRANONO_CHANNEL_CENTER_OFFSET_INDEX = 2,
    }
}
