/*
 * Defines two enum values, SeparateAlignment and CombinedAlignment, for choosing how alignment
 * runs.
 */
namespace WELDEFEN.App.Multiview3DAlign
{
    public enum AlignmentMethod
    {
        SeparateAlignment,
        CombinedAlignment
    }
}
