/*
 * Groups truck and trailer plate text, a tour number, saved and validation flags, and the
 * NavigationAction to return to.
 */
using EvlaTec.Core.Common.Enumes;

namespace EvlaTec.DataClasses
{
    public class LicensePlaterEditorParameter
    {
        public bool IsSaved { get; set; }
        public bool IsValidationEnabled { get; set; }
        public string TruckLicensePlate { get; set; }
        public int TourInternalNumber { get; set; }
        public string TrailerLicensePlate { get; set; }
        public NavigationAction ReturnAction { get; set; }
    }
}
