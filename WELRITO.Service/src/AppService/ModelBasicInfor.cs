/*
 * Holds identity and version details as plain properties: strings, a UInt16 language package
 * number and a list of font language entries. Callers set each property; nothing here fills in or
 * checks values. ToString joins a fixed subset of the properties into one line of text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WELRITO.Service.AppService
{
    public class ModelBasicInfor
    {
        public string RadioId { get; set; }
        public string ModelNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public string RcdbVersion { get; set; }
        public string BootVersion { get; set; }
        public string TEIorESN { get; set; }
        public string SN { get; set; }
        public string ModelName { get; set; }
        public string BoardType { get; set; }
        public string ImageVersion { get; set; }
        public string RCDBBuildTime { get; set; }
        public string AnimationVersion { get; set; }
        public string FontVersion { get; set; }
        public string FixedStringVersion { get; set; }

        public string VoiceVersion { get; set; }

        public string BluetoothVersion { get; set; }

        public string TuningDataVersion { get; set; }

        public string LicenseFeature { get; set; }

       /// <summary>
        /// L2 Boot Version
        /// </summary>
        public string L2BootVersion { get; set; }
        


        /// <summary>
        /// Language Package
        /// </summary>
        public UInt16 LanguagePackage { get; set; }

        /// <summary>
        /// Support Language Lcont_num in Font Version
        /// </summary>
        public List<string> FontLangNum { get; set; }

        public string XmlVersion { get; set; }

        public string RadioAlias { get; set; }

        public string NoiseReduction { get; set; }

        /// <summary>
        /// Only eight properties appear, in a fixed order, each written as a space, its name and a
        /// colon, then its value; RadioId, the other versions and the list are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strMsg = new StringBuilder();
            // A null property concatenates as an empty string, so an unset ModelNumber gives "
            // ModelNumber:" with nothing after the colon.
            strMsg.Append(" ModelNumber:" + this.ModelNumber);
            strMsg.Append(" ModelName:" + this.ModelName);
            strMsg.Append(" FirmwareVersion:" + this.FirmwareVersion);
            strMsg.Append(" RcdbVersion:" + this.RcdbVersion);
            strMsg.Append(" BootVersion:" + this.BootVersion);
            strMsg.Append(" TEIorESN:" + this.TEIorESN);
            strMsg.Append(" SN:" + this.SN);
            strMsg.Append(" BoardType:" + this.BoardType);
            // Example: with ModelNumber "A1" and all else unset, the result begins "
            // ModelNumber:A1 ModelName: FirmwareVersion:", including the leading space.
            return strMsg.ToString();
        }
    }
}
