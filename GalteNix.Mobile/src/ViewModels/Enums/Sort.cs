/*
 * The orders a price list can be sorted in: price, distance or pharmacy name.
 */
namespace GalteNix.Mobile.ViewModels.Enums
{
    public enum Sort
    {
        Price,
        Distance,
        DrugStoreName
    }
}
