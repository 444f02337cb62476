/*
 * Config holds a per-input configuration: folder, format, database host and port, what to do with
 * files after processing, and preview options. Two constructors give different defaults.
 */
namespace SelvaTro.Models.FromServer
{
    public class Config
    {
        /// <summary>
        /// Starts a fresh configuration: input_format is "PPF", the database is localhost:5984,
        /// processed files are deleted, and the entry starts disabled.
        /// </summary>
        public Config()
        {
            id = "";
            input_folder = "";
            input_format = "PPF";
            resolution = "";
            rotation = 0;
            negativ = false;
            id_format_name = "";
            ip_db = "localhost";
            port_db = 5984;
            file_after_precessing = "delete";
            file_move_path = "";
            enabled = false;
            deleted = false;
            waiting_time4job_name= 12;
            calculate_coverage = false;
            pdf4preview = false;
            pdf4preview_path = "";
        }

        /// <summary>
        /// Only id is taken from item; every other value is reset. input_format becomes "" rather
        /// than "PPF". pdf4preview_path is not assigned here, so it stays null.
        /// </summary>
        public Config(Config item)
        {
            id = item.id;
            input_folder = "";
            input_format = "";
            resolution = "";
            rotation = 0;
            negativ = false;
            id_format_name = "";
            ip_db = "localhost";
            port_db = 5984;
            file_after_precessing = "delete";
            file_move_path = "";
            enabled = false;
            deleted = false;
            waiting_time4job_name = 12;
        }

        public string id { get; set; }
        public string input_folder { get; set; }
        public string input_format { get; set; }
        public string resolution { get; set; }
        public int rotation { get; set; }
        public bool negativ { get; set; }
        public string id_format_name { get; set; }
        public string ip_db { get; set; }
        public int port_db { get; set; }
        public string file_after_precessing { get; set; }
        public string file_move_path { get; set; }
        public bool enabled { get; set; }
        public bool deleted { get; set; }
        /// <summary>
        /// The initializer runs before either constructor body, and both constructors then set the
        /// same value of 12 again.
        /// </summary>
        public int waiting_time4job_name { get; set; }=12;
        public bool calculate_coverage { get; set; }
        public bool pdf4preview { get; set; }
        public string pdf4preview_path { get; set; }
    }
}
