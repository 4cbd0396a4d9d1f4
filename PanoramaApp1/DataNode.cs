/*
 * Plain record for one weather row, filled by the page while parsing the feed and shown through
 * the bound list.
 */
namespace PanoramaApp1
{
    public class DataNode
    {
        public int id { get; set; }
        public string Pic { get; set; }
        public string StupneMax { get; set; }
        public string StupneMin { get; set; }
        public string Datum { get; set; }
        public string Text { get; set; }
        public string Desc { get; set; }

        public DataNode() { }
    }
}
