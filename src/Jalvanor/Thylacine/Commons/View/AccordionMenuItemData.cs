namespace Jalvanor.Thylacine.Commons.View
{
    /// <summary>
    /// An accordion menu item: the data its row shows, and whether rows hang below it.
    /// </summary>
    public class AccordionMenuItemData
    {
        public AccordionMenuItemData(object data, bool hasChildren)
        {
            Data = data;
            HasChildren = hasChildren;
        }

        public object Data { get; private set; }
        public bool HasChildren { get; private set; }
    }
}
