/*
 * Polls the client CouchDB connection for command changes on a background thread and rebuilds the
 * named job's composition for each RebuildImage command. The thread starts from the stored command
 * sequence, reads the changes after it, fetches each matching command document and picks one of
 * two rebuild classes from its prepress value. The result is written back with the job name, the
 * mode used and whether the rebuild reported no error. RunThread is the stop flag that the loop
 * checks under a lock on each pass.
 */
using SelvaTro.Classes.Rebuid;

using SelvaTro.DataBase;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;
using static SelvaTro.DataBase.CouchDB;

namespace SelvaTro.Classes.CommandsDB
{
    class CommandsDB : IDisposable
    {
        Thread mainThread;
        /// <summary>
        /// Reads and writes go through lockThread because the worker checks this flag while another
        /// thread may clear it. Clearing it ends the loop after the current pass and its sleep.
        /// </summary>
        public bool RunThread
        {
            get { var tmp = true; lock (lockThread) { tmp = runThread; }; return tmp; }
            set { lock (lockThread) { runThread = value; }; }
        }
        bool runThread = true;
        object lockThread = new object();
        /// <summary>
        /// Polling starts as soon as an instance is built. The thread is a background thread, so it
        /// doesn't keep the process alive.
        /// </summary>
        public CommandsDB()
        {
            mainThread = new Thread(ThreadCommands);
            mainThread.IsBackground = true;
            mainThread.Start();
        }

        /// <summary>
        /// This is an explicit implementation, so callers reach it only through IDisposable, for
        /// example with a using block. It aborts the worker instead of clearing RunThread.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (mainThread != null)
            { mainThread.Abort(); mainThread = null; }
        }
        private void ThreadCommands()
        {
            // Starting from the saved sequence means changes recorded before startup are not
            // handled again.
            var lastSeq = CouchDB.ReadCommandLastSeq(CouchDB.enumTypeConnection.Client);

            while (RunThread)
            {
                dynamic docTask = null;
                // Declared outside the try so that the catch block can report the failure under
                // the mode this command used.
                int pp = 1;
                try
                {
                    dynamic res = JsonConvert.DeserializeObject(CouchDB.ReadCommandDocument(CouchDB.enumTypeConnection.Client, 1, lastSeq), Tools.jsonSettings);
                    if (res?.results?.Count > 0)
                    {
                        for (int i = 0; i < res.results.Count; i++)
                        {
                            string id = res.results[i].id;

                            // The sequence advances for every change, matching or not, so skipped
                            // ids are not read again.
                            lastSeq = res.results[i].seq;

                            string[] data = id.Split('_');
                            // Only ids with exactly three underscore-separated parts count.
                            // "a_b_RebuildImage" matches, while "a_RebuildImage" and
                            // "a_b_c_RebuildImage" are skipped.
                            if ((data.Count() == 3) && (data[2] == "RebuildImage"))
                            {
                                docTask = JsonConvert.DeserializeObject(CouchDB.Get_Couch_content(CouchDB.enumTypeConnection.Client, CouchDB.enumTypeDB.commands, id), Tools.jsonSettings);

                                // Reset for each command so that one command's mode doesn't carry
                                // over to the next. A prepress of "2" gives 2 and a missing one
                                // leaves 1. An unparsable value such as "x" makes TryParse set 0,
                                // which still goes to the mode-1 branch.
                                pp = 1;
                                if (docTask.prepress != null)
                                {
                                    int.TryParse((string)docTask.prepress, out pp);
                                }



                                LogFiles.SaveLogFile(String.Format("Rebuild composition pp: {0}", pp.ToString()), LogFiles.enumSource.ComandsDB);

                                if (pp == 2)
                                {
                                    LogFiles.SaveLogFile(String.Format("Rebuild composition start pp2"), LogFiles.enumSource.ComandsDB);
                                    using (RebuidComposition2 composition = new RebuidComposition2((string)docTask.job_name))
                                    {
                                        // Success means the composition's Error is exactly the
                                        // empty string. The mode written follows the branch taken,
                                        // not the raw prepress value.
                                        CouchDB.WriteCommandDocument(
                                            CouchDB.enumTypeConnection.Client,
                                            (string)docTask.job_name,
                                            2,
                                            composition.Error == ""
                                            );
                                        LogFiles.SaveLogFile(String.Format("Rebuild composition: {0}", composition.Error), LogFiles.enumSource.ComandsDB);
                                    }
                                }
                                else
                                {
                                    using (RebuidComposition composition = new RebuidComposition((string)docTask.job_name))
                                    {
                                        CouchDB.WriteCommandDocument(
                                            CouchDB.enumTypeConnection.Client,
                                            (string)docTask.job_name,
                                            1,
                                            composition.Error == ""
                                            );
                                        LogFiles.SaveLogFile(String.Format("Rebuild composition: {0}", composition.Error), LogFiles.enumSource.ComandsDB);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The command's sequence is already consumed, so a command whose handling threw
                    // is answered here as failed, for the prepress mode it would have used.
                    LogFiles.SaveLogFile(String.Format("Rebuild composition failed: {0}", ex.Message), LogFiles.enumSource.ComandsDB);
                    if (docTask != null)
                        CouchDB.WriteCommandDocument(CouchDB.enumTypeConnection.Client, Convert.ToString(docTask.job_name), pp == 2 ? 2 : 1, false);
                }
                // Waits one second between polls, including after an empty result or an exception.
                Thread.Sleep(1000);
            }
        }
    }
}
