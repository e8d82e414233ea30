/*
 * Frees the native object behind each of the three dongle wrappers through
 * DongleHelper4CPP.delete_di and clears the pointer, so a second call frees nothing twice.
 */
namespace DongleHelper4CSharp
{
    // The native instance each wrapper owns is freed once; the wrapper then holds null.
    public partial class DongleBaseClr
    {
        private unsafe void ReleaseInstance()
        {
            if (_instance != null)
                DongleHelper4CPP.delete_di(_instance);
            _instance = null;
        }
    }

    public partial class DongleSingleClr
    {
        /// <summary>
        /// Wraps a pointer created elsewhere; from then on the wrapper frees it on release.
        /// </summary>
        internal unsafe DongleSingleClr(DongleSingle* instance)
        {
            _instance = instance;
        }

        private unsafe void ReleaseInstance()
        {
            if (_instance != null)
                DongleHelper4CPP.delete_di(_instance);
            _instance = null;
        }
    }

    public partial class DongleErrorCodeClr
    {
        private unsafe void ReleaseInstance()
        {
            if (_instance != null)
                DongleHelper4CPP.delete_di(_instance);
            _instance = null;
        }
    }
}
