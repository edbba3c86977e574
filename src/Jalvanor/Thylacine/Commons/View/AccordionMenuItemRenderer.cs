/*
 * Both assigning ItemData and Start route through the virtual OnDataUpdate, so a subclass
 * overrides that single hook to draw the row.
 */
using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
    public delegate void ItemRendererClickHandler(object sender, AccordionMenuItemRenderer renderer);

    /// <summary>
    /// A menu row that shows its item's data: setting ItemData redraws it.
    /// </summary>
    public class AccordionMenuItemRenderer : MonoBehaviour
    {
        private AccordionMenuItemData _itemData;

        public AccordionMenuItemData ItemData
        {
            get { return _itemData; }
            set
            {
                _itemData = value;
                OnDataUpdate(_itemData);
            }
        }

        /// <summary>
        /// Draws any data assigned before the component started. If nothing was set, the hook
        /// receives null.
        /// </summary>
        protected virtual void Start()
        {
            OnDataUpdate(_itemData);
        }

        /// <summary>
        /// Does nothing in the base class. Overrides must accept a null argument.
        /// </summary>
        public virtual void OnDataUpdate(AccordionMenuItemData itemData)
        {
        }
    }
}
