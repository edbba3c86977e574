/*
 * Describes a scroll view entry: the view to spawn and a Key that every constructor sets to a new
 * GUID, so even a copy made from another entry gets its own Key.
 */
namespace Jalvanor.Thylacine.Commons.View
{
	public class ScrollViewItemData
	{
		public ScrollViewItemBase ViewToSpawn;
		public string Key = string.Empty;
		
		public ScrollViewItemData()
		{
			Key = System.Guid.NewGuid().ToString();
		}
		
		public ScrollViewItemData(ScrollViewItemBase viewToSpawn) : this()
		{
			ViewToSpawn = viewToSpawn;
		}
		
		public ScrollViewItemData(ScrollViewItemData data) : this()
		{
			ViewToSpawn = data.ViewToSpawn;
		}
	}
	
}
