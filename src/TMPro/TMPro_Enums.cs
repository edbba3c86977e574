/*
 * Enums that choose the text's alignment, style, masking and texture mapping. Every enum sets its
 * values explicitly except the two-state distance-transform event type.
 */
namespace TMPro
{
    public enum AlignmentTypes
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Justified = 3,
    }

    public enum Compute_DistanceTransform_EventTypes
    {
        Processing,
        Completed
    }

    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        /// <summary>
        /// Combined styles are the sums of Bold 1, Italic 2 and Underline 4, so BoldItalicUnderline
        /// is 1 + 2 + 4 = 7.
        /// </summary>
        BoldItalic = 3,
        BoldUnderline = 5,
        BoldItalicUnderline = 7,
        ItalicUnderline = 6,
    }

    public enum MaskingOffsetMode
    {
        Percentage = 0,
        Pixel = 1,
    }

    public enum MaskingTypes
    {
        MaskOff = 0,
        MaskHard = 1,
        MaskSoft = 2,
    }

    public enum TextureMappingOptions
    {
        Character = 0,
        Line = 1,
        Paragraph = 2,
        MatchAspect = 3,
    }
}
