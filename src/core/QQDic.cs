/*
 * Looks up a term through an online dictionary service and passes listeners a flat dictionary
 * built from its JSON reply. A caller subscribes to LoadAccomplishEvent and then calls load, which
 * starts an asynchronous download. When the download completes, the reply is parsed and flattened
 * by GetDictionary, and DoFinish raises the event once with the result or with an error entry.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Windows.Threading; 
 
 
 
 
 
 
 
 
namespace EnChDictory.core
{
    public class QQDic
    { 
        private QQDic() { 
        }



        /// <summary>
        /// Each read builds a fresh object, so handlers must be added to the same instance that
        /// load is then called on.
        /// </summary>
        public static QQDic Instance
        {
            get
            {
                return new QQDic();
            }
        }


        public delegate void LoadAccomplish(Dictionary<string, Object> dics);

        private LoadAccomplish OnLoadAccomplish;
        public event LoadAccomplish LoadAccomplishEvent
        {
            add { OnLoadAccomplish += value; }
            remove { OnLoadAccomplish -= value; }
        }

        /// <summary>
        /// Does nothing when no handler is attached, so the result is then dropped.
        /// </summary>
        private void DoFinish(Dictionary<string, Object> dics)
        {
            if (OnLoadAccomplish != null)
                OnLoadAccomplish(dics);
        }

    
        /// <summary>
        /// Returns at once; the result arrives later through the event. The term is escaped, so
        /// spaces or symbols stay inside the q parameter.
        /// </summary>
        public void load(string keys)
        {

            WebClient wc = new WebClient();
            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(wc_OpenReadCompleted);
            wc.OpenReadAsync(new Uri(string.Format("http://dict.qq.com/dict?q={0}", Uri.EscapeDataString(keys))));
     

        }

        void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            Dictionary<string, Object> main = new Dictionary<string, object>();
            StreamReader sr;
            JToken json;
            try
            {
                 sr = new StreamReader(e.Result);
                 String bodystr = sr.ReadToEnd();
                 sr.Dispose();
                 json = JToken.Parse(bodystr);
            }
            catch
            {
                // On failure, or a reply that is no JSON, listeners get the message alone. Its key
                // holds a '|' before the case name, as every key does.
                main.Add("|message", "网络连接失败，请检查您的网络！");
                DoFinish(main);
                return;
            }

            // Replaces the empty dictionary built above with the flattened reply.
            main = GetDictionary(json); 
            DoFinish(main);
    
        }

        /// <summary>
        /// Walks every token in document order and makes one entry per property name, whose value
        /// is the following string or stays "" for numbers, objects and arrays.
        /// </summary>
        private Dictionary<string,Object> GetDictionary(JToken token)
        {
            //遍历
            int pos = 0;


            JTokenReader reader = new JTokenReader(token);
            int lastvalue = 0;
            string lastkey = "";

            Dictionary<string, Object> main = new Dictionary<string, object>();

            while (reader.Read())
            {
                // pos counts every token read, so each key it starts is unique and Add cannot hit
                // a duplicate.
                ++pos;
                try
                {
                    switch (reader.TokenType)
                    {
                        case JsonToken.EndArray:
                            {
                                break;
                            }
                        case JsonToken.EndObject:
                            {
                                break;
                            }
                        case JsonToken.PropertyName:
                            {
                                // Key is "pos|name-count". For {"a":"x","b":"y"}, a is token 2
                                // with count 0, giving "2|a-0"; b is token 4 with count 1, giving
                                // "4|b-1".
                                lastkey = string.Format("{0}|{1}-{2}", pos, reader.Value, lastvalue);
                                main.Add(lastkey, "");

                                break;
                            }
                        case JsonToken.StartArray:
                            {
                                // Clearing lastkey means strings sitting directly in an array are
                                // skipped rather than stored under the previous property.
                                lastvalue = 1;
                                lastkey = "";
                                break;
                            }
                        case JsonToken.String:
                            {
                                if (lastkey.Length == 0)
                                {
                                    break;
                                }
                                if(main.ContainsKey(lastkey)){
                                    // HTML entities are decoded, bold tags are removed, and
                                    // line-break tags become CRLF. The count then rises, so it
                                    // records how many strings have been stored since the last
                                    // array opened.
                                    main[lastkey] = System.Net.HttpUtility.HtmlDecode(reader.Value.ToString()).Replace("<b>","").Replace("</b>","").Replace("<br/>","\r\n").Replace("<br>","\r\n").Replace("&nbsp", " ");
                                    ++lastvalue;

                                
                            
                                }


                                break;
                            }
                        case JsonToken.StartConstructor:
                            {
                                break;
                            }
                    }
                }
                catch
                {

                }

            }

            return main;





        }




  
    }
}
