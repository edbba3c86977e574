/*
 * Base component for a scroll view entry: subclasses override the empty virtual Unity callbacks as
 * needed, and the virtual Data property stores the entry's ScrollViewItemData in a protected
 * field.
 */
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
	public class ScrollViewItemBase : MonoBehaviour
	{		
		protected ScrollViewItemData _data;
		
		// System methods
		#region System methods
		
		protected virtual void Awake() {}
		
		protected virtual void Start() {}
		
		protected virtual void OnEnable() {}
		
		protected virtual void OnDisable() {}
		
		protected virtual void OnDestroy() {}
		
		protected virtual void Update() {}
		
		#endregion	
		
		// Properties
		#region Properties		
		public virtual ScrollViewItemData Data 
		{ 
			get { return _data; }
			set { _data = value; }
		}
		#endregion	
	}
	
}
