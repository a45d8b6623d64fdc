namespace Rhythm.Data.Linq
{
    /// <summary>
    /// One sort key: a property path of the model such as "Parent.Name", and its direction.
    /// </summary>
    public class OrderByDef
    {
        public string Key { get; set; }

        public OrderDirection Direction { get; set; }
    }
}
