/*
 * Appends timestamped lines to one log file per day, in a folder set through m_LogPath or the
 * constructor, and does nothing while ConfigFile.LogActive is false. Each line is written as plain
 * text or as a coloured HTML span, depending on logTypeText. The level number picks the label or
 * colour: 1 is failed/red, 2 message/blue, 4 info1/yellow, and any other number info/green. All
 * writes pass through one lock. CreatNewLogFile renames today's log and removes old logs by the
 * date at the start of their names, and DeleteAllLogs removes files of any kind by age.
 */
using System;
using System.IO;

namespace SelvaTro.Classes
{
	class LogFiles
	{
		static string m_strLogPath;

        static bool logTypeText = true;

        public enum enumSource { ComandsDB }
		/// <summary>
		/// This instance constructor sets the static folder, so every caller uses the path from the
		/// latest instance or m_LogPath assignment.
		/// </summary>
		public LogFiles(string filePath)
		{
			m_strLogPath=filePath;
		}

		public static string m_LogPath
		{
			set{m_strLogPath = value;}
			get{return m_strLogPath;}
		}

		/// <summary>
		/// Logs the first _size bytes as hyphen-separated hex pairs; the bytes 0x1B and 0x41 with
		/// size 2 give '1B-41'. The timestamp ends in ' # ' to set the bytes apart.
		/// </summary>
		public static void SaveLogFile(byte[] _cmd, int _size, Int32 _color)
		{
            if (!ConfigFile.LogActive)
            {
                return;
            }

			string strLogMessage , sPath;

            strLogMessage = DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss # ");
			strLogMessage +=  BitConverter.ToString(_cmd,0,_size);

            sPath = m_strLogPath + "/" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd") + "_log.html";

            if (logTypeText)
            {
                sPath = m_strLogPath + "/" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd") + "_log.txt";

                strLogMessage = (_color == 4 ? "info1:  " : (_color == 2 ? "message: " : (_color == 1 ? "failed:  " : "info:  "))) + strLogMessage;
                strLogMessage += "\n";
            }
            else
            {
                string _color1 = ( _color == 4 ? "yellow" : ( _color == 2 ? "blue" : ( _color == 1 ? "red" : "green" )));
                strLogMessage = "<span style='color:" + _color1 + "'>" + strLogMessage + "</span>";
                strLogMessage += "</BR>";
            }
            WriteFile(sPath, strLogMessage);

		}

		public static void SaveLogFile(string _message, Int32 _color)
		{
            if (!ConfigFile.LogActive)
            {
                return;
            }


            
			string strLogMessage , sPath;

            strLogMessage = DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss ");
			strLogMessage +=  _message;

            sPath = m_strLogPath + "/" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd") + "_log.html";

            if (logTypeText)
            {
                sPath = m_strLogPath + "/" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd") + "_log.txt";

                strLogMessage = (_color == 4 ? "info1:  " : (_color == 2 ? "message: " : (_color == 1 ? "failed:  " : "info:  "))) + strLogMessage;
                strLogMessage += "\n";
            }
            else
            {
                string _color1 = (_color == 4 ? "yellow" : (_color == 2 ? "blue" : (_color == 1 ? "red" : "green")));
                strLogMessage = "<span style='color:" + _color1 + "'>" + strLogMessage + "</span>";
                strLogMessage += "</BR>";
            }
            WriteFile(sPath, strLogMessage);
        }      
        /// <summary>
        /// Prefixes the source name, as in 'ComandsDB: ', and logs at level 3, which is labelled
        /// info.
        /// </summary>
        public static void SaveLogFile(string _message, enumSource _source)
        {
            SaveLogFile(_source + ": " + _message, 3);
        }

        static  object csFileLock = new object();
        /// <summary>
        /// Opens the file in append mode for each message, inside the lock. A write error is
        /// rethrown to whoever logged the message.
        /// </summary>
        static void  WriteFile(string _path, string _content)
        {
            if (!ConfigFile.LogActive)
            {
                return;
            }

            lock (csFileLock)
            {
                // Open our file here
                try
                {
                    using (StreamWriter tout = new StreamWriter(_path, true))
                        tout.Write(_content);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }
		/// <summary>
		/// Renames today's log to a name that includes the current time, then deletes logs of the
		/// current type whose names start with a date more than ten days back. Dates are compared
		/// as yyyyMMdd numbers, which sort like the dates themselves. A name whose first eight
		/// characters don't parse gives 0, and the check for above 2000 keeps that file.
		/// </summary>
		public static void CreatNewLogFile()
		{
            if (!ConfigFile.LogActive)
            {
                return;
            }


            string   sPathOld = m_strLogPath + @"/" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd") + "_log." + (logTypeText ? "txt" : "html");
			string   sPathNew = m_strLogPath + @"/" + DateTime.Now.ToLocalTime().ToString("yyyyMMdd_HHmmss") + "_log." + (logTypeText ? "txt" : "html");
			if(File.Exists(sPathOld))
			{
				File.Move(sPathOld, sPathNew);
                File.Delete(sPathOld);
            }
            DateTime _date = DateTime.Now.AddDays(-10);
            long _alldate, _filedate;
            long.TryParse(_date.ToString("yyyyMMdd"), out _alldate);
            foreach (string foundFile in Directory.GetFiles(m_strLogPath, logTypeText ? "*.txt" : "*.html"))
            {
                string name = Path.GetFileName(foundFile);
                try
                {
                    if (name.Length > 8)
                    {
                        long.TryParse(name.Substring(0, 8), out _filedate);
                        if (_filedate > 2000 && _alldate > _filedate)
                        {
                            File.Delete(foundFile);
                        }
                    }
                }
                catch (IOException ex)
                {
                    LogFiles.SaveLogFile(ex.Message, (int)LogfileType.Error);
                }
            }
        }

        

		

		/// <summary>
		/// Deletes every file in the log folder, including the _cfg.ini copies, whose name starts
		/// with a date older than _olderThenDays days; the date is read as yyyy/MM/dd from the
		/// first eight characters. A name that doesn't parse leaves the minimum date, which counts
		/// as old, so that file is deleted too. Names of eight characters or fewer are kept, and
		/// this method runs even while logging is off.
		/// </summary>
		public static void  DeleteAllLogs(int _olderThenDays)
		{
			foreach (string foundFile in Directory.GetFiles(m_strLogPath, "*.*"))
            {
				string name = Path.GetFileName(foundFile);
				if(name.Length>8)
				{
					DateTime _dt = DateTime.Now;
					DateTime _fileDate;
					DateTime.TryParse( $"{name.Substring(0, 4)}/{name.Substring(4, 2)}/{name.Substring(6, 2)}",out _fileDate);
					int _days = _dt.Subtract(_fileDate).Days;
					if(_days > _olderThenDays)
					{
						try
						{
							File.Delete(foundFile);
						}
						catch (Exception e)
                        {
                            LogFiles.SaveLogFile($"Error df - {e.ToString()}", (int)LogfileType.Error);
						}
					}
				}
			}
		}
	}
}
