namespace Jalvanor.Thylacine.Commons.View
{
    /// <summary>
    /// Handlers get the clicked renderer already typed, so they need no cast.
    /// </summary>
    public delegate void ItemRendererClickHandler(object sender, AccordionMenuItemRenderer renderer);
}
