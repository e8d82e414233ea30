/*
 * Lazily created shared instance that holds one public flag, IsCanadd, which starts true and can
 * be read or set by any caller.
 */
namespace WELRITO.Special
{
    public class CheckFavouriteFolderCanAdd
    {
        private static CheckFavouriteFolderCanAdd _instance;
        public static CheckFavouriteFolderCanAdd Instance
        {
            get
            {
                if (_instance == null) 
                    _instance = new CheckFavouriteFolderCanAdd();

                return _instance;
            }
        }

        public bool IsCanadd = true;
    }
}
