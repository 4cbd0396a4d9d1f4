using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace PanoramaApp1.View
{
    public partial class StatisticsPage : PhoneApplicationPage
    {
        public StatisticsPage()
        {
            InitializeComponent();

            this.DataContext = App.ViewModel;
        }

        /// <summary>
        /// The start date is cut to midnight, for the comparison and the search. The end
        /// picker's value is passed as it is, and the view model applies the next-midnight end
        /// bound itself.
        /// </summary>
        private void appBarSearchButton_Click(object sender, EventArgs e)
        {
            // Value is a nullable DateTime, so .Value throws if the picker is ever cleared.
            var begin = datePicker1.Value.Value;
            DateTime start = new DateTime(begin.Year, begin.Month, begin.Day);
            var end = datePicker2.Value.Value;
            if (start > end)
            {
                MessageBox.Show("起始日期居然比结束日期还晚？", "日期错误", MessageBoxButton.OK);
            }
            else
            {
                App.ViewModel.SearchCollectionsByDate(start, datePicker2.Value.Value);
            }
            
            
        }
    }
}
