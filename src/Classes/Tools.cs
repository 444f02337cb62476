using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace SelvaTro.Classes
{
    static class Tools
    {
        /// <summary>
        /// Dates stay the strings they were in the documents, so a document read and written back
        /// keeps them as they were.
        /// </summary>
        public static JsonSerializerSettings jsonSettings = new JsonSerializerSettings()
        {
            DateParseHandling = DateParseHandling.None
        };

        /// <summary>
        /// The first IPv4 address of a working network interface of the given type, "" when none.
        /// </summary>
        public static string GetLocalIPv4(NetworkInterfaceType _type)
        {
            foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (item.NetworkInterfaceType != _type || item.OperationalStatus != OperationalStatus.Up) continue;
                foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork) return ip.Address.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Copies the bytes to unmanaged memory that stays valid for the image that is built on it.
        /// </summary>
        public static IntPtr GetIntPtr(byte[] _data)
        {
            IntPtr ptr = Marshal.AllocHGlobal(_data.Length);
            Marshal.Copy(_data, 0, ptr, _data.Length);
            return ptr;
        }

        /// <summary>
        /// The code of a separation as its images are named: the name in lower case, letters and
        /// digits only ("PANTONE 185 C" gives "pantone185c").
        /// </summary>
        public static string GetCode(string _name)
        {
            return Regex.Replace(_name ?? "", "[^A-Za-z0-9]", "").ToLower();
        }

        /// <summary>
        /// Combines each byte with the key, repeated; applying it twice gives the values back.
        /// </summary>
        public static List<byte> mycr_byte(byte[] _values, byte[] _key)
        {
            return _values.Select((v, i) => (byte)(v ^ _key[i % _key.Length])).ToList();
        }

        #region licence records
        // A record value holds: origin (1 client, 0 server), validity code, dongle number, valid
        // until, dongle creation, record time, installation type and message, separated by '|'.

        /// <summary>
        /// The value of a licence record written by this client.
        /// </summary>
        public static string dngL(int _valid, int _dongle, DateTime _until, DateTime _creation, string _message, int _installationType)
        {
            return string.Join("|", "1", _valid, _dongle, _until.ToString("s"), _creation.ToString("s"),
                DateTime.Now.ToString("s"), _installationType, _message);
        }

        // Stand-in for the encoding in which the plot server (and a client with a dongle) writes
        // its licence records; that encoding is not rebuilt here. The readers below never read a
        // record: every ref value stays as it was, so a record's validity stays 0 and no record
        // passes the licence check.

        /// <summary>
        /// Reads a licence record written by the plot server (stand-in: reads nothing).
        /// </summary>
        public static void dngL(string _value, ref int _server, ref int _valid, ref int _dongle, ref DateTime _until, ref DateTime _creationDng, ref DateTime _creationRecord, ref string _message, ref int _installationType)
        {
        }

        /// <summary>
        /// Reads a licence record written by a client (stand-in: reads nothing).
        /// </summary>
        public static void dngL_client(string _value, ref int _server, ref int _valid, ref int _dongle, ref DateTime _until, ref DateTime _creationDng, ref DateTime _creationRecord, ref string _message, ref int _installationType)
        {
        }
        #endregion
    }
}
