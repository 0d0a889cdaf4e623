/*
 * Names the numeric result codes that a status report carries in its ErrorCode field, with OK as
 * zero and each failure as a fixed integer. Most codes are negative and grouped near three
 * category values, while the exit codes of a client process are small positive numbers instead.
 */
namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Error codes for Revit process.
    /// </summary>
    public enum ErrorCodes
    {
        /// <summary>
        /// OK is the StatusReportMsg constructor default, so a report built without setting
        /// ErrorCode reads as success.
        /// </summary>
        OK = 0x00000000, 
        /// <summary>
        /// The members below are written as separate literals, not built from these category
        /// values.
        /// </summary>
        LMV_ERROR_WARNING = -268435456, // 0xF000 0000
        LMV_ERROR_USERRESOLVABLE = -536870912, // 0xE000 0000	3758096384	-536870912
        LMV_ERROR_FATAL = -1073741824,    // 0xC0000000   3221225472 -1073741824
        Undefined = -1073741852,
        InternalError = -1073741831,     
        InvalidArgument = -1073741832,   
        NotImplemented = -1073741844,    
        ReadError = -1073741829,         
        WriteError = -1073741830,     
        /// <summary>
        /// The three file type variants count down from this value, so changing it moves all of
        /// them; for example a base of -536870940 would make UnsupportedFileType_rft -536870943,
        /// which is already CorruptFile.
        /// </summary>
        UnsupportedFileType = -536870935,
        UnsupportedFileType_rfa = UnsupportedFileType - 1, // -536870936
        UnsupportedFileType_rte = UnsupportedFileType - 2, // -536870937
        UnsupportedFileType_rft = UnsupportedFileType - 3, // -536870938
        ResourceNotAvailable = -268435459,   
        UnsupportedVersionOlder = -536870932,
        UnsupportedVersionLater = -536870931,
        BadPassword = -18,  // 0xFFFFFFEE, -18
        DRMFailure = -536870941,    // 3758096355    -536870941
        CertificateAuthenticationFailure = -536870942,
        InvalidVersion = -536870922,
        CorruptFile = -536870943,
        OutOfMemory = -1073741837,
        UserRequestedAbort = -268435478,
        // Revit Extractor Specific
        RevitExtractor_SpecificCodes = -1073742524,
        /// <summary>
        /// Each extractor code is the base plus a fixed offset, so members can be added at the end
        /// without shifting the others; offsets 1 to 21 are taken, so the next one, 22, gives
        /// -1073742502.
        /// </summary>
        RevitInternalError = RevitExtractor_SpecificCodes + 1,	// -1073742523
        RequiredServiceNotAvailable = RevitExtractor_SpecificCodes + 2, // -1073742522
        MissingLink = RevitExtractor_SpecificCodes + 3,	// -1073742521
        UpgradeError = RevitExtractor_SpecificCodes + 4, // -1073742520
        UpgradeWarning = RevitExtractor_SpecificCodes + 5,	// -1073742519
        FileOpenError = RevitExtractor_SpecificCodes + 6,   // -1073742518

        DocumentCorruption = RevitExtractor_SpecificCodes + 7,   //-1073742517

        Timeout = RevitExtractor_SpecificCodes + 8, // -1073742516

        MassVisibilitySettingFailure = RevitExtractor_SpecificCodes +9,  // -1073742515
        View3DExportError = RevitExtractor_SpecificCodes + 10, // -1073742514
        View2DExportError = RevitExtractor_SpecificCodes + 11, // -1073742513
        ThumbnailGenerationError = RevitExtractor_SpecificCodes + 12, // -1073742512
        MissingRevitCoreEngineError = RevitExtractor_SpecificCodes + 13,   // -1073742511
        ErrorMessageManagerLoadingError = RevitExtractor_SpecificCodes + 14,   // -1073742510
        MissingSeedRVTFileError = RevitExtractor_SpecificCodes + 15,          // -1073742509
        InvalidLink = RevitExtractor_SpecificCodes + 16,          // -1073742508
        ExtensionError = RevitExtractor_SpecificCodes + 17, // -1073742507
        IPCError = RevitExtractor_SpecificCodes + 18, // -1073742506
        ProcessCrashError = RevitExtractor_SpecificCodes + 19, // -1073742505
        E_IMPLICIT_GEOM_SKIP = RevitExtractor_SpecificCodes + 20, // -1073742504
        E_IMPLICIT_SHAPE_SKIP = RevitExtractor_SpecificCodes + 21, // -1073742503
        StatusStackBufferOverRun = -1073740791,   // 0xc0000409

        // Web Worker Specific - ex: wsdWorker
        ModelNumberOutOfRange = -268435466,
        DownloadCloudModelNonXRefLinksError = -268435465,

        // Exit codes of an extractor client process
        EXIT_ERROR_NO_ARGUMENT = 1,
        /// <summary>
        /// The exit codes are small and positive, so they cannot meet the negative codes above; no
        /// two members in this enum share a value, so turning a value back into a name is
        /// unambiguous.
        /// </summary>
        EXIT_ERROR_CE_NOT_AVAILABLE = 2,
        EXIT_ERROR_SEED_FILE_NOT_AVAILABLE = 3,
        EXIT_ERROR_DB_SERVICE_NOT_AVAILABLE = 4,
        EXIT_ERROR_INVALID_PARAMETERS = 5,
        EXIT_FAILURE_COM_ERR_0xC0000005 = -1073741819, // 0xC0000005
        EXIT_FAILURE_STOP_ALL_PROCESSS_BY_USR_0xC000013A = -1073741510, // 0xC000013A
    }
}
