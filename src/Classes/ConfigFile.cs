/*
 * Keeps the application's settings in static state. LoadFile parses a sectioned key=value text
 * file into a synchronized table keyed by upper-cased section and key. LoadItems then copies the
 * known GENERAL entries into fields, recording a default for each missing key, and SaveFile writes
 * those fields back as text. ReadPressConnectionFile lays values from a press connection XML file
 * over them, raises RefreshPressConnectionFile and copies the settings file into the log folder.
 * StartThreadForFiles runs a background loop that calls ReadPressConnectionFile again whenever the
 * XML file's write time changes. LoadFile must run before SaveFile, because SaveFile writes to the
 * path LoadFile stores.
 */
using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SelvaTro.UI;



namespace SelvaTro.Classes
{
	class ConfigFile
	{
		/// <summary>
		/// Table key. As a struct it compares by value, so two pairs with equal Section and Key
		/// strings find the same entry; every caller upper-cases both parts first, so lookups
		/// ignore case.
		/// </summary>
		private struct SectionPair
		{
			public String Section;
			public String Key;
		}

        public static string ClientIPAddress4ServerJobs { get; set; } = "127.0.0.1";
        public static string LastClientIPAddress { get; private set; } = "";

        /// <summary>
        /// Path given to the last LoadFile. SaveFile overwrites this file and
        /// ReadPressConnectionFile copies it into the log folder, so both need LoadFile to have run
        /// first.
        /// </summary>
        static private String m_strCfgPathFile = "";
        
		/// <summary>
		/// Maintain keypairs in a hashtable
		/// </summary>
		static Hashtable keyPairs = Hashtable.Synchronized(new Hashtable());


        // IZ Perfect Versions
        static string izPerfectPath = "InkzonePerfect8";
        /// <summary>
        /// Folder name under the Personal folder's DI directory that holds the press connection
        /// file. Setting it rebuilds both paths; otherwise the field initializers below compute
        /// them once from the default. Those initializers read this property, and static
        /// initializers run in text order, so izPerfectPath has to stay declared above them.
        /// </summary>
        public static string IZperfectPath
        {
            get
            {
                return izPerfectPath;
            }
            set
            {
                izPerfectPath = value;
                strPressConnectionPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/DI/" + IZperfectPath + "/pressconnection.xml";
                strPressConnectionPath1 = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/DI/" + IZperfectPath + "/pressconnection.sil";
            }
        }
        /// <summary>
        /// The XML file the polling thread watches. ReadPressConnectionFile copies it to the .sil
        /// path below and parses the copy, not this file.
        /// </summary>
        static string strPressConnectionPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/DI/" + IZperfectPath + "/pressconnection.xml";
        static string strPressConnectionPath1 = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/DI/" + IZperfectPath + "/pressconnection.sil";
        /// <summary>
        /// Raised with a null sender after each ReadPressConnectionFile call that read the file
        /// text, even when that text failed to parse as XML.
        /// </summary>
        public static event EventHandler RefreshPressConnectionFile;


		/// <summary>
		/// Startup values that hold until the constructor resets them to m_const defaults or
		/// LoadItems replaces them with values from the file.
		/// </summary>
		static string m_strServerIPAddress = "localhost";
		static double m_StartPrintBottom = 59.5;
		static double m_PrintHeight = 510;
		static double m_PlateHeight = 605;
		static double m_PlateWidth = 745;
		static double m_CutOffPaper = 0;
		static string m_PrepressLayout = "plate";
		static string m_PrintPosition = "centered";
		/// <summary>
		/// Guards only m_Running, through the Running property.
		/// </summary>
		static object lockRunning = new object();
		static bool m_UseIZPerfectSetup = true;
		static bool m_Running = true;
		static bool m_LogActive = false;

		//constructor
		public ConfigFile()
		{  
			// set defaults here
			m_strCfgPathFile = "";
			// This instance constructor resets shared static state. Creating an instance after
			// LoadFile discards the loaded values of these fields and clears the stored file path,
			// so a later SaveFile has no path to write to.
			m_strServerIPAddress = m_const.strServerIPAddress;
			m_StartPrintBottom = m_const.iStartPrintBottom;
			m_PrintHeight = m_const.iPrintHeight;
			m_PlateHeight = m_const.iPlateHeight;
			m_PlateWidth = m_const.iPlateWidth;
			m_CutOffPaper = m_const.iCutOffPaper;
			m_PrepressLayout = m_const.strPrepressLayout;
			m_PrintPosition = m_const.strPrintPosition;
			m_UseIZPerfectSetup = m_const.bUseIZPerfectSettup;
			m_Running = true;
			m_LogActive = m_const.bLogActive;
			iErrorState = 16;
		}
        public static bool IsSaveXML { get; set; } = false;
        public static string SaveXMLPath { get; set; } = "";


        

        /// <summary>
        /// Polls the press connection file's write time once a second and rereads it when the time
        /// changes. The loop never ends; the time is kept only after a read that did not throw, so
        /// a file another program still holds is read again on the next pass.
        /// </summary>
        static void ThreadFilesChanges()
        {
            // Both start at the current time, so the first pass sees a different write time and
            // reads the file straight away. A missing file reports a fixed early write time rather
            // than throwing, so the read is tried once and then again only when that time changes.
            DateTime time = DateTime.Now;
            DateTime time1 = DateTime.Now;
            while (true)
            {
                try
                {
                    time = File.GetLastWriteTime(strPressConnectionPath);
                    if (time1 != time)
                    {
                       ReadPressConnectionFile();
                        time1 = time;

                    }
                }
                catch (Exception e)
                {
                    // This log line is itself skipped while LogActive is false.
                    LogFiles.SaveLogFile("Failed PPF thread: " + e.Message, (int)LogfileType.Error);
                }
                Thread.Sleep(1000);

            }
        }
        /// <summary>
        /// Each call starts one more independent polling thread on the same file.
        /// </summary>
        public static void StartThreadForFiles()
        {
            // A background thread, so its endless loop does not keep the process alive after the
            // main form closes.
            Thread t = new Thread(ThreadFilesChanges);
            t.IsBackground = true;
            t.Start();
        }
          


		// This opens the hash table from file
		// (from config file or simmilar)
		public static void LoadFile(string _FilePath)
		{
            // The table is cleared first, so a missing file leaves it empty and LoadItems then
            // gives every setting its default.
            TextReader tr = null;
            keyPairs.Clear();
            m_strCfgPathFile = _FilePath;
			
			if (File.Exists(m_strCfgPathFile))
			{
				// Open our file here
				try
				{
					tr = new StreamReader(m_strCfgPathFile);
					string line = tr.ReadLine();
					string SectionName = null;
					
					while (line  != null)
					{
						// Blank and whitespace-only lines are skipped. There is no comment syntax,
						// so any other line that is not a section marker becomes a key.
						line = line.Trim();
						if (line != "")
						{
							// test for section marker
							if (line.StartsWith("[") && line.EndsWith("]"))
							{
								// '[General]' gives 'General', which is upper-cased when stored. A
								// section stays in force until the next marker.
								SectionName = line.Substring(1, line.Length - 2);
							}
							else
							{
								
								SectionPair sp;
								// Splits at the first '=' only, so 'Path=a=b' gives key 'PATH' and
								// value 'a=b'. Only the whole line is trimmed, so spaces around
								// '=' stay part of the key and the value.
								String[] keyPair = line.Split(new Char[] {'=' }, 2);
								String value = null;
								
								if (SectionName == null)
								{
									// Pairs that come before any section marker go under ROOT.
									SectionName = "ROOT";
								}
								sp.Section = SectionName.ToUpper();
								sp.Key = keyPair[0].ToUpper();

								
								// A line with no '=' stores its key with a null value; the int and
								// double readers then return their default.
								if (keyPair.Length > 1)
								{
									value = keyPair[1];
								}
								
								// A section and key given twice keeps the last value.
								keyPairs[sp] = value;
							}
						}
                        line = tr.ReadLine();
                    }
				}
				catch (Exception e)
				{
                    // The error is logged and rethrown. The finally block still closes the reader,
                    // LoadItems does not run, and the table keeps the pairs read so far.
                    LogFiles.SaveLogFile("Error read config file! " + e.Message, (int)LogfileType.Error);
                    throw e;
				}
				finally
				{
                    LogFiles.SaveLogFile("End read config file! ", 3);
                    if (tr != null)
						tr.Close();
				}
			}

            // Runs even when the file is missing, so every field gets a value from the file or its
            // default, and the press connection file is then read.
            LoadItems();


        }

        /// <summary>
        /// Returns the stored text as it is, which is null for a key written without '='. A missing
        /// key gets the default, which is also stored, so the table comes to hold every setting
        /// that has been asked for.
        /// </summary>
        static string GetSetting(string sectionName, string settingName, string Default)
        {
            SectionPair sp;
            sp.Section = sectionName.ToUpper();
            sp.Key = settingName.ToUpper();
            string _return = "";
            if (keyPairs.ContainsKey(sp))
            {
                _return = (string)keyPairs[sp];
            }
            else
            {
                _return = Default;
                AddSetting(sectionName, settingName, _return);
            }
            return _return;
        }

        /// <summary>
        /// Example: 'KEYS=abc' makes LoadItems get its default 23 while 'abc' stays in the table. A
        /// missing key stores the default as text.
        /// </summary>
        private static int GetSetting(string sectionName, string settingName, int Default)
        {
            SectionPair sp;
            sp.Section = sectionName.ToUpper();
            sp.Key = settingName.ToUpper();
            int _return = 0;
            if (keyPairs.ContainsKey(sp))
            {
                // An empty or unparsable value gives the default.
                if (!Int32.TryParse((String)keyPairs[sp],  out _return))
                    _return = Default;

            }
            else
            {
                _return = Default;
                AddSetting(sectionName, settingName, _return.ToString());
            }
            return _return;
        }
        private static double GetSetting(string sectionName, string settingName, double Default)
        {
            SectionPair sp;
            sp.Section = sectionName.ToUpper();
            sp.Key = settingName.ToUpper();
            double _return = 0;
            if (keyPairs.ContainsKey(sp))
            {
                // Parses with the current culture, while SaveFile writes with the same culture; a
                // file moved between locales with different decimal separators can read back wrong
                // or as the default, which an empty or unparsable value also gives.
                if (!Double.TryParse((String)keyPairs[sp], out _return))
                    _return = Default;

            }
            else
            {
                // The default is stored through ToString under the current culture, the same form
                // the parse above expects.
                _return = Default;
                AddSetting(sectionName, settingName, _return.ToString());
            }
            return _return;
        }
        /// <summary>
        /// Only a value that trims to exactly '1' counts as true; 'true', 'yes' or '2' all read as
        /// false. A missing key returns the default and stores it as '1' or '0'.
        /// </summary>
        private static bool GetSetting(string sectionName, string settingName, bool Default)
        {
            SectionPair sp;
            sp.Section = sectionName.ToUpper();
            sp.Key = settingName.ToUpper();
            var _return = Default;
            if (keyPairs.ContainsKey(sp))
            {
                _return = ((String)keyPairs[sp]).Trim() == "1";

            }
            else
            {
                AddSetting(sectionName, settingName, _return ? "1" : "0");
            }
            return _return;
        }
        /// <summary>
        /// Adds or replaces the entry under the same upper-cased key the readers use. The property
        /// setters call it so the table follows their fields.
        /// </summary>
        static void AddSetting(string sectionName, string settingName, string settingValue)
        {
            SectionPair sp;
            sp.Section = sectionName.ToUpper();
            sp.Key = settingName.ToUpper();
            if (keyPairs.ContainsKey(sp))
                keyPairs[sp] = settingValue;
            else
                keyPairs.Add(sp, settingValue);
        }

        static void DeleteSetting(string sectionName, string settingName)
        {
            SectionPair sp;
            sp.Section = sectionName.ToUpper();
            sp.Key = settingName.ToUpper();
            // don't throw exception if it doesn't exist.
            if (keyPairs.ContainsKey(sp))
            {
                keyPairs.Remove(sp);
            }
        }



        /// <summary>
        /// Supplies every section name, key name and default used by the constructor, LoadItems,
        /// SaveFile and the property setters.
        /// </summary>
        private static Constants m_const = new Constants();

		/// <summary>
		/// The order of calls matters. UseIZPerfectSetup is read from the file before
		/// ReadPressConnectionFile runs, because that method checks it to decide whether the XML
		/// overrides the layout, plate and print values. When it does, the XML values win over
		/// those just read from the file.
		/// </summary>
		static void LoadItems()
		{
            SetNameFormat();
			ClientIPAddress4ServerJobs = GetSetting(m_const.GENERAL, m_const.CLIENTIPADDRESS, "");
            if (ClientIPAddress4ServerJobs.Trim() == "")
            {
                ClientIPAddress4ServerJobs = "127.0.0.1";
            }
            // These two use literal defaults instead of m_const ones, and the XML may replace
            // both.
            KeysNumber = GetSetting(m_const.GENERAL, m_const.KEYS, 23);
            KeyWidth = GetSetting(m_const.GENERAL, m_const.KEYSWIDTH, 32.5);
            m_PrepressLayout = GetSetting(m_const.GENERAL, m_const.PREPRESSLAYOUT, m_const.strPrepressLayout);
			m_PrintPosition = GetSetting(m_const.GENERAL, m_const.PRINTPOSITION, m_const.strPrintPosition);
			m_PlateWidth = GetSetting(m_const.GENERAL, m_const.PLATEWIDTH, m_const.iPlateWidth);
			m_PlateHeight = GetSetting(m_const.GENERAL, m_const.PLATEHEIGHT, m_const.iPlateHeight);
			m_PrintHeight = GetSetting(m_const.GENERAL, m_const.PRINTHEIGHT, m_const.iPrintHeight);
			m_CutOffPaper = GetSetting(m_const.GENERAL, m_const.CUTOFFPAPER, m_const.iCutOffPaper);
			m_StartPrintBottom = GetSetting(m_const.GENERAL, m_const.STARTPRINTBOTTOM, m_const.iStartPrintBottom);
			m_UseIZPerfectSetup = GetSetting(m_const.GENERAL, m_const.USEIZPREFECTSETTUP, m_const.bUseIZPerfectSettup);
			IsServerLocal = GetSetting(m_const.GENERAL, m_const.LOCALSERVER, m_const.bLocalServer);
			m_strServerIPAddress = GetSetting(m_const.GENERAL, m_const.SERVERIPADDRESS, m_const.strServerIPAddress);
			IsSaveXML = GetSetting(m_const.GENERAL, m_const.XMLOUTPUT, false);
            SaveXMLPath = GetSetting(m_const.GENERAL, m_const.XMLOUTPUTPATH, "");
            m_LogActive = GetSetting(m_const.GENERAL, m_const.LOGACTIVE, m_const.bLogActive);
            ReadPressConnectionFile();


        }

        /// <summary>
        /// Scans the Personal folder for files named lcips*.txt and takes the number after 'lcips';
        /// for example, 'lcips12.txt' gives 12. With several matches the last one listed wins, a
        /// name that is not a number sets 0, and with no match NameFormat4DB keeps its value.
        /// </summary>
        private static void SetNameFormat()
        {
            foreach (string foundFile in Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "lcips*.txt"))
            {
                string name = Path.GetFileNameWithoutExtension(foundFile).Remove(0, "lcips".Length);
                int _a = 0;
                Int32.TryParse(name, out _a);
                NameFormat4DB = _a;
            }
        }

        private static int iErrorState;
		/// <summary>
		/// Rebuilds the whole file from the fields, not from the table. Only the GENERAL keys
		/// listed here survive a save; other sections and unknown keys that LoadFile read are
		/// dropped. Numbers are written under the current culture.
		/// </summary>
		public static void SaveFile()
		{

            // Records the values at level 3 before writing, in the same order as the rpc line in
            // ReadPressConnectionFile, so the two lines can be compared in the log.
            LogFiles.SaveLogFile(string.Format("scfg:{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}", m_PrepressLayout, m_PrintPosition, m_PlateWidth, m_PlateHeight, m_PrintHeight, m_StartPrintBottom,
                m_CutOffPaper, IsServerLocal, m_strServerIPAddress), 3);

			string strText = "";
			strText += "["+ m_const.GENERAL + "]\r\n";
			strText +=string.Format("{0}={1}\r\n", m_const.CLIENTIPADDRESS, ClientIPAddress4ServerJobs );
			strText +=string.Format("{0}={1}\r\n", m_const.KEYS, KeysNumber );
			strText +=string.Format("{0}={1}\r\n", m_const.KEYSWIDTH, KeyWidth );
			strText +=string.Format("{0}={1}\r\n", m_const.PREPRESSLAYOUT, m_PrepressLayout );
			strText +=string.Format("{0}={1}\r\n", m_const.PRINTPOSITION, m_PrintPosition );
			strText +=string.Format("{0}={1}\r\n", m_const.PLATEWIDTH, m_PlateWidth );
			strText +=string.Format("{0}={1}\r\n", m_const.PLATEHEIGHT, m_PlateHeight );
			strText +=string.Format("{0}={1}\r\n", m_const.PRINTHEIGHT, m_PrintHeight );
			strText +=string.Format("{0}={1}\r\n", m_const.STARTPRINTBOTTOM, m_StartPrintBottom );
			strText +=string.Format("{0}={1}\r\n", m_const.CUTOFFPAPER, m_CutOffPaper );
			strText +=string.Format("{0}={1}\r\n", m_const.USEIZPREFECTSETTUP, m_UseIZPerfectSetup ? "1" : "0");
			strText +=string.Format("{0}={1}\r\n", m_const.LOCALSERVER, IsServerLocal ? "1" : "0");
			strText +=string.Format("{0}={1}\r\n", m_const.SERVERIPADDRESS, m_strServerIPAddress);
			strText +=string.Format("{0}={1}\r\n", m_const.LOGACTIVE, m_LogActive ? "1" : "0");
            strText += string.Format("{0}={1}\r\n", m_const.XMLOUTPUT, IsSaveXML ? "1" : "0");
            strText += string.Format("{0}={1}\r\n", m_const.XMLOUTPUTPATH, SaveXMLPath);


            // The number goes on a line of its own after the last setting, with no key; the next
            // load keeps it as a key with no value, which no setting reads.
            if (NameFormat4DB > 0)
            {
                strText += NameFormat4DB.ToString();
            }

            // Open our file here
            try
			{
				// StreamWriter replaces the file's whole content. An empty path, left by the
				// constructor or by LoadFile never running, makes it throw.
				using (StreamWriter tout = new StreamWriter(m_strCfgPathFile))
					tout.Write(strText);
			}
            catch (Exception e)
            {
                LogFiles.SaveLogFile("Error save config file! " + e.Message, (int)LogfileType.Error);
                // The error is logged and rethrown, so a failed write reaches the caller.
                throw e;
            }
        }

		/// <summary>
		/// The getter returns localhost while IsServerLocal is true, whatever address is stored.
		/// The setter ignores empty or blank input, logging the call stack instead, and trims any
		/// other value before storing it in both the field and the table.
		/// </summary>
		public static string ServerIPAddress
		{
			get 
			{
				return IsServerLocal ? "localhost" : m_strServerIPAddress ;
			}
			set
			{

           
				if ( value.Trim() != "")
				{
                    m_strServerIPAddress = value.Trim();
					AddSetting(m_const.GENERAL, m_const.SERVERIPADDRESS, m_strServerIPAddress );
				}
                else
                {
                    LogFiles.SaveLogFile("set server ip: " + value + ", " + Environment.StackTrace, 3);
                }
            }
		}
        /// <summary>
        /// An auto-property that never touches the table, so a change reaches the file only through
        /// SaveFile's LOCALSERVER line.
        /// </summary>
        public static bool IsServerLocal { get; set; } = true;

        public static string ClientPort { get; } = "5984";
        public static string ServerPort { get; } = "5984";

		/// <summary>
		/// Each setter from here down writes both the field and its table entry.
		/// ReadPressConnectionFile goes through these setters, so values taken from the XML also
		/// land in the table.
		/// </summary>
		public static string PrepressLayout
        {
			get
			{return m_PrepressLayout;
			}
			set 
			{ 
				m_PrepressLayout = value;
				AddSetting(m_const.GENERAL, m_const.PREPRESSLAYOUT, m_PrepressLayout );
			}
		}

		public static string PrintPosition
        {
			get
			{return m_PrintPosition;
			}
			set 
			{ 
				m_PrintPosition = value;
				AddSetting(m_const.GENERAL, m_const.PRINTPOSITION, m_PrintPosition );
			}
		}
		public static double PlateWidth
        {
			get
			{return m_PlateWidth;
			}
			set 
			{ 
				m_PlateWidth = value;
				AddSetting(m_const.GENERAL, m_const.PLATEWIDTH, m_PlateWidth.ToString() );
			}
		}
		public static double PlateHeight
        {
			get
			{return m_PlateHeight;
			}
			set 
			{ m_PlateHeight = value;
				AddSetting(m_const.GENERAL, m_const.PLATEHEIGHT, m_PlateHeight.ToString() );
			}
		}
		public static double PrintHeight
        {
			get
			{
                return m_PrintHeight;
			}
			set 
			{ 
				m_PrintHeight = value;
				AddSetting(m_const.GENERAL, m_const.PRINTHEIGHT, m_PrintHeight.ToString() );
			}
		}
		public static double StartPrintBottom
        {
			get
			{return m_StartPrintBottom;
			}
			set 
			{ 
				m_StartPrintBottom = value;
				AddSetting(m_const.GENERAL, m_const.STARTPRINTBOTTOM, m_StartPrintBottom.ToString() );
			}
		}
		public static double CutOffPaperBottom
        {
			get
			{return m_CutOffPaper;
			}
			set 
			{ 
				m_CutOffPaper = value;
				AddSetting(m_const.GENERAL, m_const.CUTOFFPAPER, m_CutOffPaper.ToString() );
			}
		}

		/// <summary>
		/// Both the getter and the setter take the lock, so the flag is read and written the same
		/// way from any thread.
		/// </summary>
		public static bool Running
        {
			get
			{
				bool _ret = true;
				lock(lockRunning)
				{
					_ret = m_Running;
				}
				return _ret;
			}
			set 
			{ 
				lock(lockRunning)
				{
					m_Running = value;
				}
			}
		}
        /// <summary>
        /// Set only from the press connection XML, trimmed and lower-cased; SaveFile never writes
        /// it.
        /// </summary>
        public static string Language { get; set; } = "en";
		public static bool UseIZPerfectSetup
        {
			get
			{return m_UseIZPerfectSetup;
			}
			set 
			{ 
				m_UseIZPerfectSetup = value;
				AddSetting(m_const.GENERAL, m_const.USEIZPREFECTSETTUP, m_UseIZPerfectSetup ? "1" : "0" );
			}
		}
		public static bool LogActive
        {
			get
			{return m_LogActive;
			}
			set 
			{ 
				m_LogActive = value;
				AddSetting(m_const.GENERAL, m_const.LOGACTIVE, m_LogActive ? "1" : "0" );
			}
		}
        /// <summary>
        /// SetNameFormat sets this from an lcips file name. SaveFile appends it as a bare last line
        /// when it is above zero.
        /// </summary>
        public static int NameFormat4DB { get; set; } = 0;
        
        /// <summary>
        /// With a 'sheet' layout, this times KeyWidth gives the plate width; 23 keys of 32.5 give
        /// 747.5 before ToInt converts it.
        /// </summary>
        public static int KeysNumber { get; set; } = 23;
        public static double KeyWidth { get; set; } = 32.5;



        public static int UsePrepress { get; set; } = 2;
        public static MainFrm MainFrm { get; set; } = null;
        public static string PressName { get; set; }
        public static string LocalPC_IP { get; set; }




        private static int ErrorState { get { return iErrorState; } set { iErrorState = value; } }
        public static double SlideWidth { get; set; } = 5.0;



        /// <summary>
        /// With an argument it reads that file directly. Without one it first overwrites the .sil
        /// copy with the watched XML and reads the copy, or logs and returns early when the source
        /// is missing. Copy and read errors are not caught here: LoadFile passes them to its
        /// caller, and the polling thread logs them and tries again a second later.
        /// </summary>
        public static void ReadPressConnectionFile(string _pressConnectionFile = "")
        {
            string _ret = "";
            if (_pressConnectionFile != "")
            {
                _ret = File.ReadAllText(_pressConnectionFile);
            }
            else
            {
                if (!System.IO.File.Exists(strPressConnectionPath))
                {
                    LogFiles.SaveLogFile("PressConnection do not exist!", 2);
                    return;
                }
                System.IO.File.Copy(strPressConnectionPath, strPressConnectionPath1, true);
                _ret = File.ReadAllText(strPressConnectionPath1);
            }

            try
            {
                XmlDocument _doc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities.
                _doc.XmlResolver = null;
                _doc.LoadXml(_ret);


                // Each tag is looked up anywhere in the document and only its first match is used.
                // An absent tag leaves the current value unchanged.
                XmlNodeList _list = _doc.GetElementsByTagName("Language");
                if (_list != null && _list.Count > 0)
                {
                    Language = _list[0].InnerText.Trim().ToLower();
                }

                _list = _doc.GetElementsByTagName("Keys");
                if (_list != null && _list.Count > 0)
                {
                    int _keysnumber;
                    // A missing or non-numeric count parses to 0 and is ignored, so only a
                    // positive count replaces KeysNumber.
                    Int32.TryParse(_list[0].InnerText, out _keysnumber);
                    if (_keysnumber > 0)
                    {
                        KeysNumber = _keysnumber;
                    }
                }
                _list = _doc.GetElementsByTagName("KeyWidth");
                if (_list != null && _list.Count > 0)
                {
                    // Swaps '.' for the culture's decimal separator so that XML written with a
                    // point parses under a comma culture; under a German culture, '32.5' becomes
                    // '32,5'.
                    char _numDecSeparator = Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator); ;

                    double _keyswidth;
                    Double.TryParse(_list[0].InnerText.Replace('.', _numDecSeparator), out _keyswidth);
                    if (_keyswidth > 0)
                    {
                        KeyWidth = _keyswidth;
                    }
                }

                _list = _doc.GetElementsByTagName("PressName");
                if (_list != null && _list.Count > 0)
                {
                    PressName = _list[0].InnerText.Trim();
                }


                // The layout and size tags apply only while UseIZPerfectSetup is true; otherwise
                // the values from the settings file stay.
                if (UseIZPerfectSetup)
                {
                    _list = _doc.GetElementsByTagName("PrepressLayout");
                    if (_list != null && _list.Count > 0)
                    {
                        PrepressLayout = _list[0].InnerText;
                    }
                    _list = _doc.GetElementsByTagName("PrintPosition");
                    if (_list != null && _list.Count > 0)
                    {
                        PrintPosition = _list[0].InnerText;
                    }
                    // Plate width, plate height and print height must parse above 0 to be taken,
                    // while PrintStart and CutOffPaper below also accept 0.
                    _list = _doc.GetElementsByTagName("PlateWidth");
                    if (_list != null && _list.Count > 0)
                    {
                        char _numDecSeparator = Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator); ;

                        double _iplatewidth;
                        Double.TryParse(_list[0].InnerText.Replace('.', _numDecSeparator), out _iplatewidth);
                        if (_iplatewidth > 0)
                        {
                            PlateWidth = _iplatewidth;
                        }
                    }
                    _list = _doc.GetElementsByTagName("PlateHeight");
                    if (_list != null && _list.Count > 0)
                    {
                        char _numDecSeparator = Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator); ;

                        double _iplateheight;
                        Double.TryParse(_list[0].InnerText.Replace('.', _numDecSeparator), out _iplateheight);
                        if (_iplateheight > 0)
                        {
                            PlateHeight = _iplateheight;
                        }
                    }
                    _list = _doc.GetElementsByTagName("PrintHeight");
                    if (_list != null && _list.Count > 0)
                    {
                        char _numDecSeparator = Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator); ;

                        double _iprintheight;
                        Double.TryParse(_list[0].InnerText.Replace('.', _numDecSeparator), out _iprintheight);
                        if (_iprintheight > 0)
                        {
                            PrintHeight = _iprintheight;
                        }

                    }
                    _list = _doc.GetElementsByTagName("PrintStart");
                    if (_list != null && _list.Count > 0)
                    {
                        char _numDecSeparator = Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator); ;

                        double _iprintstart;
                        Double.TryParse(_list[0].InnerText.Replace('.', _numDecSeparator), out _iprintstart);
                        if (_iprintstart >= 0)
                        {
                            StartPrintBottom = _iprintstart;
                        }
                    }
                    _list = _doc.GetElementsByTagName("CutOffPaper");
                    if (_list != null && _list.Count > 0)
                    {
                        char _numDecSeparator = Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator); ;

                        double _icutoffpaper;
                        Double.TryParse(_list[0].InnerText.Replace('.', _numDecSeparator), out _icutoffpaper);
                        if (_icutoffpaper >= 0)
                        {
                            CutOffPaperBottom = _icutoffpaper;
                        }
                    }
                }

                // Runs whether UseIZPerfectSetup is on or off. With a 'sheet' layout, in any
                // letter case, the plate height is forced to the print height and the plate width
                // to KeysNumber times KeyWidth, overriding both the file and the XML values.
                if (PrepressLayout.ToLower() == "sheet")
                {
                    PlateHeight = PrintHeight;
                    PlateWidth = (KeysNumber * KeyWidth).ToInt();
                }


            }
            catch (Exception e)
            {
                // Parse errors are only logged. Values set before the failing tag stay, and the
                // event below is still raised.
                LogFiles.SaveLogFile("Error pressconnection: " + e.Message, (int)LogfileType.Error);
            }
            LogFiles.SaveLogFile(string.Format("rpc:{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}", m_PrepressLayout, m_PrintPosition, m_PlateWidth, m_PlateHeight, m_PrintHeight, m_StartPrintBottom,
        m_CutOffPaper, IsServerLocal, m_strServerIPAddress), 3);

            // Handlers run synchronously on the calling thread, which is the polling thread when
            // the file changes.
            if (RefreshPressConnectionFile != null)
            {
                RefreshPressConnectionFile(null, EventArgs.Empty);
            }

            try
            {
                // Saves a copy of the settings file into the log folder on every read, named from
                // the local time to the second plus _cfg.ini. A failed copy is ignored, for
                // example when a copy with the same name already exists or the path is empty.
                File.Copy(m_strCfgPathFile, Path.Combine(LogFiles.m_LogPath, DateTime.Now.ToLocalTime().ToString("yyyyMMdd_HHmmss_cfg.ini")));
            }
            catch
            {

            }

        }

        
        /// <summary>
        /// Returns localhost every time, unlike ClientIPAddress4ServerJobs, which comes from the
        /// file.
        /// </summary>
        public static string ClientIPAddress
        {
            get
            {
                return "localhost";
            }
        }
    }



}
