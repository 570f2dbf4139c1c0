/*
 * Shared settings for the plugin: the dictionary key, layer and layout names, colors,
 * transparencies, plot size, support file names and block property names. Many layer names begin
 * with PluginLayerName, so a prefix match on it also catches the work hatch, outline hatch,
 * sector, observation and form layers.
 */
namespace ZENVERO.Acad.Utils
{
    public static class Constants
    {
        // XData
        public const string DictionaryKey = "ZENVERO";

        // Layer name
        public const string ZoningLayerName = "ZONING";
        public const string XrefLayerName = "XREF";
        public const string PluginLayerName = "ZENVERO-";
        /// <summary>
        /// Both hatch names end in a hyphen and share the PluginLayerName prefix. NoWorkHatchExport
        /// matches layer names against each of them.
        /// </summary>
        public const string WorkHatchLayerName = "ZENVERO-WorkH-Zone-";
        public const string OutlineHatchLayerName = "ZENVERO-OutH-Zone-";
        public const string SectorLayerName = "ZENVERO-Sector";
        public const string InvalidatedZoneLayer = "DELETED";

        // Layout name
        public const string ZoneLayoutName = "ZENVERO-Zone-";
        /// <summary>
        /// This has the same text as SectorLayerName, so the sector layer and the sector layout
        /// carry one name.
        /// </summary>
        public const string SectorLayoutName = "ZENVERO-Sector";
        public const string DefaultLayoutName = "FC-Layout";

        // Colors
        public const string SectorHatchColor = "229,235,240";
        public const string ZoneHatchColor = "229,235,240";
        public const string DefaultWorkHatchColor = "255,128,41";

        // Transparency
        public const string WorkHatchTransparency = "70";
        public const string ZoneHatchTransparency = "10";
        public const string SectorHatchTransparency = "70";

        public const double DefaultMargin = 1.1;

        // Plane dimensions (portrait) mm -------------
        public const double PlotWidth = 2109;
        public const double PlotHeight = 1818;

        // ---------------------
        public const string MediaFile = "FC4A.pmp";
        
        public const string Pc3File = "FC4A.pc3";

        public const string LayoutFile = "FC-Layout.dwg";
        public const string WatermarkFile = "watermark.png";

        public const string ObservationsLayerPrefix = "ZENVERO-Obs-";
        public const string ObservationsBlockName = "ZENVERO-Observ";
        public const string ObservationNoStatusLayerName = "NoStatus";
        public const string ObservationStatusColor = "#172134";

        //FORM VALIDATION
        public const string FormInstanceLayerPrefix = "ZENVERO-Form-";
        public const string FormInstanceBlockName = "ZENVERO-Forms";
        public const string FormInstanceStatusColor = "#172134";
        public const string FormInstanceNoStatusLayerName = "NoStatus";

        public const string ItemsBlockFileName = "BlocksItems.dwg";
        public const string ItemsVisibilityPropertyName = "Visibilité1";
        public const string ItemsVisibilitySelect = "Select";
        public const string ItemsVisibilityUnSelect = "Unselect";
        public const string ItemsAttributName = "NUM";
        public const string A0RecapfolderName = "Plugin CAD zoning";

        /// <summary>
        /// Contains a {0} placeholder, so it is meant to be passed through string.Format with an
        /// argument; formatting it with no argument throws FormatException.
        /// </summary>
        public const string A0RecapExtensionDocName = "_Publish{0}.pdf";
        //FOR EXPORT TO IMAGE
        public const double dwgImageWidth = 2048;
        public const double dwgImageHeight = 1536;
    }
}
