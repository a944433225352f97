/*
 * Looks up a word over HTTP and flattens the returned XML into a dictionary that maps element
 * names to their text, then hands it to subscribers. Load starts an asynchronous download, and the
 * completion handler parses the stream and raises LoadAccomplishEvent. It raises it with the
 * parsed entries, with a single "message" entry if the connection failed, or with whatever was
 * gathered before a parse error. Because Instance builds a new object on every access, subscribe
 * and call Load on the same reference.
 */
namespace EnChDictory.core
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Windows.Resources;
    using System.IO;
    using System.Xml;

    public class BasicDic
    {
        public delegate void LoadAccomplish(Dictionary<string, object> dics);

        private LoadAccomplish _loadAccomplish;

        private BasicDic()
        { }

        /// <summary>
        /// Each get returns a fresh instance, so handlers added to one are not seen by another.
        /// </summary>
        public static BasicDic Instance
        {
            get { return new BasicDic(); }
        }

        public event LoadAccomplish LoadAccomplishEvent
        {
            add { _loadAccomplish += value; }
            remove { _loadAccomplish -= value; }
        }

        private void DoFinish(Dictionary<string, object> dics)
        {
            if (_loadAccomplish != null)
                _loadAccomplish(dics);
        }

        public void Load(string keys)
        {
            WebClient wc = new WebClient();
            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(wc_OpenReadCompleted);
            wc.OpenReadAsync(new Uri(string.Format("http://api.dict.cn/ws.php?utf8=true&q={0}", Uri.EscapeDataString(keys))));
        }

        private void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            Dictionary<string, object> dics = new Dictionary<string, object>();
            try
            {
                StreamReader stream;
                try
                {
                    // Reading Result throws when the download failed, and that case is reported as
                    // the "message" entry.
                    stream = new StreamReader(e.Result);
                }
                catch
                {
                    dics.Add("message", "网络连接失败,请检查网络！");
                    DoFinish(dics);
                    return;
                }
                using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = true }))
                {
                    string key = "";
                    string value = "";
                    while (reader.Read())
                    {
                        value = "";
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // Remembers the latest element name so that the text node that
                                // follows is stored under it.
                                key = reader.Name;
                                break;
                            case XmlNodeType.Text:
                                value = reader.Value;
                                if (dics.ContainsKey(key))
                                {
                                    dics.Add(key, value);
                                }
                                else
                                {
                                    // Numbers repeated names: the first text under "def" becomes
                                    // "def-1", and the next becomes "def-2", because one key
                                    // already starts with "def".
                                    int sameNameNum = GetSameNameCount(dics, key);
                                    dics.Add(string.Format("{0}-{1}", key, sameNameNum + 1), value);
                                }

                                break;
                        }
                    }
                }
            }
            catch
            {

            }

            // Errors while parsing are swallowed above, so subscribers still receive the entries
            // gathered so far.
            DoFinish(dics);
        }

        private int GetSameNameCount(Dictionary<string, object> dics, string startName)
        {
            int count = 0;
            foreach (string key in dics.Keys)
            {
                // Matches by prefix, so keys of other elements whose names begin with startName
                // also raise the count.
                if (key.StartsWith(startName))
                {
                    count += 1;
                }
            }
            return count;
        }
    }
}
