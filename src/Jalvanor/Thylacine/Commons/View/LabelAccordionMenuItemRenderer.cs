using UnityEngine;

namespace Jalvanor.Thylacine.Commons.View
{
    public class LabelAccordionMenuItemRenderer : AccordionMenuItemRenderer
    {

        public LabelAccordionMenuItemRenderer() : base()
		{
		}

        void Awake()
        {
            // Every renderer carries its own text mesh, which OnDataUpdate reads back. It is added
            // here because the engine gives a component its object only after the constructor.
            base.gameObject.AddComponent<tk2dTextMesh>();
        }

        protected override void Start()
        {
            base.Start();
        }

        public override void OnDataUpdate(AccordionMenuItemData itemData)
        {
            tk2dTextMesh label = base.gameObject.GetComponent<tk2dTextMesh>();

            if (itemData != null)
            {
                string text = itemData.Data + string.Empty;
                if (!itemData.HasChildren)
                {
                    // Items without children are indented by five spaces so leaves sit under their
                    // parent.
                    text = "     " + text;
                }
                // maxChars is raised to the text length so long entries are not cut off.
                label.maxChars = text.Length;
                label.text = text;
            }
            else {
                label.text = "NULL";
            }
        }
    }
}
