using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using PanoramaApp1.Model;
using System.Diagnostics;

namespace PanoramaApp1.View
{
    public partial class NewIncomePage : PhoneApplicationPage
    {
        public NewIncomePage()
        {
            InitializeComponent();

            DataContext = App.ViewModel;
        }

        private void appBarCheckButton_Click(object sender, EventArgs e)
        {
            double price;
            // The note-length check comes first, so a note over 20 characters blocks saving even
            // when the amount is valid.
            if (textBox2.Text.Length > 20)
            {
                MessageBox.Show("快写成作文了，挑重点写吧……", "备注", MessageBoxButton.OK);
            }
            else if (textBox1.Text.Length>0 && Double.TryParse(textBox1.Text, out price) && price>0)
            {
                // Every entry saved here is filed under the category "我的收入", the same name passed
                // to the type page.
                ToDoItem newItem = new ToDoItem() { ItemName = textBox2.Text, 
                Date = datePicker1.Value.Value, 
                Price = price,
                Category = new ToDoCategory() { Name = "我的收入" },Type=(ToDoType)listPicker1.SelectedItem};
                Debug.WriteLine(newItem.Date.ToString());
                App.ViewModel.AddToDoItem(newItem);
               
                
                // The page goes back only when a back entry exists. Otherwise it stays open after
                // the item is added.
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            else
            {
                // Reached when the amount is empty, fails to parse, or is zero or negative. For
                // example, "0" or "abc" only set this text and save nothing.
                textBlock5.Text = "今天没有收入吗？";
            }

        }

        private void appBarCancelButton_Click(object sender, EventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The Type query value tells the type page which category it is working with.
            NavigationService.Navigate(new Uri("/View/AddTypePage.xaml?Type=我的收入",UriKind.Relative));
        }
    }
}
