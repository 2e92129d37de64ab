// Stand-in for I2 Localization's LocalizationManager (namespace I2.Loc): the current language code
// and the term lookup in the terms file that ships with the game (Resources/I2Languages.csv).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        /// <summary>The language the texts are shown in, as an ISO code ("en", "ar", ...); a setting.</summary>
        public static string CurrentLanguageCode { get; set; } = "en";

        /// <summary>
        /// Where the terms file is read from: a CSV with a header line, then `term,text` lines
        /// (fields may be quoted). Default: Resources/I2Languages.csv beside the program.
        /// </summary>
        public static string TermsFilePath { get; set; } =
            Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");

        static Dictionary<string, string> terms;
        static string loadedPath;

        /// <summary>The text of the term; a term not in the file (or no file) gives the term itself.</summary>
        public static string GetTranslation(string Term)
        {
            if (Term == null) return null;
            if (terms == null || loadedPath != TermsFilePath) Load();
            string text;
            return terms.TryGetValue(Term, out text) ? text : Term;
        }

        static void Load()
        {
            loadedPath = TermsFilePath;
            terms = new Dictionary<string, string>();
            if (!File.Exists(loadedPath)) return;
            bool header = true;
            foreach (var line in File.ReadAllLines(loadedPath, Encoding.UTF8))
            {
                if (header) { header = false; continue; }
                if (line.Length == 0) continue;
                var fields = SplitCsv(line);
                if (fields.Count >= 2) terms[fields[0]] = fields[1];
            }
        }

        static List<string> SplitCsv(string line)
        {
            var fields = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else sb.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { fields.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(c);
            }
            fields.Add(sb.ToString());
            return fields;
        }
    }
}
