/*
 * Per-radio output of EncryptOTARKey: store and transmit key values, each paired with its own
 * random-data string.
 */
namespace WELRITO.NRMInterface.OTAR
{
    public class OTAREncryptModel
    {
        public string radioID = null;
        public string StoreKeyPBValue = null;
        public string TransmitKeyPBValue = null;
        public string RandomDataforStoreKey;
        public string RandomDataforTransmitKey;
    }
}
