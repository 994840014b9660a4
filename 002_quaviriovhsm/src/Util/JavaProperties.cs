using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using log4net;

namespace quavirio.vhsm.Util
{
    /// <summary>
    /// Umozliwia tworzenie pliku properties modyfkowanego logiczniej niez 
    /// odpowiadjący plik java properties
    /// </summary>
    public class JavaProperties
    {
        /// <summary>
        /// Keys read from a file are stored in lowercase; GetProperty and SetProperty do not
        /// lowercase their argument.
        /// </summary>
        private Hashtable ht = new Hashtable();

        /// <summary>
        /// Logger log4net
        /// </summary>
        private static ILog log = LogManager.GetLogger("JavaProperties");

        /// <summary>
        /// Loads the properties from a file simultaneously ignoring blank lines .
        /// </summary>
        /// <param name="path"></param>
        /// <exception cref="System.Exception">
        /// Throws an exception if the file is not found.
        /// </exception>
        public void LoadProperties(string path)
        {
            String[] line = File.ReadAllLines(path);
            Boolean check = false;
            foreach (String c in line)
            {
                // Trims surrounding whitespace; whitespace is removed from keys only, so "a b = c d"
                // is stored as "ab"="c d".
                string lines = c.Trim();
                check = checkSyntax(lines);
                if (check)
                {
                    // Everything after the first '=' is kept as the value, so "k=a=b" stores
                    // "a=b".
                    String[] keyvalue = lines.Split(new[] { '=' }, 2);
                    try
                    {
                        // A duplicate key keeps its first value; the second is only logged.
                        ht.Add(Regex.Replace(keyvalue[0], @"\s+", "").ToLower(), keyvalue[1].Trim());
                    }
                    catch (ArgumentException a)
                    {
                        log.Debug(a.Message, a);
                    }
                }
            }
        }

        /// <summary>
        /// Writes content of the Hash Table onto a file.
        /// </summary>
        /// <param name="path"></param>
        public void WriteProperties(string path)
        {
            StreamWriter bw = new StreamWriter(path);
            IEnumerator e = ht.Keys.GetEnumerator();
            while (e.MoveNext())
            {
                string key = (string)e.Current;
                // Entries whose value is empty or whitespace are left out of the written file.
                if (!String.IsNullOrWhiteSpace((string)ht[key]))
                {
                    bw.WriteLine(key + "=" + (string)ht[key]);
                }
            }
            bw.Close();
        }

        /// <summary>
        /// Ignores blank lines while parsing the properites file.
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        /// <exception cref="System.Exception">
        /// Exception throw is properties file is read incorrectly.
        /// </exception>
        private Boolean checkSyntax(String line)
        {
            // Empty lines and lines starting with '[' are skipped; anything else that is not a
            // comment or a key=value pair throws.
            if ((line == null || (line.Equals(String.Empty))) || (line[0].Equals('[')))
            {
                return false;
            }
            if (line.Trim().StartsWith("#"))
            {
                return false;
            }
            if (line.Contains("=") && !line.Split('=')[0].Equals(String.Empty) && !line.Split('=')[1].Equals(String.Empty))
            {
                return true;
            }
            else
            {
                throw new Exception("Can not Parse Properties file please verify the syntax");
            }
        }

        /// <summary>
        /// Returns the value from a hash table property.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetProperty(string key)
        {
            if (ht.Contains(key))
            {
                return (ht[key].ToString());
            }
            return null;
        }

        /// <summary>
        /// Allows for the value of a key in a Hash Table to be changed.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetProperty(string key, string value)
        {
            if ((this.GetProperty(key) != null))
            {
                ht[key] = value;
            }
            else
            {
                ht.Add(key, value);
            }
        }
    }
}
