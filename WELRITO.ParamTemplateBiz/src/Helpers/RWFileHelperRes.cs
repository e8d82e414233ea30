/*
 * Holds a success flag and a message; both the constructor and SetRes overwrite the two together.
 */
namespace WELRITO.ParamTemplateBiz.Helpers
{
    public class RWFileHelperRes
    {
        public bool Res = true;
        public string Msg = "";

        public RWFileHelperRes(bool res, string msg)
        {
            Res = res;
            Msg = msg;
        }
        public void SetRes(bool res, string msg)
        {
            Res = res;
            Msg = msg;
        }

    }
}
