/*
 * Defines a ushort-backed enum of chassis kinds whose values count up from Other = 1 to
 * SealedCasePC = 24, with NoDescription set apart at 0.
 */
namespace Telsavex.Adom.Common.Basic.Structures
{
    public enum ComputerChassisType : ushort
    {
        Other = 1,
        Unknown,
        Desktop,
        LowProfileDesktop,
        PizzaBox,
        MiniTower,
        Tower,
        Portable,
        Laptop,
        Notebook,
        HandHeld,
        DockingStation,
        AllInOne,
        SubNotebook,
        SpaceSaving,
        LunchBox,
        MainSystemChassis,
        ExpansionChassis,
        SubChassis,
        BusExpansionChassis,
        PeripheralChassis,
        StorageChassis,
        RackMountChassis,
        SealedCasePC,
        /// <summary>
        /// The explicit 0 makes the enum's default value this entry and does not shift the
        /// numbering of the entries above.
        /// </summary>
        NoDescription = 0
    }
}
