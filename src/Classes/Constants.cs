/*
 * Gathers the settings file's key names and their default values as readonly instance fields, so a
 * caller reads them through a Constants object. It also defines the log levels that callers cast
 * to int for LogFiles.SaveLogFile.
 */
namespace SelvaTro.Classes
{
    /// <summary>
    /// Key names of the settings file and their defaults (the values ConfigFile's constructor sets).
    /// </summary>
    class Constants
    {
        /// <summary>
        /// Each key string equals its field's name, spelling included (USEIZPREFECTSETTUP).
        /// </summary>
        public readonly string GENERAL = "GENERAL";
        public readonly string CLIENTIPADDRESS = "CLIENTIPADDRESS";
        public readonly string KEYS = "KEYS";
        public readonly string KEYSWIDTH = "KEYSWIDTH";
        public readonly string PREPRESSLAYOUT = "PREPRESSLAYOUT";
        public readonly string PRINTPOSITION = "PRINTPOSITION";
        public readonly string PLATEWIDTH = "PLATEWIDTH";
        public readonly string PLATEHEIGHT = "PLATEHEIGHT";
        public readonly string PRINTHEIGHT = "PRINTHEIGHT";
        public readonly string CUTOFFPAPER = "CUTOFFPAPER";
        public readonly string STARTPRINTBOTTOM = "STARTPRINTBOTTOM";
        public readonly string USEIZPREFECTSETTUP = "USEIZPREFECTSETTUP";
        public readonly string LOCALSERVER = "LOCALSERVER";
        public readonly string SERVERIPADDRESS = "SERVERIPADDRESS";
        public readonly string LOGACTIVE = "LOGACTIVE";
        public readonly string XMLOUTPUT = "XMLOUTPUT";
        public readonly string XMLOUTPUTPATH = "XMLOUTPUTPATH";

        /// <summary>
        /// Only eleven keys have a default here; CLIENTIPADDRESS, KEYS, KEYSWIDTH, XMLOUTPUT and
        /// XMLOUTPUTPATH have none.
        /// </summary>
        public readonly string strPrepressLayout = "plate";
        public readonly string strPrintPosition = "centered";
        /// <summary>
        /// Measures are doubles, so fractional values such as 59.5 keep their fraction; SettingsFrm
        /// edits them between 0 and 10000 with two decimals.
        /// </summary>
        public readonly double iPlateWidth = 745;
        public readonly double iPlateHeight = 605;
        public readonly double iPrintHeight = 510;
        public readonly double iCutOffPaper = 0;
        public readonly double iStartPrintBottom = 59.5;
        public readonly bool bUseIZPerfectSettup = true;
        public readonly bool bLocalServer = true;
        public readonly string strServerIPAddress = "localhost";
        public readonly bool bLogActive = false;
    }

    /// <summary>
    /// Log levels as LogFiles writes them: 1 is "failed", 4 is "info1".
    /// </summary>
    enum LogfileType
    {
        Error = 1,
        Debug = 4
    }
}
