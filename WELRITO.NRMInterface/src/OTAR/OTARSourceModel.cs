/*
 * Per-radio key input for EncryptOTARKey. Both changed flags start true and both result codes
 * start at zero.
 */
namespace WELRITO.NRMInterface.OTAR
{
    public class OTARSourceModel
    {
        public string radioID = null;
        public string StoreKeyPBValue = null;
        public string TransmitKeyPBValue = null;
        public bool TransmitKeyIsChanged = true;
        public bool StoreKeyIsChanged = true;
        public int nResTransmit = 0;
        public int nResStore = 0;
    }
}
