/*
 * Lazily creates one shared instance that reads a configured resolution from app settings once, at
 * construction. It reports each dimension as the larger of that value and the primary screen's
 * size.
 */
using System;
using System.Windows;
using DotNet.Utility;

namespace WELRITO.Framework.Helpers
{
    public class ResolutionHelper
    {
        #region Fields
        private static ResolutionHelper r_resolutionHelper;
        private double _height;
        private double _width;

        private static object r_lock = new object();

        #endregion

        #region Property

        /// <summary>
        /// Double-checked lock: the second null test inside the lock stops two threads that both
        /// saw null from creating separate instances.
        /// </summary>
        public static ResolutionHelper GetInstance
        {
            get
            {
                if (r_resolutionHelper == null)
                {
                    lock (r_lock)
                    {
                        if (r_resolutionHelper == null)
                        {
                            r_resolutionHelper = new ResolutionHelper();
                            return r_resolutionHelper;
                        }
                    }
                }
                return r_resolutionHelper;
            }
        }

        private ResolutionHelper()
        {
            GetResolution();
        }

        public double Height
        {
            get
            {
                // For example, configured 1280*720 on a 1920x1080 screen gives Height 1080, and
                // configured 1920*1080 on a 1366x768 screen also gives 1080.
                return SystemParameters.PrimaryScreenHeight < _height
                    ? _height
                    : SystemParameters.PrimaryScreenHeight;
            }
        }


        public double Width
        {
            get
            {
                return SystemParameters.PrimaryScreenWidth < _width
                   ? _width
                   : SystemParameters.PrimaryScreenWidth;
            }
        }
        #endregion

        #region Method
        public void GetResolution()
        {
            // Expects "W*H" with spaces ignored, so the default "1280*720" becomes 1280 and 720; a
            // value with no second part makes the index below throw.
            var strResolution =
                ConfigAppSettings.GetAppSetting("Resolution", "1280*720")
                .Replace(" ", "").Split(new[] { '*' }, StringSplitOptions.RemoveEmptyEntries);

            _width = Convert.ToDouble(strResolution[0]);
            _height = Convert.ToDouble(strResolution[1]);
        }

        #endregion


    }
}
