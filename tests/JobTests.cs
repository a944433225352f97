using EnChDictory;
using PhoneEmulator;
using Xunit;

// The app's jobs, driven through the emulator that the start uses.
public class JobTests
{
    [Fact]
    public void LaunchShowsMainPageWithHintAndHeadings()
    {
        string screen = new Emulator(typeof(App).Assembly).Screen();
        Assert.StartsWith("[MainPage]\n", screen);
        Assert.Contains("\ntextBox1: 请输入汉字词组或英语单词\n", screen);
        Assert.Contains("\nwordTB: 程序对该词发音\nsayTB: Sorry!!!\n", screen);
    }
}
