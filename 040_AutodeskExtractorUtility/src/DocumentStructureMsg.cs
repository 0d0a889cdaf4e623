/*
 * String names for document structure entries; each begins with the DSM_ prefix held in TAG, so
 * checking the start of a string against TAG tells whether it follows this naming.
 */
namespace Autodesk.ExtractorUtility
{
    public static class DocumentStructureMsg
    {
        public const string TAG = "DSM_";
        public const string GENERICINFO = "DSM_GenericInformation";
        public const string DOCINFO = "DSM_DocumentInformation";
        public const string VIEWINFO = "DSM_ViewInformation";
        public const string DOCRESINFO = "DSM_DocumentResource";
        /// <summary>
        /// The group name extends DOCRESINFO, so a prefix match on DOCRESINFO also matches this
        /// one.
        /// </summary>
        public const string DOCRESINFOGROUP = "DSM_DocumentResource_GROUP";
        public const string ERRORINFO = "DSM_ErrorMessage";
        public const string INTERNALERRORINFO = "DSM_InternalErrorMessage";
        public const string THUMBNAILINFO = "DSM_ThumbnailInformation";
        public const string INITIALBUBBLEINFO = "DSM_InitialBubbleInformation";
        public const string AECDMBUBBLEINFO = "DSM__AECDMBubbleInformation";
    }
}
