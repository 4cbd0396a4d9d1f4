/*
 * Loads ledger entries, types and categories through a LINQ to SQL data context and exposes them
 * as change-notifying properties for the pages to bind to. LoadCollectionsFromDatabase creates the
 * lists. AddToDoItem, AddToDoType and DeleteToDoItem then add to or remove from those lists, so
 * calling them earlier meets null lists. Each write is submitted to the database and also applied
 * to the in-memory lists. The lists are split into income and expense by matching the literal
 * names "我的收入" and "我的支出". SearchCollectionsByDate fills its own result list and the Income and
 * Outcome totals, separate from the monthly lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;

using PanoramaApp1.Model;

namespace PanoramaApp1.ViewModel
{
    public class ToDoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The one context used by every query and write; SubmitChanges flushes all inserts and
        /// deletes it has queued.
        /// </summary>
        private ToDoDataContext toDoDB;
        
        private ObservableCollection<ToDoItem> _allToDoItems;
        public ObservableCollection<ToDoItem> AllToDoItems
        {
            get { return _allToDoItems; }
            set
            {
                _allToDoItems = value;
                NotifyPropertyChanged("AllToDoItems");
            }
        }
        
        private ObservableCollection<ToDoItem> _incomeToDoItems;
        public ObservableCollection<ToDoItem> IncomeToDoItems
        {
            get { return _incomeToDoItems; }
            set
            {
                _incomeToDoItems = value;
                NotifyPropertyChanged("IncomeToDoItems");
            }
        }

        private ObservableCollection<ToDoItem> _outcomeToDoItems;
        public ObservableCollection<ToDoItem> OutcomeToDoItems
        {
            get { return _outcomeToDoItems; }
            set
            {
                _outcomeToDoItems = value;
                NotifyPropertyChanged("OutcomeToDoItems");
            }
        }

        /// <summary>
        /// Setters notify only when a whole list is replaced. List&lt;T&gt; raises no event when an
        /// item is added, unlike the ObservableCollection properties.
        /// </summary>
        private List<ToDoCategory> _categoriesList;
        public List<ToDoCategory> CategoriesList
        {
            get { return _categoriesList; }
            set
            {
                _categoriesList = value;
                NotifyPropertyChanged("CategoriesList");
            }
        }

        private List<ToDoType> _incomeList;
        public List<ToDoType> IncomeList
        {
            get { return _incomeList; }
            set
            {
                _incomeList = value;
                NotifyPropertyChanged("IncomeList");
            }
        }

        private List<ToDoType> _outcomeList;
        public List<ToDoType> OutcomeList
        {
            get { return _outcomeList; }
            set
            {
                _outcomeList = value;
                NotifyPropertyChanged("OutcomeList");
            }
        }

        private ObservableCollection<ToDoItem> _searchToDoItems;
        public ObservableCollection<ToDoItem> SearchToDoItems
        {
            get { return _searchToDoItems; }
            set
            {
                _searchToDoItems = value;
                NotifyPropertyChanged("SearchToDoItems");
            }
        }

        /// <summary>
        /// Income and Outcome hold the sums from the last SearchCollectionsByDate call, not the
        /// current month's totals.
        /// </summary>
        private double _income;
        public double Income
        {
            get { return _income; }
            set
            {
                _income = value;
                NotifyPropertyChanged("Income");
            }
        }

        private double _outcome;
        public double Outcome
        {
            get { return _outcome; }
            set
            {
                _outcome = value;
                NotifyPropertyChanged("Outcome");
            }
        }

        // 构造函数
        public ToDoViewModel(string toDoDBConnectionString)
        {
            this.toDoDB = new ToDoDataContext(toDoDBConnectionString);
        }

        // 查询显示三个集合内容
        public void LoadCollectionsFromDatabase()
        {
            // Covers the current month. For a 30-day month, startDate is midnight of day 1 and
            // endDate is midnight of day 30. The query bound endDate.AddDays(1) is then midnight
            // of the next month, so entries at any time on day 30 are included.
            DateTime currentTime = DateTime.Now;
            DateTime startDate = new DateTime(currentTime.Year, currentTime.Month, 1);
            int monthLength = DateTime.DaysInMonth(startDate.Year, startDate.Month);
            DateTime endDate = new DateTime(startDate.Year, startDate.Month, monthLength);

            var itemsInDb = from todo in toDoDB.Items 
                            where todo.Date >= startDate && todo.Date < endDate.AddDays(1) 
                            orderby todo.Date descending 
                            select todo;

            // The query runs once here; the split below walks this in-memory copy, not the
            // database.
            AllToDoItems = new ObservableCollection<ToDoItem>(itemsInDb);

            IncomeToDoItems = new ObservableCollection<ToDoItem>();
            OutcomeToDoItems = new ObservableCollection<ToDoItem>();
            foreach (ToDoItem todo in AllToDoItems)
            {
                // Splits by the type's category name, or by the entry's own category when it was
                // saved with no type. Entries whose name matches neither literal appear in
                // AllToDoItems but in neither split list.
                switch (todo.Type != null ? todo.Type.CategoryName : todo.Category.Name)
                {
                    case "我的收入":
                        IncomeToDoItems.Add(todo);
                        break;
                    case "我的支出":
                        OutcomeToDoItems.Add(todo);
                        break;
                    default:
                        break;
                }
            }

            IncomeList = new List<ToDoType>();
            OutcomeList = new List<ToDoType>();

            // Types are split the same way by their CategoryName; a type with any other name is
            // left out of both lists.
            var typesInDb = from type in toDoDB.Types 
                            select type;
            foreach (ToDoType type in typesInDb)
            {
                switch (type.CategoryName)
                {
                    case "我的收入":
                        IncomeList.Add(type);
                        break;
                    case "我的支出":
                        OutcomeList.Add(type);
                        break;
                    default:
                        break;
                }
            }

            CategoriesList = toDoDB.Categories.ToList();
        }

        // 确认修改写入数据库
        public void SaveChangesToDB()
        {
            // Writes any pending changes, for example edits made to entities that this context
            // fetched and tracks.
            toDoDB.SubmitChanges();
        }

        // 添加账单
        public void AddToDoItem(ToDoItem newToDoItem)
        {
            // An entry files under the stored category of the same name, so the category is
            // inserted only the first time.
            newToDoItem.Category = toDoDB.Categories.FirstOrDefault(c => c.Name == newToDoItem.Category.Name) ?? newToDoItem.Category;
            // The database write comes before the in-memory lists change. If SubmitChanges throws,
            // the lists are left as they were.
            toDoDB.Items.InsertOnSubmit(newToDoItem);
            toDoDB.SubmitChanges();
            AllToDoItems.Add(newToDoItem);
            // This split uses the entry's Category.Name, so an entry from NewOutcomePage goes to
            // OutcomeToDoItems.
            switch (newToDoItem.Category.Name)
            {
                case "我的收入":
                    IncomeToDoItems.Add(newToDoItem);
                    break;
                case "我的支出":
                    OutcomeToDoItems.Add(newToDoItem);
                    break;
                default:
                    break;
            }
        }

        // 添加类型
        public void AddToDoType(ToDoType toDoType)
        {
            // The type is committed at once and only then added to IncomeList or OutcomeList. That
            // add raises no change event, as noted on those lists.
            toDoDB.Types.InsertOnSubmit(toDoType);
            toDoDB.SubmitChanges();
            switch (toDoType.CategoryName)
            {
                case "我的收入":
                    IncomeList.Add(toDoType);
                    break;
                case "我的支出":
                    OutcomeList.Add(toDoType);
                    break;
                default:
                    break;
            }
        }

        // 删除账单
        public void DeleteToDoItem(ToDoItem toDoForDelete)
        {
            // The lists are updated first and the delete is submitted last. If the submit fails,
            // the entry is gone from the lists but still stored.
            AllToDoItems.Remove(toDoForDelete);
            toDoDB.Items.DeleteOnSubmit(toDoForDelete);
            switch (toDoForDelete.Category.Name)
            {
                case "我的收入":
                    IncomeToDoItems.Remove(toDoForDelete);
                    break;
                case "我的支出":
                    OutcomeToDoItems.Remove(toDoForDelete);
                    break;
                default:
                    break;
            }
            toDoDB.SubmitChanges();
        }

        // 根据时间段查询记录
        public void SearchCollectionsByDate(DateTime startDate, DateTime endDate)
        {
            // Adding one day to endDate.Date makes the whole end day inclusive. An end value of
            // 18:30 on some day becomes a bound of the next midnight. startDate is used as given.
            IQueryable<ToDoItem> resultsInDb = from todo in toDoDB.Items 
                                               where todo.Date >= startDate && todo.Date < endDate.Date.AddDays(1) 
                                               select todo;

            // The totals are reset before summing. An entry whose category name matches neither
            // literal is still listed but counted in neither total.
            Income = 0; Outcome = 0;
            foreach (ToDoItem todo in resultsInDb)
            {
                switch (todo.Category.Name)
                {
                    case "我的收入":
                        Income += todo.Price;
                        break;
                    case "我的支出":
                        Outcome += todo.Price;
                        break;
                    default:
                        break;
                }
            }

            // resultsInDb is a query, not a list, so enumerating it here runs it against the
            // database a second time.
            SearchToDoItems = new ObservableCollection<ToDoItem>(resultsInDb);
        }
        

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {

            // With no subscribers the event is null, and this check skips the call that would
            // otherwise throw.
            if (null != PropertyChanged)

            {

                PropertyChanged (this, new PropertyChangedEventArgs(propertyName));

            }

        }
    }
}
