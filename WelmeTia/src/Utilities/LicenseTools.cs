/*
 * Turns licensing data into Base64 text and back, using AES-CBC applied twice with a key and IV
 * built from nine strings read from the project resources. There are three text formats: a license
 * key (five space-separated fields), a license application string (two fields) and a serial number
 * update code (five fields, through the GenerallyEncryptOneString and GenerallyDecryptOneString
 * helpers). Each method reads the resource set and builds its own Aes instance, so no state is
 * shared between calls. License keys join the IV pieces in the order 1,2,3 and every other format
 * joins them 1,3,2, so each text must go back through the parser that matches its generator. An
 * application string can be turned straight into a license key by
 * GenerateLicenseKeyFromApplicationString.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace WelmeTia.Utilities {
    public static class LicenseTools {
        #region Consts

        /// <summary>
        /// Last field of a license key's plaintext; the parser only checks for the offline mark, so
        /// any other value reads back as an online license.
        /// </summary>
        private static string EvteRia_OnlineLicenseMark {
            get { return "OnlineKey"; }
        }

        private static string EvteRia_OfflineLicenseMark {
            get { return "OfflineKey"; }
        }

        #endregion

        /// <summary>
        /// The fixed "yyyy-MM-dd" pattern keeps the date free of spaces, so it stays one field when
        /// split, and the parser reads it back with the invariant culture.
        /// </summary>
        private static string EvteRia_ConvertDateToStringForLicense(DateTime date) {
            return date.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Builds "uniqueID ticks instrument date mark", encrypts it twice and returns Base64, or
        /// an empty string if a resource is missing or any step throws. Arguments containing spaces
        /// add fields, and EvteRia_ParseLicenseKey then rejects the key because it needs exactly
        /// five.
        /// </summary>
        public static string EvteRia_GenerateLicenseKey(bool isOfflineLicense, string uniqueIDString, string instrumentSerialNumberAndType, DateTime expirationDate) {
            // The UTC tick count makes keys with the same inputs differ between calls; the parser
            // turns it back into a local time.
            string issueTimeStamp = DateTime.UtcNow.Ticks.ToString();
            try {
                string licenseTypeMark = isOfflineLicense ? EvteRia_OfflineLicenseMark : EvteRia_OnlineLicenseMark;
                string inputString = $"{uniqueIDString} {issueTimeStamp} {instrumentSerialNumberAndType} {EvteRia_ConvertDateToStringForLicense(expirationDate)} {licenseTypeMark}";
                // The resource set is requested with createIfNotExists and tryParents both true,
                // so lookups can fall back to parent cultures of the current culture.
                var resourceSet = WelmeTia.Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true);
                if (resourceSet != null) {
                    string? ivString1 = resourceSet.GetObject("string002", true) as string;
                    string? ivString2 = resourceSet.GetObject("string078", true) as string;
                    string? ivString3 = resourceSet.GetObject("string092", true) as string;
                    string? keyString1 = resourceSet.GetObject("string025", true) as string;
                    string? keyString2 = resourceSet.GetObject("string018", true) as string;
                    string? keyString3 = resourceSet.GetObject("string033", true) as string;
                    string? keyString4 = resourceSet.GetObject("string098", true) as string;
                    string? keyString5 = resourceSet.GetObject("string053", true) as string;
                    string? keyString6 = resourceSet.GetObject("string087", true) as string;
                    // If any of the nine pieces is missing, the code skips encryption and falls
                    // through to the empty-string return.
                    if (ivString1 != null && ivString2 != null && ivString3 != null &&
                        keyString1 != null && keyString2 != null && keyString3 != null && keyString4 != null && keyString5 != null && keyString6 != null) {
                        Aes aes = Aes.Create();
                        aes.KeySize = 256;
                        string aesKeyString = $"{keyString1}{keyString2}{keyString3}{keyString4}{keyString5}{keyString6}";
                        // The UTF-8 bytes of the joined pieces become the key; setting Key accepts
                        // only a legal AES length (16, 24 or 32 bytes) and resets KeySize to
                        // match, otherwise it throws and the catch returns an empty string.
                        aes.Key = Encoding.UTF8.GetBytes(aesKeyString);
                        // The IV must encode to exactly 16 bytes; the 1,2,3 order here must match
                        // EvteRia_ParseLicenseKey.
                        aes.IV = Encoding.UTF8.GetBytes($"{ivString1}{ivString2}{ivString3}");
                        // Each CBC pass with PKCS7 pads to the next multiple of 16 and adds a full
                        // block when the length is already a multiple: a 20-byte plaintext becomes
                        // 32 bytes, then 48 after the second pass, then 64 Base64 characters.
                        byte[] encryptedBytes = aes.EncryptCbc(Encoding.UTF8.GetBytes(inputString), aes.IV, PaddingMode.PKCS7);
                        encryptedBytes = aes.EncryptCbc(encryptedBytes, aes.IV, PaddingMode.PKCS7);//Just encrypt twice.
                        return Convert.ToBase64String(encryptedBytes);
                    }
                }
            } catch (Exception ex) {
                // Failures are only written to the console; callers see just the empty result.
                Console.WriteLine(ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Reverses EvteRia_GenerateLicenseKey. It returns true only when the decrypted text splits
        /// into exactly five fields. The out values start at empty or MinValue and keep those
        /// defaults on every failure path.
        /// </summary>
        public static bool EvteRia_ParseLicenseKey(string licenseKey, out bool isOfflineLicense, out string uniqueIDString, out string instrumentSerialNumberAndType, out DateTime expirationDate, out DateTimeOffset issueTimeStamp) {
            bool parsedSuccessfullyOrNot = false;
            isOfflineLicense = false;
            uniqueIDString = string.Empty;
            instrumentSerialNumberAndType = string.Empty;
            expirationDate = DateTime.MinValue;
            issueTimeStamp = DateTimeOffset.MinValue;
            // Null, empty or whitespace input returns false before any resource or crypto work.
            if (string.IsNullOrWhiteSpace(licenseKey)) {
                return false;
            }
            // Trimming lets pasted keys with surrounding spaces or line breaks still decode as
            // Base64.
            licenseKey = licenseKey.Trim();
            try {
                var resourceSet = WelmeTia.Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true);
                if (resourceSet != null) {
                    string? ivString1 = resourceSet.GetObject("string002", true) as string;
                    string? ivString2 = resourceSet.GetObject("string078", true) as string;
                    string? ivString3 = resourceSet.GetObject("string092", true) as string;
                    string? keyString1 = resourceSet.GetObject("string025", true) as string;
                    string? keyString2 = resourceSet.GetObject("string018", true) as string;
                    string? keyString3 = resourceSet.GetObject("string033", true) as string;
                    string? keyString4 = resourceSet.GetObject("string098", true) as string;
                    string? keyString5 = resourceSet.GetObject("string053", true) as string;
                    string? keyString6 = resourceSet.GetObject("string087", true) as string;
                    if (ivString1 != null && ivString2 != null && ivString3 != null &&
                        keyString1 != null && keyString2 != null && keyString3 != null && keyString4 != null && keyString5 != null && keyString6 != null) {
                        Aes aes = Aes.Create();
                        aes.KeySize = 256;
                        string aesKeyString = $"{keyString1}{keyString2}{keyString3}{keyString4}{keyString5}{keyString6}";
                        aes.Key = Encoding.UTF8.GetBytes(aesKeyString);
                        aes.IV = Encoding.UTF8.GetBytes($"{ivString1}{ivString2}{ivString3}");
                        // Text that is not valid Base64 throws FormatException here, and a wrong
                        // key or IV usually fails PKCS7 unpadding below; the catch turns both into
                        // a false result.
                        byte[] cipherBytes = Convert.FromBase64String(licenseKey);
                        // Both layers use the same key and IV, so two identical decrypt passes
                        // undo the two encrypt passes.
                        byte[] decryptedBytes = aes.DecryptCbc(cipherBytes, aes.IV, PaddingMode.PKCS7);
                        decryptedBytes = aes.DecryptCbc(decryptedBytes, aes.IV, PaddingMode.PKCS7);
                        string outputString = Encoding.UTF8.GetString(decryptedBytes);
                        // Holds the whole decrypted text until the split succeeds; when the field
                        // count is wrong, the caller gets this text back alongside a false result.
                        uniqueIDString = outputString;

                        string[] licenseItems = outputString.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        // Exactly five fields are required, so any space inside an original field
                        // makes parsing fail.
                        if (licenseItems.Length == 5) {
                            uniqueIDString = licenseItems[0];
                            // If the ticks field does not parse, issueTimeStamp stays MinValue but
                            // the method still returns true.
                            if (long.TryParse(licenseItems[1], out long timeTicks)) {
                                DateTime dt = new DateTime(timeTicks, DateTimeKind.Utc);
                                // Ticks were written from UtcNow, so they are rebuilt as UTC and
                                // converted to local time before being stored as a DateTimeOffset.
                                issueTimeStamp = dt.ToLocalTime();
                            }

                            instrumentSerialNumberAndType = licenseItems[2];
                            // A date that does not parse leaves expirationDate at MinValue without
                            // failing the whole key.
                            if (DateTime.TryParse(licenseItems[3], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime expDate)) {
                                expirationDate = expDate;
                            }

                            isOfflineLicense = licenseItems[4] == EvteRia_OfflineLicenseMark;

                            parsedSuccessfullyOrNot = true;
                        }
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
            return parsedSuccessfullyOrNot;
        }

        /// <summary>
        /// Encrypts "uniqueID instrument" the same way as a license key but with the IV pieces in
        /// the order 1,3,2; it returns an empty string on a missing resource or an exception.
        /// </summary>
        public static string EvteRia_GenerateLicenseApplicationString(string uniqueIDString, string instrumentSerialNumberAndTypeIdentity) {
            try {
                var inputString = uniqueIDString + " " + instrumentSerialNumberAndTypeIdentity;
                var resourceSet = WelmeTia.Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true);
                if (resourceSet != null) {
                    string? ivString1 = resourceSet.GetObject("string002", true) as string;
                    string? ivString2 = resourceSet.GetObject("string078", true) as string;
                    string? ivString3 = resourceSet.GetObject("string092", true) as string;
                    string? keyString1 = resourceSet.GetObject("string025", true) as string;
                    string? keyString2 = resourceSet.GetObject("string018", true) as string;
                    string? keyString3 = resourceSet.GetObject("string033", true) as string;
                    string? keyString4 = resourceSet.GetObject("string098", true) as string;
                    string? keyString5 = resourceSet.GetObject("string053", true) as string;
                    string? keyString6 = resourceSet.GetObject("string087", true) as string;
                    if (ivString1 != null && ivString2 != null && ivString3 != null &&
                        keyString1 != null && keyString2 != null && keyString3 != null && keyString4 != null && keyString5 != null && keyString6 != null) {
                        Aes aes = Aes.Create();
                        aes.KeySize = 256;
                        string aesKeyString = $"{keyString1}{keyString2}{keyString3}{keyString4}{keyString5}{keyString6}";
                        aes.Key = Encoding.UTF8.GetBytes(aesKeyString);
                        // This 1,3,2 IV order differs from the license key's 1,2,3 and must match
                        // EvteRia_ParseLicenseApplicationString.
                        aes.IV = Encoding.UTF8.GetBytes($"{ivString1}{ivString3}{ivString2}");
                        byte[] encryptedBytes = aes.EncryptCbc(Encoding.UTF8.GetBytes(inputString), aes.IV, PaddingMode.PKCS7);
                        encryptedBytes = aes.EncryptCbc(encryptedBytes, aes.IV, PaddingMode.PKCS7);//Just encrypt twice.
                        return Convert.ToBase64String(encryptedBytes);
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Reverses EvteRia_GenerateLicenseApplicationString and returns true only when the
        /// decrypted text has exactly two space-separated fields; on every failure the out values
        /// stay empty.
        /// </summary>
        public static bool EvteRia_ParseLicenseApplicationString(string licenseApplicationString, out string uniqueIDString, out string instrumentSerialNumberAndType) {
            bool parsedSuccessfullyOrNot = false;
            uniqueIDString = string.Empty;
            instrumentSerialNumberAndType = string.Empty;
            if (string.IsNullOrWhiteSpace(licenseApplicationString)) {
                return false;
            }
            licenseApplicationString = licenseApplicationString.Trim();
            try {
                var resourceSet = WelmeTia.Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true);
                if (resourceSet != null) {
                    string? ivString1 = resourceSet.GetObject("string002", true) as string;
                    string? ivString2 = resourceSet.GetObject("string078", true) as string;
                    string? ivString3 = resourceSet.GetObject("string092", true) as string;
                    string? keyString1 = resourceSet.GetObject("string025", true) as string;
                    string? keyString2 = resourceSet.GetObject("string018", true) as string;
                    string? keyString3 = resourceSet.GetObject("string033", true) as string;
                    string? keyString4 = resourceSet.GetObject("string098", true) as string;
                    string? keyString5 = resourceSet.GetObject("string053", true) as string;
                    string? keyString6 = resourceSet.GetObject("string087", true) as string;
                    if (ivString1 != null && ivString2 != null && ivString3 != null &&
                        keyString1 != null && keyString2 != null && keyString3 != null && keyString4 != null && keyString5 != null && keyString6 != null) {
                        Aes aes = Aes.Create();
                        aes.KeySize = 256;
                        string aesKeyString = $"{keyString1}{keyString2}{keyString3}{keyString4}{keyString5}{keyString6}";
                        aes.Key = Encoding.UTF8.GetBytes(aesKeyString);
                        aes.IV = Encoding.UTF8.GetBytes($"{ivString1}{ivString3}{ivString2}");
                        byte[] cipherBytes = Convert.FromBase64String(licenseApplicationString);
                        byte[] decryptedBytes = aes.DecryptCbc(cipherBytes, aes.IV, PaddingMode.PKCS7);
                        decryptedBytes = aes.DecryptCbc(decryptedBytes, aes.IV, PaddingMode.PKCS7);
                        string outputString = Encoding.UTF8.GetString(decryptedBytes);
                        // As in EvteRia_ParseLicenseKey, the raw text is returned in
                        // uniqueIDString when the field count check fails.
                        uniqueIDString = outputString;
                        string[] licenseItems = outputString.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        if (licenseItems.Length == 2) {
                            uniqueIDString = licenseItems[0];
                            instrumentSerialNumberAndType = licenseItems[1];
                            parsedSuccessfullyOrNot = true;
                        }
                    }
                }                
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
            return parsedSuccessfullyOrNot;
        }

        /// <summary>
        /// Decrypts an application string and issues a license key for the same ID and instrument.
        /// The key gets a fresh issue timestamp, and an unparsable application string yields an
        /// empty string.
        /// </summary>
        public static string EvteRia_GenerateLicenseKeyFromApplicationString(string licenseApplicationString, bool isOfflineLicense, DateTime expirationDate) {
            if (EvteRia_ParseLicenseApplicationString(licenseApplicationString, out var uniqueIDString, out var instrumentSerialNumberAndType)) {
                return EvteRia_GenerateLicenseKey(isOfflineLicense, uniqueIDString, instrumentSerialNumberAndType, expirationDate);
            }
            return string.Empty;
        }

        #region Serial Number Related

        /// <summary>
        /// Encodes the timestamp as two tick counts (local clock ticks and offset ticks) followed
        /// by three identity fields, then encrypts the result with the general helper. None of the
        /// three string arguments may contain spaces, or the parser will reject the code.
        /// </summary>
        public static string EvteRia_GenerateSerialNumberUpdateCode(string instrumentSerialNumberAndTypeIdentity, string wrongSerialNumber, string correctSerialNumber, DateTimeOffset datetimeStamp) {
            string infoString = $"{datetimeStamp.Ticks} {datetimeStamp.Offset.Ticks} {instrumentSerialNumberAndTypeIdentity} {wrongSerialNumber} {correctSerialNumber}";
            return GenerallyEncryptOneString(infoString);
        }

        /// <summary>
        /// Returns true only when the code decrypts, splits into exactly five fields and both tick
        /// fields parse; the string out values may already be filled when the tick parsing fails.
        /// </summary>
        public static bool EvteRia_ParseSerialNumberUpdateCode(string correctionCode, out string instrumentSerialNumberAndTypeIdentity, out string wrongSerialNumber, out string correctSerialNumber, out DateTimeOffset datetimeStamp) {
            bool parsedSuccessfullyOrNot = false;
            instrumentSerialNumberAndTypeIdentity = string.Empty;
            wrongSerialNumber = string.Empty;
            correctSerialNumber = string.Empty;
            datetimeStamp = DateTimeOffset.MinValue;
            if (GenerallyDecryptOneString(correctionCode, out string decryptedString)) {
                string[] infoArray = decryptedString.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (infoArray.Length == 5) {
                    instrumentSerialNumberAndTypeIdentity = infoArray[2];
                    wrongSerialNumber = infoArray[3];
                    correctSerialNumber = infoArray[4];
                    if (long.TryParse(infoArray[0], out long timeTick) && long.TryParse(infoArray[1], out long offsetTick)) {
                        // A DateTimeOffset's Ticks are its local clock ticks, so pairing them with
                        // the saved offset rebuilds the same instant and offset that were encoded.
                        datetimeStamp = new DateTimeOffset(timeTick, TimeSpan.FromTicks(offsetTick));
                        parsedSuccessfullyOrNot = true;
                    }
                }
            }
            return parsedSuccessfullyOrNot;
        }

        /// <summary>
        /// Encrypts any string with the shared key and the 1,3,2 IV order, the same steps used for
        /// application strings, so either kind of output can be read by GenerallyDecryptOneString.
        /// It returns an empty string on a missing resource or an exception.
        /// </summary>
        public static string GenerallyEncryptOneString(string inputString) {
            try {
                var resourceSet = WelmeTia.Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true);
                if (resourceSet != null) {
                    string? ivString1 = resourceSet.GetObject("string002", true) as string;
                    string? ivString2 = resourceSet.GetObject("string078", true) as string;
                    string? ivString3 = resourceSet.GetObject("string092", true) as string;
                    string? keyString1 = resourceSet.GetObject("string025", true) as string;
                    string? keyString2 = resourceSet.GetObject("string018", true) as string;
                    string? keyString3 = resourceSet.GetObject("string033", true) as string;
                    string? keyString4 = resourceSet.GetObject("string098", true) as string;
                    string? keyString5 = resourceSet.GetObject("string053", true) as string;
                    string? keyString6 = resourceSet.GetObject("string087", true) as string;
                    if (ivString1 != null && ivString2 != null && ivString3 != null &&
                        keyString1 != null && keyString2 != null && keyString3 != null && keyString4 != null && keyString5 != null && keyString6 != null) {
                        Aes aes = Aes.Create();
                        aes.KeySize = 256;
                        string aesKeyString = $"{keyString1}{keyString2}{keyString3}{keyString4}{keyString5}{keyString6}";
                        aes.Key = Encoding.UTF8.GetBytes(aesKeyString);
                        aes.IV = Encoding.UTF8.GetBytes($"{ivString1}{ivString3}{ivString2}");
                        byte[] encryptedBytes = aes.EncryptCbc(Encoding.UTF8.GetBytes(inputString), aes.IV, PaddingMode.PKCS7);
                        encryptedBytes = aes.EncryptCbc(encryptedBytes, aes.IV, PaddingMode.PKCS7);//Just encrypt twice.
                        return Convert.ToBase64String(encryptedBytes);
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Decrypts text made by GenerallyEncryptOneString. It returns true as soon as both layers
        /// decrypt, without checking the content, and returns false with an empty string for blank
        /// input, missing resources or any exception.
        /// </summary>
        public static bool GenerallyDecryptOneString(string encryptedString, out string decryptedString) {
            bool parsedSuccessfullyOrNot = false;
            decryptedString = string.Empty;
            if (string.IsNullOrWhiteSpace(encryptedString)) {
                return false;
            }
            encryptedString = encryptedString.Trim();
            try {
                var resourceSet = WelmeTia.Properties.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true);
                if (resourceSet != null) {
                    string? ivString1 = resourceSet.GetObject("string002", true) as string;
                    string? ivString2 = resourceSet.GetObject("string078", true) as string;
                    string? ivString3 = resourceSet.GetObject("string092", true) as string;
                    string? keyString1 = resourceSet.GetObject("string025", true) as string;
                    string? keyString2 = resourceSet.GetObject("string018", true) as string;
                    string? keyString3 = resourceSet.GetObject("string033", true) as string;
                    string? keyString4 = resourceSet.GetObject("string098", true) as string;
                    string? keyString5 = resourceSet.GetObject("string053", true) as string;
                    string? keyString6 = resourceSet.GetObject("string087", true) as string;
                    if (ivString1 != null && ivString2 != null && ivString3 != null &&
                        keyString1 != null && keyString2 != null && keyString3 != null && keyString4 != null && keyString5 != null && keyString6 != null) {
                        Aes aes = Aes.Create();
                        aes.KeySize = 256;
                        string aesKeyString = $"{keyString1}{keyString2}{keyString3}{keyString4}{keyString5}{keyString6}";
                        aes.Key = Encoding.UTF8.GetBytes(aesKeyString);
                        aes.IV = Encoding.UTF8.GetBytes($"{ivString1}{ivString3}{ivString2}");
                        byte[] cipherBytes = Convert.FromBase64String(encryptedString);
                        byte[] decryptedBytes = aes.DecryptCbc(cipherBytes, aes.IV, PaddingMode.PKCS7);
                        decryptedBytes = aes.DecryptCbc(decryptedBytes, aes.IV, PaddingMode.PKCS7);
                        string outputString = Encoding.UTF8.GetString(decryptedBytes);
                        decryptedString = outputString;
                        return true;
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
            return parsedSuccessfullyOrNot;
        }

        #endregion
    }
}
