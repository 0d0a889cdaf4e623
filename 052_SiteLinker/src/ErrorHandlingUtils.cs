/*
 * One shared instance, replaced by Init and cleared by UnInit, holds the host application, the
 * API-mode flag and the read warnings that callers gather until ShowReadLandXMLWarings reports
 * them. Each Show method writes the journal first and then returns early in API mode, so the
 * journal gets the same text with or without a dialog. GetInstance never returns null: without
 * Init it makes an instance with no application and API mode on, which writes no journal line and
 * shows no dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

namespace SiteLinker
{
    /// <summary>
    /// Reports link errors and the warnings gathered while reading a file: as task dialogs, or only in the journal when the host
    /// runs the link through its API. Init starts one request's instance, UnInit ends it once its warnings are shown.
    /// </summary>
    public class ErrorHandlingUtils
    {
        /// <summary>
        /// Init replaces this, dropping any warnings the old instance still held.
        /// </summary>
        private static ErrorHandlingUtils s_instance;
        private readonly Application m_application;
        private readonly bool m_apiMode;
        /// <summary>
        /// Warnings are kept in the order added, duplicates included, until they are shown.
        /// </summary>
        private readonly List<string> m_readWarnings = new List<string>();

        private ErrorHandlingUtils(Application application, bool apiMode)
        {
            m_application = application;
            m_apiMode = apiMode;
        }

        public static void Init(Application application, bool apiMode)
        {
            s_instance = new ErrorHandlingUtils(application, apiMode);
        }

        public static void UnInit()
        {
            s_instance = null;
        }

        public static ErrorHandlingUtils GetInstance()
        {
            // The fallback stays in place until Init or UnInit; its OK-Cancel methods return true.
            return s_instance ?? (s_instance = new ErrorHandlingUtils(null, true));
        }

        public void WriteToJournal(string message)
        {
            // With no application nothing is written.
            m_application?.WriteJournalComment("SiteLinker: " + message, false);
        }

        public void AddReadLandXMLWarning(string surfaceName)
        {
            m_readWarnings.Add(surfaceName);
        }

        public void AddReadLandXMLWarning(IList<string> warnings)
        {
            m_readWarnings.AddRange(warnings);
        }

        /// <summary>The warnings gathered so far, in order.</summary>
        public IList<string> ReadLandXMLWarnings => m_readWarnings;

        /// <summary>
        /// Shows the surfaces that could not be read, once, and forgets them.
        /// </summary>
        public void ShowReadLandXMLWarings()
        {
            if (m_readWarnings.Count == 0)
                return;
            // Distinct keeps first occurrences in order: ["A", "B", "A"] becomes "A\nB".
            var content = string.Join("\n", m_readWarnings.Distinct());
            // Clearing first means a second call with nothing new returns at the count check.
            m_readWarnings.Clear();
            WriteToJournal(SiteLinkerResources.InvalidSurfaceInstruction + "\n" + content);
            if (m_apiMode)
                return;
            var dlg = new TaskDialog(SiteLinkerResources.LinkTopography);
            // The title shows only the resource text, with no prefix added by the host.
            dlg.TitleAutoPrefix = false;
            dlg.MainInstruction = SiteLinkerResources.InvalidSurfaceInstruction;
            dlg.MainContent = SiteLinkerResources.InvalidSurfaceContent;
            dlg.ExpandedContent = content;
            dlg.Show();
        }

        public void ShowLinkError(ErrorType type, string message = null)
        {
            string instruction, content;
            // NoValidSurface and NoValidRefPoint have no content text; any type not listed gets
            // the unknown-error texts.
            switch (type)
            {
                case ErrorType.DCError:
                    instruction = SiteLinkerResources.DCErrorInstruction; content = SiteLinkerResources.DCErrorHelp; break;
                case ErrorType.InvalidXML:
                    instruction = SiteLinkerResources.InvalidXMLInstruction; content = SiteLinkerResources.InvalidXMLContent; break;
                case ErrorType.NoValidSurface:
                    instruction = SiteLinkerResources.NoValidSurfaceInstruction; content = null; break;
                case ErrorType.NoValidRefPoint:
                    instruction = SiteLinkerResources.NoValidRefPointInstruction; content = null; break;
                case ErrorType.PathTooLong:
                    instruction = SiteLinkerResources.PathTooLongInstruction; content = SiteLinkerResources.PathTooLongContent; break;
                default:
                    instruction = SiteLinkerResources.UnknownErrorInstruction; content = SiteLinkerResources.UnknownErrorHelp; break;
            }
            // For example "InvalidXML: <instruction> (details)"; a null message adds no
            // parentheses.
            WriteToJournal(type + ": " + instruction + (message == null ? "" : " (" + message + ")"));
            if (m_apiMode)
                return;
            var dlg = new TaskDialog(SiteLinkerResources.LinkTopography);
            dlg.TitleAutoPrefix = false;
            dlg.MainInstruction = instruction;
            dlg.MainContent = content;
            // The caller's message appears only in the dialog's expanded area.
            if (!string.IsNullOrEmpty(message))
                dlg.ExpandedContent = message;
            dlg.Show();
        }

        /// <summary>True on OK; through the API the link goes on.</summary>
        public bool ShowOkCancelTaskDialog(string instruction, string content)
        {
            WriteToJournal(instruction);
            if (m_apiMode)
                return true;
            var dlg = new TaskDialog(SiteLinkerResources.LinkTopography);
            dlg.TitleAutoPrefix = false;
            dlg.MainInstruction = instruction;
            dlg.MainContent = content;
            dlg.CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel;
            // OK is the default, so pressing Enter accepts.
            dlg.DefaultButton = TaskDialogResult.Ok;
            // Cancel or closing the dialog returns false.
            return dlg.Show() == TaskDialogResult.Ok;
        }

        /// <summary>OK or Cancel over a list shown expanded; true on OK, and through the API.</summary>
        public bool ShowExpandTaskDialog(string instruction, string expandedContent)
        {
            // The list is written to the journal with the instruction, so API runs still record
            // it.
            WriteToJournal(instruction + "\n" + expandedContent);
            if (m_apiMode)
                return true;
            var dlg = new TaskDialog(SiteLinkerResources.LinkTopography);
            dlg.TitleAutoPrefix = false;
            dlg.MainInstruction = instruction;
            dlg.ExpandedContent = expandedContent;
            dlg.CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel;
            dlg.DefaultButton = TaskDialogResult.Ok;
            return dlg.Show() == TaskDialogResult.Ok;
        }
    }
}
