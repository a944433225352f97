/*
 * Runs an English–Chinese lookup page. The text box shows a hint while empty, and the button, the
 * Enter key or the pointer entering the button starts a search when a network is available. Each
 * search trims the input and starts two lookups, through QQDic.Instance and BasicDic.Instance.
 * Their completion events deliver a key-to-value dictionary, from which the handlers rebuild their
 * list boxes. The basic result supplies the audio address for the sound button. Holding a list
 * line opens a web address in the browser or shows the line on the Detail page.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

//以下是手机开发必须的引用方法
using EnChDictory.core;
using System.Net.NetworkInformation;
using System.Windows.Resources;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;

namespace EnChDictory
{
    public partial class MainPage : PhoneApplicationPage
    {
        // 构造函数

        const string hint = "请输入汉字词组或英语单词";
        public MainPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 文本框获取焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox1_GotFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus puts the hint in the box, so text equal to the hint means nothing was
            // typed; a typed word that happens to equal the hint is cleared too.
            if (textBox1.Text == hint) 
            {
                textBox1.Text = "";
            }
        }
        /// <summary>
        /// 文本框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox1_LostFocus(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input counts as empty and becomes the hint, which searchBtn_Click
            // treats as no input.
            if (textBox1.Text.Trim() == "") 
            {
                textBox1.Text = hint;
            }
        }

        /// <summary>
        /// 查询按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void searchBtn_Click(object sender, RoutedEventArgs e)
        {
            // The hint text or a blank box is "no input"; Enter and hover leave a blank box blank,
            // as LostFocus has not put the hint back.
            if (textBox1.Text != hint && textBox1.Text.Trim() != "")
            {
                // The lists are cleared and given a prompt line first, so when the network check
                // fails, that prompt stays beside the message box.
                this.clearAll();
                this.setText("请输入查找的英语或汉语词语！");

                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    // Cleared again so the prompt gives way to the waiting line added below; each
                    // result handler clears its own list before filling it, which removes that
                    // line.
                    this.clearAll();
                    searchKey(textBox1.Text);
                    this.setText("正在查找，请稍候...");
                }
                else { 
                    MessageBox.Show("未检测到可用网络，请检查网络连接！");
                }
            }
            else 
            {
               MessageBox.Show(hint);
            }
        }

        /// <summary>
        /// Adds the same wrapping line to all three result lists, so they stay in step while no
        /// results are shown.
        /// </summary>
        private void setText(string str) 
        {
            listBox1.Items.Add(new TextBlock() { TextWrapping = TextWrapping.Wrap, Text = str });
            listBox2.Items.Add(new TextBlock() { TextWrapping = TextWrapping.Wrap, Text = str });
            baikeList.Items.Add(new TextBlock() { TextWrapping = TextWrapping.Wrap, Text = str });
        } 

        private void clearAll() {
            listBox1.Items.Clear();
            listBox2.Items.Clear();
            baikeList.Items.Clear();
        }

        /// <summary>
        /// The QQ lookup starts before the basic one; both get the same trimmed text, so leading or
        /// trailing spaces reach neither dictionary.
        /// </summary>
        private void searchKey(string keys) { 
            this.searchQQDic(keys.Trim());
            this.searchBasicDic(keys.Trim());
        }


        /// <summary>
        /// 基础词典
        /// </summary>
        /// <param name="keys"></param>
        private void searchBasicDic(string keys) 
        {
            // The handler is subscribed before Load is called, so a completion raised during the
            // call is still caught; results arrive through bs_LoadAccomplishEvent, not as a return
            // value.
            BasicDic bs = BasicDic.Instance;
            bs.LoadAccomplishEvent += new BasicDic.LoadAccomplish(bs_LoadAccomplishEvent);
            bs.Load(keys);
        }

        /// <summary>
        /// Rebuilds listBox1 from the entries. Each key has a kind before the first '-' and an
        /// index after it, so "orig-2" gives kind "orig" and the label 例句2. A key without '-' is
        /// first added as a plain string line, ahead of its formatted line. Values are
        /// HTML-decoded, stripped of bold and emphasis tags, and their br tags are turned into line
        /// breaks.
        /// </summary>
        private void bs_LoadAccomplishEvent(Dictionary<string, object> dics)
        {
            listBox1.Items.Clear();
            foreach (string key in dics.Keys)
            {
                // Plain string lines are not TextBlocks, so listBox1_Hold ignores them.
                if (!key.Contains("-"))
                    listBox1.Items.Add(key);

                string value = HttpUtility.HtmlDecode(dics[key].ToString()).Replace("<b>","").Replace("</em>","").Replace("<em>","").Replace("</b>","").Replace("<br/>","\r\n").Replace("<br>","\r\n");
                 TextBlock txt = new TextBlock() { TextWrapping = TextWrapping.Wrap };
                
                // For "lang" and for kinds not listed, no formatted line is added.
                switch (key.Split('-')[0])
                {
                    case "key":
                        txt.Text = "单词：" + value;
                        listBox1.Items.Add(txt);
                        // The key and pron entries also fill wordTB and sayTB; visibleSound
                        // overwrites both labels with fallback texts whenever no audio address is
                        // held.
                        wordTB.Text = txt.Text;
                        break;
                    case "lang":
                     
                        break;
                    case "audio":
                        // The undecoded value becomes the sound button's audio address;
                        // visibleSound changes nothing when the address is non-blank.
                        WordAudio = dics[key].ToString();
                        visibleSound();
                        break;
                    case "pron":
                        txt.Text = "音标：" + value;
                        sayTB.Text = txt.Text;
                        listBox1.Items.Add( txt);
                        break;
                    case "def":
                        txt.Text = "解释：\r\n" + value;
                        listBox1.Items.Add(  txt);
                        break;
                    case "orig":
                        txt.Text = string.Format("例句{0}：{1}", key.Split('-')[1], value);
                        listBox1.Items.Add( txt);
                        break;
                    case "trans":
                        // The index after the first '-' numbers the line, so "trans-1" shows as
                        // 翻译1 followed by the text.
                        txt.Text = string.Format("翻译{0}：{1}", key.Split('-')[1], value);
                        listBox1.Items.Add( txt);
                        break;
                    case "message":
                        listBox1.Items.Add(new TextBlock() { Text = value, TextWrapping = TextWrapping.Wrap });
                        break;
                }
            }

            // Two items or fewer counts as no result. A reply holding only a "key" entry yields
            // the plain "key" string plus the 单词 line, which is two items. The not-found line is
            // then added and the audio is reset, so visibleSound shows its fallback texts.
            if (listBox1.Items.Count <= 2) 
            {
               
                TextBlock message = new TextBlock() { TextWrapping = TextWrapping.Wrap };
                message.Text = "未找到任何信息！";
                listBox1.Items.Add(message);
                WordAudio = "";
                visibleSound();
            }
        }

        /// <summary>
        /// Acts only on a blank audio address, replacing the word and pronunciation labels with
        /// fallback texts; a non-blank address leaves both labels untouched.
        /// </summary>
        private void visibleSound() 
        {
            if (WordAudio.Trim() == "")
            {
                wordTB.Text = "程序对该词发音";
                WordAudio = "";
                sayTB.Text = "Sorry!!!";
            }
        }
        
        /// <summary>
        /// QQ词典
        /// </summary>
        /// <param name="keys"></param>
        private void searchQQDic(string keys) 
        {
            // Same order as searchBasicDic: subscribe to the completion event first, then start
            // the load.
            QQDic qq = QQDic.Instance;
            qq.LoadAccomplishEvent += new QQDic.LoadAccomplish(qq_LoadAccomplishEvent);
            qq.load(keys);
        }

        /// <summary>
        /// Clears listBox2 and baikeList, then maps each entry by its kind to a line in one of
        /// them. Title, picture, link and abstract go to baikeList; the rest go to listBox2.
        /// Heading kinds such as "local", "sen" and "mor" add their line even when the value is
        /// empty, while most other kinds skip empty values.
        /// </summary>
        private void qq_LoadAccomplishEvent(Dictionary<string, object> dics)
        {

            baikeList.Items.Clear();

            listBox2.Items.Clear();
            foreach (string key in dics.Keys)
            {
                string value = dics[key].ToString();
                TextBlock txt = new TextBlock() { TextWrapping=TextWrapping.Wrap};
              
                // The kind is the trimmed text after the first '|' in the part before the first
                // '-'; for example, a key "3|es-1" gives "es".
                switch (key.Split('-')[0].Split('|')[1].Trim())
                {
                    case "local"://本地解释
                        txt.Text = "标准解释---------";
                        listBox2.Items.Add(txt);
                        break;
                    case "des":
                        if (value != "")
                        {
                            txt.Text = "含义：" + value;
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "p":
                        if (value != "")
                        {
                            txt.Text = "词性:" + value;
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "d":
                        if (value != "")
                        {
                            txt.Text = "表示含义:" + value;
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "sen":
                        txt.Text = "本词例句---------";
                        listBox2.Items.Add(txt);
                        break;
                    case "es":
                        if (value != "")
                        {
                            txt.Text = string.Format("例句：{0}", value);
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "cs":
                        if (value != "")
                        {
                            txt.Text = string.Format("翻译：{0}", value);
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "mor":
                        txt.Text = "词形变换---------";
                        listBox2.Items.Add(txt);
                        break;
                    case "c":
                        if (value != "")
                        {
                            txt.Text = "作用形式:" + value;
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "m":
                        if (value != "")
                        {
                            txt.Text = "变换:" + value;
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "syn":
                        txt.Text = "相关搭配---------";
                        listBox2.Items.Add(txt);
                        break;
                    case "ph":
                        txt.Text = "相关词组---------:";
                        listBox2.Items.Add(txt);
                        break;
                    case "mf":
                        if (value != "")
                        {
                            txt.Text = "相关" + value;
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "phs":
                        if (value != "")
                        {
                            txt.Text = string.Format("短语：{0}", value);
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "phd":
                        if (value != "")
                        {
                            txt.Text = string.Format("翻译：{0}", value);
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "netdes":
                        txt.Text = "网络解释---------:";
                        this.listBox2.Items.Add(txt);
                        break;
                    case "s":
                        if (value != "")
                        {
                            txt.Text = string.Format("解释：{0}",value);
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "url":
                        if (value != "")
                        {
                            txt.Text = string.Format("网络来源：{0}", value);
                            listBox2.Items.Add(txt);
                        }
                        break;
                    case "title":
                        if (value != "")
                        {
                            txt = new TextBlock() { TextWrapping = TextWrapping.Wrap };
                            txt.Text = string.Format("关键词：{0}", value);
                            baikeList.Items.Add(  txt);
                        }
                        break;
                    case "pic":
                        if (value != "")
                        {
                            txt = new TextBlock() { TextWrapping = TextWrapping.Wrap };
                            txt.Text = string.Format("百科图片：{0}", value);
                            ImageBrush img = new ImageBrush();
                            // The picture address also becomes the list's background brush;
                            // RelativeOrAbsolute accepts either a full or a relative address.
                            img.ImageSource = new BitmapImage(new Uri(value,UriKind.RelativeOrAbsolute));
                            baikeList.Background = img;                            
                            baikeList.Items.Add(  txt);
                        }
                        break;
                    case "link":
                        if (value != "")
                        {
                            txt = new TextBlock() { TextWrapping = TextWrapping.Wrap };
                            txt.Text = "更多详情：" + value;
                            baikeList.Items.Add(  txt);
                        }

                        break;
                    case "abs":
                        if (value != "")
                        {
                            txt = new TextBlock() { TextWrapping = TextWrapping.Wrap };
                            txt.Text = string.Format("百科：{0}", value);
                            baikeList.Items.Add(  txt);
                        }
                        else 
                        {
                            txt = new TextBlock() { TextWrapping = TextWrapping.Wrap };
                            txt.Text = "百科：本词无百科知识！";
                            baikeList.Items.Add(  txt);
                        }
                        break;
                    // A message entry is added to both lists.
                    case "message":
                        listBox2.Items.Add(new TextBlock() { Text = value,TextWrapping=TextWrapping.Wrap });
                        baikeList.Items.Add(new TextBlock() { Text = value, TextWrapping = TextWrapping.Wrap });
                        break;
                }
            }


            // As with listBox1, two items or fewer counts as empty; for example, a reply with only
            // a title and a link gives two lines and so also gets this one.
            if (baikeList.Items.Count <= 2)
            {
                TextBlock txt = new TextBlock() { TextWrapping = TextWrapping.Wrap };
                txt.Text = "百科：本词无百科知识！";
                baikeList.Items.Add(  txt);
            }

            // Heading lines count too, so a reply carrying only the "local" and "sen" headings
            // still gets the not-found line.
            if (listBox2.Items.Count <= 2)
            {
                TextBlock message = new TextBlock() {  TextWrapping=TextWrapping.Wrap};
                message.Text = "未找到任何信息！";
                listBox2.Items.Add(message);
            }
        }

        /// <summary>
        /// The audio address from the last basic lookup; it is empty until an "audio" entry arrives
        /// and is reset to empty when a lookup finds nothing.
        /// </summary>
        string WordAudio = "";
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The volume is the slider value cast to float, and the source is whatever WordAudio
            // holds at the moment of the press.
            MusicPlayer player = MusicPlayer.Instance;
            player.Volume = (float)this.voiceSlider.Value;
            player.SourceUrl = WordAudio;
            player.playSound();
        }

        private void listBox1_Hold(object sender, GestureEventArgs e)
        {
            // Acts on whichever list raised the hold, and returns early when nothing is selected
            // or the selection is a plain string line.
            ListBox lst = sender as ListBox;
            string queryName = "Content";
            if (lst.SelectedItem == null) return;
            if (!(lst.SelectedValue is TextBlock)) return;
            if ((lst.SelectedValue as TextBlock).Text.Contains("："))
            {
                if ((lst.SelectedValue as TextBlock).Text.Split('：')[1].StartsWith("http://"))
                {
                    WebBrowserTask webBrowserTask = new WebBrowserTask();
                    webBrowserTask.Uri = new Uri((lst.SelectedValue as TextBlock).Text.Split('：')[1]);
                    webBrowserTask.Show();
                }
                else
                {
                    // EscapeDataString keeps characters such as & and = in the text from breaking
                    // the Content query that Detail reads back.
                    this.NavigationService.Navigate(new Uri("/Detail.xaml?" + queryName + "=" + Uri.EscapeDataString((lst.SelectedItem as TextBlock).Text), UriKind.Relative));
                }
            }
            else 
            {
                this.NavigationService.Navigate(new Uri("/Detail.xaml?" + queryName + "=" + Uri.EscapeDataString((lst.SelectedItem as TextBlock).Text), UriKind.Relative));
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // On each load, the labels switch to the fallback texts unless an audio address is
            // held.
            visibleSound();
        }

        private void SearchFocus(object sender, MouseButtonEventArgs e)
        {
            // Moving focus here runs textBox1_GotFocus, which clears the hint.
            textBox1.Focus();
        }

        private void searchBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            // The null event arguments are unused by searchBtn_Click; the pointer entering the
            // button is enough to run a full search.
            this.searchBtn_Click(sender, null);
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter starts a search; other keys type normally.
            if (e.Key == Key.Enter) 
            {
                this.searchBtn_Click(sender,null);
            }
        }
    }
}
