/*
 * Observable collection of DataNode items, so a bound list refreshes on change.
 */
using System.Collections.ObjectModel;


namespace PanoramaApp1
{
    public class DataList : ObservableCollection<DataNode>
    {
        public DataList()
        { }
    }
}
