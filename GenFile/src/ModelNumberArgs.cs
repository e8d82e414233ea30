/*
 * Decodes a product model number string into attributes by reading fixed character positions,
 * mostly in 80-character codes. Each property recomputes from ModelNumber on every read, so
 * reassigning ModelNumber changes every result and nothing is cached. Blank codes give an empty
 * string, false or the single-mode type, and most positional reads are guarded by an 80-character
 * length check. The S35 flags build on IsS35, FrequencyBand and CustomCode, and the combined flags
 * OR narrower ones together, while the S1/S3 prefix tests need no particular length.
 */
using System;
using System.Linq;
using UtilityHelper;

namespace GenFile
{
    /// <summary>
    /// Holds one model number with no validation, so a malformed code only shows up when a
    /// position-reading property is called.
    /// </summary>
    public class ModelNumberArgs
    {
        /// <summary>
        /// These are compared with CustomCode, which is already lowercased.
        /// </summary>
        string[] digitalFlags = { "51", "41" };

        public ModelNumberArgs(string modelNumber)
        {
            // The value is stored as given; each property that lowercases does so itself.
            this.ModelNumber = modelNumber;
        }
        public String ModelNumber { get; set; }

        /// <summary>
        /// A 16-character code keeps the band at indices 12–13. Any other length reads indices
        /// 16–17, so a non-blank code shorter than 18 characters throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public String FrequencyBand
        {
            get
            {
                if (String.IsNullOrWhiteSpace(this.ModelNumber))
                {
                    return "";
                }
                if (this.ModelNumber.Length == 16)
                {
                    // Example: a 16-character code whose characters 12–13 are "B3" gives "b3".
                    return this.ModelNumber.Substring(12, 2).ToLower();
                }
                else
                {
                    // 80-character codes land here and read indices 16–17, which is the branch the
                    // S35 band flags depend on.
                    return this.ModelNumber.Substring(16, 2).ToLower();
                }
            }
        }
        /// <summary>
        /// This is only set for 80-character codes: indices 38–39, lowercased. It is matched
        /// against digitalFlags and literal codes such as "11".
        /// </summary>
        public string CustomCode
        {
            get
            {
                if (String.IsNullOrWhiteSpace(this.ModelNumber))
                {
                    return "";
                }
                if (this.ModelNumber.Length != 80)
                {
                    return "";
                }
                // Non-80-character codes return "" above, which never equals "11", "31", "41" or
                // "51", so every flag that tests a custom code is false for them.
                return this.ModelNumber.Substring(38, 2).ToLower();
            }
        }
        public string Area
        {
            get
            {
                if (String.IsNullOrWhiteSpace(this.ModelNumber))
                {
                    return "";
                }
                if (this.ModelNumber.Length != 80)
                {
                    return "";
                }
                // Area is the single character at index 1, lowercased, and it is empty for any
                // length other than 80.
                return this.ModelNumber.Substring(1, 1).ToLower();
            }
        }
        public int ModelType
        {
            get
            {
                if (String.IsNullOrWhiteSpace(this.ModelNumber))
                {
                    return ModleTypeId.SigleMode;
                }
                if (this.ModelNumber.Length != 80)
                {
                    return ModleTypeId.SigleMode;
                }
                // The character at index 5 selects the type, and "a" gives DoubleMode before the
                // Conventional test is ever tried.
                string type = this.ModelNumber.Substring(5, 1).ToLower();
                // Any type character that matches neither branch below keeps this default.
                int outResult = ModleTypeId.SigleMode;
                if (type == "a")
                {
                    outResult = ModleTypeId.DoubleMode;
                }
                else if (type == "b" && digitalFlags.Contains(CustomCode) && !IsS35 || (ModelNumber.Substring(3, 1) == "6" && CustomCode == "11"))
                {
                    outResult = ModleTypeId.Conventional;
                }
                return outResult;
            }
        }
        public bool IsPDC
        {
            get
            {
                if (String.IsNullOrWhiteSpace(this.ModelNumber))
                {
                    return false;
                }
                if (this.ModelNumber.Length != 80)
                {
                    return false;
                }
                string net = this.ModelNumber.Substring(3, 1).ToLower();
                string tv = this.ModelNumber.Substring(4, 1).ToLower();
                // A model is PDC only when character 3 is "8" or "9", character 4 is "0" or "s",
                // and character 40 is "1".
                string ntscPal = this.ModelNumber.Substring(40, 1).ToLower();
                if (net == "8" || net == "9")
                {
                    if (tv == "0" || tv == "s")
                    {
                        if (ntscPal == "1")
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool IsS35
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                if (ModelNumber.Length != 80) return false;
                string net = this.ModelNumber.Substring(3, 1);
                // This is the same index-3 character that ModelType compares with "6" in its
                // code-"11" case; a digit needs no lowercasing.
                if (net == "6") return true;
                else return false;
            }
        }

        public bool IsS35B3
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // IsS35 is checked first and requires 80 characters, so FrequencyBand is never
                // read on a short code that would throw.
                return IsS35 && FrequencyBand == "b3";
            }
        }

        public bool IsS35B1
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // FrequencyBand is lowercased, so "B1" at indices 16–17 also matches.
                return IsS35 && FrequencyBand == "b1";
            }
        }

        public bool IsS35B6
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                return IsS35 && FrequencyBand == "b6";
            }
        }

        public bool IsS35U1KR
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // This and IsS35U1 split the u1 S35 models on custom code "11", so for any u1 S35
                // exactly one of the two is true.
                return IsS35 && FrequencyBand == "u1" && CustomCode == "11";
            }
        }

        public bool IsS35KR
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // This matches code "11" on any band, so IsS35B1OrU1OrKR also covers non-u1
                // Korean-coded models.
                return IsS35 && CustomCode == "11";
            }
        }
        public bool IsS35U1
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // IsS35U1KR takes the u1 models with custom code "11" and this takes every other
                // u1 model. So IsRPD8S models (code "31") are also IsS35U1.
                return IsS35 && FrequencyBand == "u1" && CustomCode != "11";
            }
        }

        public bool IsS35U9
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // Needs band "u9" and custom code "41", one of the digitalFlags values; any other
                // code on a u9 band gives false.
                return IsS35 && FrequencyBand == "u9" && CustomCode == "41";
            }
        }

        public bool IsS35B1OrU1
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // B1 and U1 differ by band, so at most one side can be true for a given code.
                return IsS35B1 || IsS35U1;
            }
        }

        public bool IsS35B1OrU1OrKR
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                return IsS35B1OrU1 || IsS35KR;
            }
        }
        public bool IsS35B1OrU1OrU9
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // Unlike IsS35B1OrU1OrKR, this adds only u9 models with code "41" to the B1/U1
                // set.
                return IsS35B1OrU1 || IsS35U9;
            }
        }

        public bool IsRPD8S
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // All three must hold; a code that is not 80 characters fails at IsS35 before the
                // band is read.
                return IsS35 && FrequencyBand == "u1" && CustomCode == "31";
            }
        }

        public bool IsS31S10
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // This is a case-insensitive prefix test with no length check, so it also works on
                // codes that are not 80 characters.
                return ModelNumber.ToLower().StartsWith("s3");
            }
        }

        public bool IsS10
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // Lowercasing the whole string first makes "S1" and "s1" both match, and this test
                // and IsS31S10 never both hold because they differ in the second character.
                return ModelNumber.ToLower().StartsWith("s1");
            }
        }

        public bool IsS10OrS31
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                // True for any code starting with "s1" or "s3" in either case, regardless of
                // length.
                return IsS10 || IsS31S10;
            }
        }
        public bool IsHYTS34
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ModelNumber)) return false;
                if (ModelNumber.Length != 80) return false;
                // Reads indices 37–39, overlapping CustomCode (38–39), and compares without
                // lowercasing.
                string code = ModelNumber.Substring(37, 3);
                // The three characters must be exactly "141", so whenever this is true CustomCode
                // is "41" as well.
                return code == "141";
            }
        }
    }
}
