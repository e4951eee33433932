/*
 * One titled row of reservation details; Description is typed object, so it can hold any value,
 * with flags for a divider, bold text and a tooltip.
 */
namespace Renvedor.MobileApplicationV3.Models.Objects.Reservations
{
    public class ReservationDetailItem
    {
        public string Title { get; set; }
        public object Description { get; set; }
        public bool HasTopDivider { get; set; }
        public bool IsBold { get; set; }
        public bool HasToolTip { get; set; }
    }
}
