/*
 * Works out the license status from a hardware dongle and falls back to license records kept in
 * CouchDB. GetStatus returns a five-entry list: dongle id, version ("" when unusable), message, an
 * "expired" flag as "true"/"false", and installation type. It fills that list from the dongle
 * first and copies the result into the shared static toSend. WriteLicDB stores toSend in the
 * client record "plotdngc". When the dongle gives no usable license, ReadCouch decodes the client
 * record and then the server record "plotdngs". The static lastDT makes each accepted record's
 * creation time a lower bound for the next one.
 */
using SelvaTro.Classes;
using SelvaTro.DataBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace License
{
    /// <summary>
    /// Snapshot of one license state. It is written to CouchDB and filled back from it. valid is 0
    /// for none, 1 for expired or wrong version, 8 for a dated license and 9 for a permanent one.
    /// </summary>
    class LicSnd
    {
        public int valid { get; set; }
        public int dngNr { get; set; }
        public int installation_type { get; set; }
        public DateTime until { get; set; } = DateTime.MinValue;
        public DateTime creation { get; set; } = DateTime.MinValue;
        public string message { get; set; } = "";
    }

    class License
    {
        /// <summary>
        /// Newest creation time ReadCouch has accepted so far. Because it is static, a record
        /// created earlier than one already accepted is treated as invalid for the rest of the
        /// process.
        /// </summary>
        static private DateTime lastDT = DateTime.MinValue;
        static private string lastDongleMessage = "", lastDongleCouch = "";


        /// <summary>
        /// Shared between GetStatus, WriteLicDB and the read paths. WriteLicDB persists whatever
        /// GetStatus last put here, so its fields must be set before that call.
        /// </summary>
        static LicSnd toSend = new LicSnd();

        /// <summary>
        /// Returns the five-entry status list. Every dongle branch below adds exactly five entries,
        /// so indexes 0 to 4 are always present when the CouchDB fallbacks overwrite them.
        /// </summary>
        public static List<string> GetStatus(bool onlyCheckDongle)
        {
            int licValid = 0;
            int licNumber = 0;
            List<string> licConsole = new List<string>();

            // The dongle object is disposed when the using block ends, which also covers exits
            // through break.
            using (Dongle_V8 dng = new Dongle_V8())
            {
                // The do/while(false) runs once; break jumps past the CouchDB fallbacks and the
                // final toSend overwrite.
                do
                {
                    if (dng != null && dng.error == "")
                    {
                        dng.CheckValidLicense();

                        if (dng.error == "")
                        {
                            if (dng.IsValneRio())
                            {
                                // The license version must match the configuration: UsePrepress 2
                                // requires version 10, any other value requires 8. A mismatch
                                // marks the license valid code 1 with an empty version.
                                int licenseVersion = ConfigFile.UsePrepress == 2 ? 10 : 8;

                                if (dng.MaxVersion() != licenseVersion)
                                {
                                    licValid = 1;
                                    licConsole.Add(dng.DongleId().ToString());
                                    licConsole.Add("");
                                    licConsole.Add(string.Format("License version invalid! {0} {1}", dng.MaxVersion(), licenseVersion));
                                    licConsole.Add("false");
                                }
                                else
                                {
                                    // A negative day count means expired. The version slot stays
                                    // empty, so the fallbacks below still run.
                                    if (dng.DaysRemaining() < 0)
                                    {
                                        licValid = 1;
                                        licConsole.Add(dng.DongleId().ToString());
                                        licConsole.Add("");
                                        licConsole.Add("License expired");
                                        licConsole.Add("true");
                                    }
                                    else
                                    {
                                        licValid = 8;
                                        licConsole.Add(dng.DongleId().ToString());
                                        licConsole.Add(dng.MaxVersion().ToString());
                                        // A DaysLimit of 0 means no end date, reported as valid
                                        // code 9 instead of 8.
                                        if (dng.DaysLimit == 0)
                                        {
                                            licValid = 9;
                                            licConsole.Add("Permanent license");
                                        }
                                        else
                                            licConsole.Add(dng.DateFinal().ToShortDateString());
                                        licConsole.Add("false");
                                    }
                                }
                                licConsole.Add(GetInstallationType(dng.Mode()));

                            }
                            else
                            {
                                licConsole.Add(dng.DongleId().ToString());
                                licConsole.Add("");
                                licConsole.Add("Invalid license type");
                                licConsole.Add("false");
                                // Without a valid license type the mode is not read, and
                                // installation type defaults to "1".
                                licConsole.Add(GetInstallationType(1));
                            }
                        }
                        else
                        {
                            licConsole.Add(dng.DongleId().ToString());
                            licConsole.Add("");
                            licConsole.Add(string.Format("License fail: {0}", dng.error));
                            licConsole.Add("false");
                            licConsole.Add(GetInstallationType(1));
                        }
                    }
                    else
                    {
                        licConsole.Add(dng.DongleId().ToString());
                        licConsole.Add("");
                        // A dongle id of 0 or less is reported as a missing dongle, otherwise the
                        // dongle's own error text is shown.
                        if (dng.DongleId() <= 0)
                            licConsole.Add("Dongle missing");
                        else
                            licConsole.Add(dng.error);
                        licConsole.Add("false");
                        licConsole.Add(GetInstallationType(1));
                    }

                    if (lastDongleMessage != licConsole[2])
                    {
                        lastDongleMessage = licConsole[2];
                    }

                    toSend.valid = licValid;
                    // licNumber keeps the hardware dongle number, so it can be restored at the end
                    // if the CouchDB fallbacks leave no valid license.
                    toSend.dngNr = licConsole[0].ToInt();
                    toSend.until = dng.DateFinal();
                    toSend.creation = dng.DateCreation();
                    toSend.message = licConsole[2];
                    toSend.installation_type = licConsole[4].ToInt();
                    licNumber = toSend.dngNr;

                    bool _server = false;
                    int _valid = 0;
                    int _dongle = 0;
                    // Default installation type "1", used when the CouchDB records do not supply
                    // one.
                    int _installationType = GetInstallationType(1).ToInt();
                    DateTime _until = DateTime.MinValue;
                    DateTime _creation = DateTime.MinValue;
                    string _message = "";

                    // A valid dongle result, or a dongle-only check, is saved to the client
                    // record. The method returns early only when a version is present (codes 8 and
                    // 9). For codes 1 or 0 it falls through to the server-record check at the next
                    // if.
                    if (onlyCheckDongle || toSend.valid > 0)
                    {
                        WriteLicDB();
                        if (licConsole[1] != "")
                            break;
                    }
                    else if (dng.DongleId() <= 0 || licConsole[1] == "")
                    {
                        ReadCouch("plotdngc", ref _server, ref _valid, ref _dongle, ref _until, ref _creation, ref _message, ref _installationType);

                        if (!_server && _valid > 0 && _dongle > 0)
                        {
                            licConsole[0] = _dongle.ToString();
                            // Version slot "8" marks the license usable; code 1 clears it again,
                            // so an expired stored record still counts as unusable.
                            licConsole[1] = "8";
                            switch (_valid)
                            {
                                case 1:
                                    licConsole[1] = "";
                                    licConsole[2] = "License expired";
                                    licConsole[3] = "true";
                                    break;
                                case 9:
                                    licConsole[2] = "Permanent license";
                                    licConsole[3] = "false";
                                    break;
                                default:
                                    licConsole[2] = _until.ToShortDateString();
                                    licConsole[3] = "false";
                                    break;
                            }
                            licConsole[4] = _installationType.ToString();
                        }
                        else
                        {
                            licConsole[0] = _dongle.ToString();
                            licConsole[1] = "";
                            licConsole[2] = "Dongle missing or license error";
                            licConsole[3] = "false";
                            licConsole[4] = _installationType.ToString();
                        }

                        // Whatever message the switch chose, the message slot ends up holding the
                        // stored record's message.
                        licConsole[2] = _message;
                        toSend.valid = _valid;
                        toSend.dngNr = _dongle;
                        toSend.until = _until;
                        toSend.creation = _creation;
                        toSend.message = _message;
                        toSend.installation_type = _installationType;

                        // An accepted, usable client record ends the check. Otherwise the
                        // (possibly rejected) state is written back and the server record is tried
                        // next.
                        if (_dongle <= 0 || licConsole[1] == "")
                        {
                            WriteLicDB();
                        }
                        else break;    /// Done
                    }

                    // The server record "plotdngs" is tried whenever no usable license has been
                    // found. The underscored variables still hold what the client read left there
                    // if this read yields nothing.
                    if (dng.DongleId() <= 0 || licConsole[1] == "")
                    {
                        ReadCouch("plotdngs", ref _server, ref _valid, ref _dongle, ref _until, ref _creation, ref _message, ref _installationType);

                        // Opposite of the client check: this record is accepted only when its
                        // server flag is set.
                        if (_server && _valid > 0 && _dongle > 0)
                        {
                            licConsole[0] = _dongle.ToString();
                            licConsole[1] = "8";
                            switch (_valid)
                            {
                                case 1:
                                    licConsole[1] = "";
                                    licConsole[2] = "License expired";
                                    licConsole[3] = "true";
                                    break;
                                case 9:
                                    licConsole[2] = "Permanent license";
                                    licConsole[3] = "false";
                                    break;
                                default:
                                    licConsole[2] = _until.ToShortDateString();
                                    licConsole[3] = "false";
                                    break;
                            }
                            licConsole[4] = _installationType.ToString();
                        }
                        else
                        {
                            licConsole[0] = _dongle.ToString();
                            licConsole[1] = "";
                            licConsole[2] = "Dongle missing or license error";
                            licConsole[3] = "false";
                            licConsole[4] = _installationType.ToString();

                        }

                        licConsole[2] = _message;
                        toSend.valid = _valid;
                        toSend.dngNr = _dongle;
                        toSend.until = _until;
                        toSend.creation = _creation;
                        toSend.message = _message;
                        toSend.installation_type = _installationType;

                    }

                    if (lastDongleCouch != licConsole[2])
                    {
                        lastDongleCouch = licConsole[2];
                    }

                    // Overwrites toSend with the CouchDB-derived values on every path that did not
                    // break earlier. If no record was read, these are still their defaults (valid
                    // 0, dongle 0, minimum dates).
                    toSend.valid = _valid;
                    toSend.dngNr = _dongle;
                    toSend.until = _until;
                    toSend.creation = _creation;
                    toSend.message = _message;
                    toSend.installation_type = _installationType;


                } while (false);
            }
            // With no valid license left, the physical dongle number is still reported if one was
            // read. For example, dongle 1234 with an expired record and no server record returns
            // "1234" in slot 0.
            if (toSend.valid <= 0)
            {
                if (licNumber > 0)
                {
                    toSend.dngNr = licNumber;
                    licConsole[0] = licNumber.ToString();
                }
            }

            return licConsole;
        }

        /// <summary>
        /// Bit 2 of the mode (value 4) selects type "3". Mode 5 (binary 101) gives "3"; mode 1 or 2
        /// gives "1".
        /// </summary>
        private static string GetInstallationType(int _mode)
        {
            if ((_mode >> 2) % 2 != 0)
                return "3";

            return "1";
        }

        /// <summary>
        /// Writes toSend to the client record only if it carries a positive dongle number. A
        /// missing dongle therefore never overwrites a stored record.
        /// </summary>
        public static void WriteLicDB()
        {
            if (toSend.dngNr > 0)
            {
                CreateCouch("plotdngc", toSend.valid, toSend.dngNr, toSend.until, toSend.creation, toSend.message, toSend.installation_type);
            }
        }



        #region Code

        /// <summary>
        /// Builds a document with the record name as _id and a sortable ("s" format) write time.
        /// Its value holds the fields encoded by Tools.dngL. It is PUT as a CouchDB "_local/"
        /// document, which CouchDB does not replicate. Any exception is logged at level 1 and
        /// swallowed, so the caller never sees a failed write.
        /// </summary>
        internal static void CreateCouch(string _name, int _valid, int _dongle, DateTime _until, DateTime _creation, string _message, int _installationType)
        {
            try
            {
                dynamic obj = new ExpandoObject();
                obj._id = _name;
                obj.date = DateTime.Now.ToString("s");
                obj.value = Tools.dngL(_valid, _dongle, _until, _creation, _message, _installationType);
                CouchDB.PUT_Couch(JsonConvert.SerializeObject(obj, Tools.jsonSettings),
                    CouchDB.enumTypeConnection.Server, CouchDB.enumTypeDB.SlicedJobs, "_local/" + _name);
            }
            catch (Exception ex)
            {
                LogFiles.SaveLogFile(String.Format("{0} - {1}", "create licence db", ex.Message), 1);
            }
        }

        internal static void ReadCouch(string _name, ref bool _server, ref int _valid, ref int _dongle, ref DateTime _until, ref DateTime _creationDng, ref string _message, ref int _installationType)
        {
            try
            {
                // A missing or unparsable document leaves res null or throws. In both cases the
                // ref outputs keep the values the caller passed in.
                dynamic res = JsonConvert.DeserializeObject(CouchDB.Get_Couch_content(CouchDB.enumTypeConnection.Server, CouchDB.enumTypeDB.SlicedJobs, "_local/" + _name), Tools.jsonSettings);

                if (res != null && res.value != null)
                {
                    string val = res.value;
                    int server = 0;
                    int valid = 0;
                    int installationType = 0;
                    DateTime creationDng = DateTime.MinValue;

                    // The client and server records are decoded by different Tools routines.
                    // Dongle, end date, the first creation date and message go straight into the
                    // caller's variables; server flag, valid code and installation type are held
                    // locally first.
                    if (_name == "plotdngc")
                    {
                        Tools.dngL_client(val, ref server, ref valid, ref _dongle, ref _until, ref _creationDng, ref creationDng, ref _message, ref installationType);
                    }
                    else
                    {
                        Tools.dngL(val, ref server, ref valid, ref _dongle, ref _until, ref _creationDng, ref creationDng, ref _message, ref installationType);
                    }

                    // An even server value sets the server flag; an odd one clears it.
                    _server = (server % 2) == 0;
                    _valid = valid;
                    _installationType = installationType;

                    // The second decoded creation time decides freshness. The record is rejected
                    // (valid set to 0) if it is older than the last accepted one or more than
                    // 604800 seconds (7 days) old. Otherwise lastDT advances to it, so within one
                    // GetStatus call the server record must be at least as new as an accepted
                    // client record.
                    if (lastDT > creationDng || ((DateTime.Now - creationDng).TotalSeconds > (7 * 24 * 60 * 60))) // 7 days
                        _valid = 0;
                    else
                        lastDT = creationDng;
                }

                res = null;
            }
            catch (Exception ex)
            {
                LogFiles.SaveLogFile(String.Format("{0} - {1}", "create licence db", ex.Message), 1);
            }
        }

        #endregion
    }
}
