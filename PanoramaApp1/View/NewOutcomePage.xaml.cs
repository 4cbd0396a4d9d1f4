/*
 * Takes an expense entry from this page's fields and passes it to the shared App.ViewModel, which
 * stores it, then returns to the previous page. The button handler opens the type-adding page and
 * passes the expense category name "我的支出" in the query string. That page is expected to add the
 * new type to the view model's lists that this page binds to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using PanoramaApp1.Model;

namespace PanoramaApp1.View
{
    public partial class NewOutcomePage : PhoneApplicationPage
    {
        public NewOutcomePage()
        {
            InitializeComponent();

            this.DataContext = App.ViewModel;
        }

        /// <summary>
        /// Checks run in order: a note longer than 20 characters is rejected first. Then the amount
        /// must parse as a number above zero: "12.5" saves, while "0", "-3" or "abc" only show a
        /// hint in textBlock5. The category is always a fresh object named "我的支出"; AddToDoItem
        /// replaces it with the stored category of that name.
        /// </summary>
        private void appBarCheckButton_Click(object sender, EventArgs e)
        {
            double price;
            if (textBox2.Text.Length > 20)
            {
                MessageBox.Show("快写成作文了，挑重点写吧……", "备注", MessageBoxButton.OK);
            }
            else if (textBox1.Text.Length > 0 && double.TryParse(textBox1.Text, out price) && price > 0)
            {
                ToDoItem newToDoItem = new ToDoItem()
                {
                    ItemName = textBox2.Text,
                    Price = price,
                    Date = datePicker1.Value.Value,
                    Category = new ToDoCategory() { Name = "我的支出" },
                    Type = listPicker1.SelectedItem as ToDoType
                };
                App.ViewModel.AddToDoItem(newToDoItem);
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            else
            {
                textBlock5.Text = "今天没有花钱吗？";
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
            NavigationService.Navigate(new Uri("/View/AddTypePage.xaml?Type=我的支出", UriKind.Relative));
        }
    }
}
