/*
 * Shows a text passed in by navigation. On load, the "Content" query value is copied into the text
 * block. A hold toggles the block's height between 800 and 720, and the button returns to the
 * previous page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
namespace EnChDictory
{
    public partial class Detail : PhoneApplicationPage
    {
        public Detail()
        {
            InitializeComponent();
        }
        public string MyContent
        {
            get { return textBlock.Text; }
            set { textBlock.Text = value; }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a "Content" key, the text block keeps its existing text.
            if(NavigationContext.QueryString.ContainsKey("Content"))
                MyContent = NavigationContext.QueryString["Content"];
        }

        private void textBlock_Hold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Any height other than 800, including an unset one, goes to 800 first; later holds
            // alternate between 720 and 800.
            if(textBlock.Height == 800)
            {
                textBlock.Height = 720;
            }
            else
                textBlock.Height = 800;
        }
    }
}
