/*
 * Maps three LINQ to SQL tables, one row class each, and the DataContext exposes one Table per
 * class over the connection string it is given. An entry row holds a name, date and price, and
 * links to a category through the int _categoryId and to a type through the nullable _typeId. Each
 * link pairs an EntityRef with its key column, and the property setters keep the two in step.
 * Types and categories carry only a database-generated id and a name, plus a category name on each
 * type.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace PanoramaApp1.Model
{
    /// <summary>
    /// The bookkeeping database: every entry (ToDoItem) is filed under a category and points at
    /// one of the types that the user added under a category name.
    /// </summary>
    public class ToDoDataContext : DataContext
    {
        public Table<ToDoItem> Items;
        public Table<ToDoType> Types;
        public Table<ToDoCategory> Categories;

        public ToDoDataContext(string connectionString)
            : base(connectionString)
        { }
    }

    [Table]
    public class ToDoItem
    {
        /// <summary>
        /// The database numbers this key on insert and AutoSync copies it back after SubmitChanges,
        /// so a newly created object reads 0 here until then.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int ToDoItemId { get; set; }

        [Column]
        public string ItemName { get; set; }

        [Column]
        public DateTime Date { get; set; }

        [Column]
        public double Price { get; set; }

        [Column]
        internal int _categoryId;

        private EntityRef<ToDoCategory> _category;

        /// <summary>
        /// Storage names the private EntityRef, so LINQ to SQL reads and writes that field directly
        /// instead of going through this property.
        /// </summary>
        [Association(Storage = "_category", ThisKey = "_categoryId", OtherKey = "Id", IsForeignKey = true)]
        public ToDoCategory Category
        {
            get { return _category.Entity; }
            set
            {
                _category.Entity = value;
                if (value != null)
                {
                    // The key is copied from value.Id when the assignment runs. Assigning null
                    // keeps the previous _categoryId.
                    _categoryId = value.Id;
                }
            }
        }

        [Column]
        internal int? _typeId;

        private EntityRef<ToDoType> _type;

        [Association(Storage = "_type", ThisKey = "_typeId", OtherKey = "Id", IsForeignKey = true)]
        public ToDoType Type
        {
            get { return _type.Entity; }
            set
            {
                _type.Entity = value;
                // Null clears the key as well as the reference, so the stored row then has no
                // type.
                _typeId = value == null ? (int?)null : value.Id;
            }
        }
    }

    [Table]
    public class ToDoType
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        // The category the type is filed under, by name: "我的收入" or "我的支出".
        [Column]
        public string CategoryName { get; set; }

        // A picker shows each type by its name.
        public override string ToString()
        {
            return Name;
        }
    }

    [Table]
    public class ToDoCategory
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }
    }
}
