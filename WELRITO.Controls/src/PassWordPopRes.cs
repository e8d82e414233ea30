/*
 * Bundles what PassWordBoxHelper.Show returns: how the password window closed, the text the user
 * typed, and the device check result, each set once in the constructor.
 */
using System;
using WELRITO.Protocol.AppProtocol;
using WELRITO.Service.DeviceService;
using WELRITO.Service.AppService;

namespace WELRITO.Controls
{
    public class PassWordPopRes
    {
        public PassWordResult passWordResult;
        public String userInputePwd;
        public CommandResult pwdCheckRes;

        public PassWordPopRes(PassWordResult pwdRes, String inpute, CommandResult cmdRes)
        {
            passWordResult = pwdRes;
            userInputePwd = inpute;
            pwdCheckRes = cmdRes;
        }
    }
}
