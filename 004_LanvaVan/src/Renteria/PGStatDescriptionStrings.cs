/*
 * Compile-time category names used as arguments to property-grid Category attributes, plus a
 * Browsable flag.
 */
namespace LanvaVan.Renteria
{
    class PGStatDescriptionStrings
    {
        public const string Category_BasicSettings = "Basic settings";
        public const string Category_ExpertProperties = "XExpert";
        public const string Category_BasicReadings = "Readings";
        public const string Category_Settings = "Settings";

        public const bool Browsable = false;
    }
}
