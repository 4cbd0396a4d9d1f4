using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

using PanoramaApp1.Model;

namespace PanoramaApp1.View
{
    public partial class AddTypePage : PhoneApplicationPage
    {
        public AddTypePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Files the new type under the category that the calling page passed in the query
        /// string ("我的收入" or "我的支出").
        /// </summary>
        private void appBarCheckButton_Click(object sender, EventArgs e)
        {
            ToDoType newToDoType = new ToDoType()
            {
                Name = textBox1.Text,
                CategoryName = NavigationContext.QueryString["Type"]
            };
            App.ViewModel.AddToDoType(newToDoType);
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void appBarCancelButton_Click(object sender, EventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
