/*
 * Drives the app's bookkeeping pages through phone-host commands, then checks both the printed
 * screen and what App.ViewModel holds. Several tests also check the view model after a "restart",
 * which shows what was actually stored. AddType files a type under the category named in the page
 * query. AddEntry fills in and confirms an income or expense page and returns what was printed, so
 * a test can see which page it landed on. Every test calls Start() before any other command,
 * because the phone host must be running first.
 */
using System;
using System.Linq;
using Xunit;

namespace PanoramaApp1.Tests
{
    public class BookkeepingTests : PhoneTest
    {
        /// <summary>
        /// Returns only the text printed by these commands, ending with the final show, so a caller
        /// can check with StartsWith which page the check button led to.
        /// </summary>
        private string AddEntry(string page, string amount, string note, string date)
        {
            return Do("go /View/" + page + ".xaml", "type textBox1 " + amount, "type textBox2 " + note, "date datePicker1 " + date, "tap appBarCheckButton", "show");
        }

        private void AddType(string category, string name)
        {
            // The typed text becomes the type's Name, and the Type query value becomes the
            // category it is filed under.
            Do("go /View/AddTypePage.xaml?Type=" + category, "type textBox1 " + name, "tap appBarCheckButton");
        }

        [Fact]
        public void AddType_FilesTheTypeUnderTheCategoryOfTheQuery_AndGoesBack()
        {
            Start();
            // On the expense page, button1 opens the add-type page, and confirming there returns
            // to the expense page, as the next assertions show.
            Do("go /View/NewOutcomePage.xaml", "tap button1");
            Assert.Contains("PageTitle: 添加类型", Do("show"));
            Do("type textBox1 餐饮", "tap appBarCheckButton");
            Assert.Contains("PageTitle: 新支出", Do("show"));
            Assert.Contains("* 餐饮", Do("go /View/NewOutcomePage.xaml", "show"));
            // Exactly one entry exists in OutcomeList, carrying the category from the query, which
            // shows the type was filed there.
            Assert.Equal("我的支出", App.ViewModel.OutcomeList.Single().CategoryName);
        }

        [Fact]
        public void AddExpense_SavesTheEntryWithItsType_AndGoesBack()
        {
            Start();
            AddType("我的支出", "餐饮");
            Assert.StartsWith("MainPage", AddEntry("NewOutcomePage", "12.5", "午饭", "2026-12-10"));
            var item = App.ViewModel.OutcomeToDoItems.Single();
            Assert.Equal(12.5, item.Price);
            Assert.Equal("餐饮", item.Type.Name);
            AddEntry("NewOutcomePage", "8", "晚饭", "2026-12-10");
            // Two entries of the same type still leave a single category after reloading, so
            // categories are not duplicated per entry.
            Do("restart");
            Assert.Equal("我的支出", App.ViewModel.CategoriesList.Single().Name);
        }

        [Fact]
        public void AddIncome_SavesTheEntry_WhichSurvivesARestart()
        {
            Start();
            AddType("我的收入", "工资");
            AddEntry("NewIncomePage", "100", "月薪", DateTime.Today.ToString("yyyy-MM-dd"));
            // Restart reloads the view model, so the assertions below read persisted data rather
            // than the in-memory lists.
            Do("restart");
            var item = App.ViewModel.IncomeToDoItems.Single();
            Assert.Equal("月薪", item.ItemName);
            Assert.Equal("工资", item.Type.Name);
        }

        [Fact]
        public void EntryPages_RejectMissingAmountsAndLongNotes_AndKeepAnEntryWithNoType()
        {
            Start();
            // An empty amount or a non-number keeps the page open with a prompt in textBlock5. A
            // 21-character note gets a message box, and a negative income is refused, so
            // AllToDoItems stays empty.
            Assert.Contains("textBlock5: 今天没有花钱吗？", AddEntry("NewOutcomePage", "", "x", "2026-12-10"));
            Assert.Contains("textBlock5: 今天没有花钱吗？", Do("type textBox1 abc", "tap appBarCheckButton", "show"));
            Assert.Contains("MessageBox [备注]: 快写成作文了，挑重点写吧……", Do("type textBox1 5", "type textBox2 一二三四五六七八九十一二三四五六七八九十一", "tap appBarCheckButton"));
            Assert.Contains("textBlock5: 今天没有收入吗？", AddEntry("NewIncomePage", "-1", "x", "2026-12-10"));
            Assert.Empty(App.ViewModel.AllToDoItems);
            AddEntry("NewOutcomePage", "5", "x", DateTime.Today.ToString("yyyy-MM-dd"));
            Do("restart");
            // An entry saved when no type has been added comes back after a restart with a null
            // Type.
            Assert.Null(App.ViewModel.OutcomeToDoItems.Single().Type);
        }

        [Fact]
        public void Statistics_SumsTheRange_EndDayIncluded_AndRejectsAReversedRange()
        {
            Start();
            AddType("我的支出", "餐饮");
            AddType("我的收入", "工资");
            AddEntry("NewOutcomePage", "12.5", "午饭", "2026-11-10");
            AddEntry("NewIncomePage", "100", "月薪", "2026-11-11");
            Do("go /View/StatisticsPage.xaml", "date datePicker1 2026-11-01", "date datePicker2 2026-11-10", "tap appBarSearchButton");
            var screen = Do("show");
            // The range 1 to 10 November takes in the expense dated the 10th but not the income
            // dated the 11th, so income is 0. The newline after 0 stops "100" from matching.
            Assert.Contains("收入：0\n", screen.Replace("\r", ""));
            Assert.Contains("支出：12.5", screen);
            // Moving the end date to the 11th brings in the 100 income, so the end day is counted
            // in full.
            Assert.Contains("收入：100", Do("date datePicker2 2026-11-11", "tap appBarSearchButton", "show"));
            // A start date later than the end date produces a message box instead of sums.
            Assert.Contains("MessageBox [日期错误]: 起始日期居然比结束日期还晚？", Do("date datePicker1 2026-11-12", "tap appBarSearchButton"));
            // Untouched pickers hold the time of day: today counts whole, tomorrow not at all.
            AddEntry("NewOutcomePage", "2", "早饭", DateTime.Today.ToString("yyyy-MM-dd"));
            AddEntry("NewOutcomePage", "4", "明天", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
            // The trailing newline pins the total to exactly 2, so a longer sum that begins with 2
            // would fail.
            Assert.Contains("支出：2\n", Do("go /View/StatisticsPage.xaml", "tap appBarSearchButton", "show").Replace("\r", ""));
        }

        [Fact]
        public void ViewModel_DeleteRemovesTheEntryFromListsAndDatabase()
        {
            Start();
            AddType("我的支出", "餐饮");
            AddEntry("NewOutcomePage", "3", "咖啡", DateTime.Today.ToString("yyyy-MM-dd"));
            // Deletes through the view model rather than the UI. The later restart confirms the
            // stored row is gone as well as the list entry.
            App.ViewModel.DeleteToDoItem(App.ViewModel.AllToDoItems.Single());
            Assert.Empty(App.ViewModel.OutcomeToDoItems);
            Do("restart");
            Assert.Empty(App.ViewModel.AllToDoItems);
        }
    }
}
