/*
 * Holds the XML names of parameter metadata entries as string constants.
 */
namespace Zendedex.Parameters.Metadata
{
    public static class Constants
    {
        /// <summary>
        /// Each value is an expanded name: the namespace in braces followed by the local name, a
        /// form XName parsing accepts. For example, ControlTypeText gives the local name
        /// ControlType.
        /// </summary>
        public const string ControlTypeText = "{http://schemas.elderen.com/dc/Parameters/}ControlType";
        public const string DisplayOrderText = "{http://schemas.elderen.com/dc/Parameters/}DisplayOrder";
        public const string LabelVisibleText = "{http://schemas.elderen.com/dc/Parameters/}LabelVisible";
        public const string LabelPositionText = "{http://schemas.elderen.com/dc/Parameters/}LabelPosition";
        public const string ControlWidthText = "{http://schemas.elderen.com/dc/Parameters/}ControlWidth";
        public const string ControlHeightText = "{http://schemas.elderen.com/dc/Parameters/}ControlHeight";
        public const string TooltipTextText = "{http://schemas.elderen.com/dc/Parameters/}TooltipText";
        public const string VisibleText = "{http://schemas.elderen.com/dc/Parameters/}Visible";
        public const string ItemReferencesText = "{http://schemas.elderen.com/dc/Parameters/}ItemReferences";
        public const string RequiredClientItemsText = "{http://schemas.elderen.com/dc/Parameters/}RequiredClientItems";
        /// <summary>
        /// StaticList sits in a different namespace from the other names, with an extra DataSet
        /// segment, so it will not match names built from the shared namespace.
        /// </summary>
        public const string StaticListText = "{http://schemas.elderen.com/dc/Parameters/DataSet/}StaticList";
        /// <summary>
        /// Uses namespace-colon-local-name instead of braces, so this string never equals
        /// ControlTypeText even though both name ControlType.
        /// </summary>
        public const string ControlTypeText_XmlFormat = "http://schemas.elderen.com/dc/Parameters/:ControlType";
    }
}
