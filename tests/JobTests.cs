using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using EnChDictory;
using PhoneEmulator;
using Xunit;

// The app's jobs, driven through the emulator that the start uses, against the dictionaries'
// stand-in on a port of this machine.
public class JobTests
{
    /// <summary>
    /// Picked before the static constructor runs, because static field initializers come first, so
    /// Start gets a real port number.
    /// </summary>
    private static readonly int ServerPort = FreePort();

    static JobTests()
    {
        DictServer.Server.Start(ServerPort);
    }

    /// <summary>
    /// Binding port 0 lets the operating system choose an unused port, which is read back and
    /// released, so the caller can bind it again shortly afterwards.
    /// </summary>
    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static Emulator Launch(int port)
    {
        WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
        return new Emulator(typeof(App).Assembly);
    }

    /// <summary>
    /// Tapping focuses the box, which clears its hint, typing replaces its text, and the search
    /// tap's screen is returned after Run has executed the posted reply work.
    /// </summary>
    private static string Search(Emulator phone, string word)
    {
        phone.Do("tap textBox1");
        phone.Do("type " + word);
        return phone.Do("tap searchBtn");
    }

    [Fact]
    public void LaunchShowsMainPageWithHintAndHeadings()
    {
        string screen = Launch(ServerPort).Screen();
        Assert.StartsWith("[MainPage]\n", screen);
        Assert.Contains("\ntextBox1: 请输入汉字词组或英语单词\n", screen);
        Assert.Contains("\nwordTB: 程序对该词发音\nsayTB: Sorry!!!\n", screen);
    }

    [Fact]
    public void FocusClearsTheHintAndSearchingABlankBoxAsksForInput()
    {
        Emulator phone = Launch(ServerPort);
        Assert.Contains("\ntextBox1: \n", phone.Do("tap textBox1"));
        phone.Do("type   ");
        string screen = phone.Do("tap searchBtn");
        Assert.Contains("\ntextBox1: 请输入汉字词组或英语单词\n", screen);
        Assert.Contains("\nmessage box: 请输入汉字词组或英语单词\n", screen);
        Assert.Contains("\nlistBox1:\nlistBox2:\n", screen);
    }

    [Fact]
    public void EnterInTheBoxAndHoveringTheButtonSearch()
    {
        Emulator phone = Launch(ServerPort);
        phone.Do("tap textBox1");
        phone.Do("type 你好");
        Assert.Contains("\nlistBox1:\n  0. 单词：你好\n  1. 音标：nǐ hǎo\n", phone.Do("key Enter"));
        phone.Do("type book");
        Assert.Contains("\nlistBox1:\n  0. 单词：book\n", phone.Do("hover searchBtn"));
    }

    [Fact]
    public void BasicDictionaryListsTheWordWithoutMarkupAndSetsTheHeadings()
    {
        string screen = Search(Launch(ServerPort), "Hello");
        Assert.Contains("\nwordTB: 单词：Hello\nsayTB: 音标：hə'ləʊ\n", screen);
        Assert.Contains("\nlistBox1:\n  0. 单词：Hello\n  1. 音标：hə'ləʊ\n  2. 解释：\n    int. 喂；你好\n    n. 招呼；问候\n"
            + "  3. 例句1：Hello, Tom! How are you?\n  4. 翻译1：你好，汤姆！你好吗？\n"
            + "  5. 例句2：She said hello & left.\n  6. 翻译2：她打了招呼就走了。\nlistBox2:", screen);
    }

    [Fact]
    public void QQDictionaryListsSectionsAndTheEncyclopediaWithItsPicture()
    {
        string screen = Search(Launch(ServerPort), "hello");
        Assert.Contains("\nlistBox2:\n  0. 标准解释---------\n  1. 词性:int.\n  2. 表示含义:喂；你好\n", screen);
        Assert.Contains("\n  5. 本词例句---------\n  6. 词性:int.\n  7. 例句：Hello, Tom! How are you?\n  8. 翻译：你好，汤姆！你好吗？\n", screen);
        Assert.Contains("\n  11. 词形变换---------\n  12. 作用形式:复数\n  13. 变换:hellos\n", screen);
        Assert.Contains("\n  16. 相关搭配---------\n  17. 相关同义词：hi, greeting\n  18. 相关词组---------:\n  19. 短语：say hello to\n  20. 翻译：向…问好\n"
            + "  21. 网络解释---------:\n  22. 解释：你好；哈罗\n  23. 网络来源：http://web.dict.example.com/hello\n", screen);
        Assert.EndsWith("\nbaikeList (background http://baike.example.com/pic/hello.jpg):\n  0. 关键词：Hello\n  1. 百科：Hello是英语中常用的问候语。\n"
            + "  2. 更多详情：http://baike.example.com/view/hello\n  3. 百科图片：http://baike.example.com/pic/hello.jpg\n", screen);
    }

    [Fact]
    public void AnUnknownWordIsReportedByBothDictionaries()
    {
        string screen = Search(Launch(ServerPort), "qwertyuiop");
        Assert.Contains("\nwordTB: 程序对该词发音\nsayTB: Sorry!!!\n", screen);
        Assert.EndsWith("\nlistBox1:\n  0. 单词：qwertyuiop\n  1. 未找到任何信息！\nlistBox2:\n  0. 未找到任何信息！\nbaikeList:\n  0. 百科：本词无百科知识！\n", screen);
    }

    [Fact]
    public void AnUnreachableServerOrAReplyThatIsNoJsonIsReportedInEachList()
    {
        // A fresh free port with no listener makes the first search fail to connect; the same port
        // is then served by a listener that answers every request with HTML.
        int port = FreePort();
        string screen = Search(Launch(port), "hello");
        Assert.Contains("\n  1. 网络连接失败,请检查网络！\n", screen);
        Assert.Contains("\nlistBox2:\n  0. 网络连接失败，请检查您的网络！\n", screen);
        Assert.Contains("\nbaikeList:\n  0. 网络连接失败，请检查您的网络！\n", screen);

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://+:" + port + "/");
        listener.Start();
        Task.Run(() =>
        {
            while (true)
            {
                // Close with a body sends the default status 200, so the app receives a successful
                // reply that is not JSON.
                listener.GetContext().Response.Close(Encoding.UTF8.GetBytes("<html>Bad Gateway</html>"), false);
            }
        });
        Emulator phone = Launch(port);
        screen = Search(phone, "hello");
        Assert.False(phone.Ended);
        Assert.Contains("\nlistBox2:\n  0. 网络连接失败，请检查您的网络！\n", screen);
        listener.Stop();
    }

    [Fact]
    public void TheSoundButtonPlaysTheWordsAudioAtTheSlidersVolume()
    {
        Emulator phone = Launch(ServerPort);
        // Before any search there is no audio address, and the tap must neither play a song nor
        // end the app.
        string screen = phone.Do("tap soundBtn");
        Assert.DoesNotContain("song:", screen);
        Assert.False(phone.Ended);
        Search(phone, "hello");
        phone.Do("slide voiceSlider 0.2");
        Assert.EndsWith("\nsong: http://audio.dict.example.com/en/hello.mp3 at volume 0.2\n", phone.Do("tap soundBtn"));
    }

    [Fact]
    public void HoldingAnAddressRowOpensTheBrowserAndAnyOtherRowTheDetailPage()
    {
        Emulator phone = Launch(ServerPort);
        Search(phone, "hello");
        // With no row selected, holding the list leaves the main page on screen.
        Assert.StartsWith("[MainPage]\n", phone.Do("hold listBox2"));
        // Row 23 is the network-source address row, as listed in the QQ dictionary test.
        phone.Do("tap listBox2 23");
        Assert.EndsWith("\nbrowser: http://web.dict.example.com/hello\n", phone.Do("hold listBox2"));
        // Row 2 is the definition row, whose text becomes the detail page's content.
        phone.Do("tap listBox1 2");
        Assert.StartsWith("[Detail]\ntextBlock (height 720): 解释：\n    int. 喂；你好\n    n. 招呼；问候\n", phone.Do("hold listBox1"));
    }

    [Fact]
    public void DetailTogglesItsHeightOnHoldAndItsButtonGoesBack()
    {
        Emulator phone = Launch(ServerPort);
        string results = Search(phone, "hello");
        phone.Do("tap listBox1 0");
        phone.Do("hold listBox1");
        // The first hold on the detail text switches its height from 720 to 800, and the second
        // switches it back.
        Assert.StartsWith("[Detail]\ntextBlock (height 800): 单词：hello\n", phone.Do("hold textBlock"));
        Assert.StartsWith("[Detail]\ntextBlock (height 720): ", phone.Do("hold textBlock"));
        // GoBack shows the same MainPage object again, so the screen matches the one after the
        // search exactly.
        Assert.Equal(results, phone.Do("tap backBtn"));
    }
}
