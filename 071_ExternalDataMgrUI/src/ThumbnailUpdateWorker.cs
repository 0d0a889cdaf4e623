/*
 * Builds a base64-encoded PNG thumbnail of a Revit image type and runs as external event work. The
 * constructor parses the row id. Execute looks that element up in the active document of App.UIApp
 * and scales its image to fit 256 by 192 with the aspect ratio kept. It stores the result, which
 * GetImageThumbnail then returns; until then the result is an empty string.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UserInterfaceUtility.Framework.APIHandlers;

namespace ExternalDataMgrUI
{
    /// <summary>
    /// Class defined for import formats API interaction
    /// </summary>
    internal class ThumbnailUpdateWorker : IExternalEventWorker
    {
        private static int THUMBNAIL_WIDTH = 256;
        private static int THUMBNAIL_HEIGHT = 192;
        private readonly ElementId m_rowId;

        private string m_imageThumbnail;

        public ThumbnailUpdateWorker(string rowIdIn)
        {
            m_rowId = ElementId.InvalidElementId;
            m_imageThumbnail = "";
            ElementId.TryParse(rowIdIn, out m_rowId);
        }

        public string GetImageThumbnail()
        {
            return m_imageThumbnail;
        }

        /// <summary>
        /// The external event Execute method
        /// </summary>
        public void Execute(UIApplication uiApp)
        {
            try
            {
                // If the element is missing or is not an ImageType, nothing is done and the stored
                // thumbnail keeps its previous value.
                if (App.UIApp.ActiveUIDocument.Document.GetElement(m_rowId) is ImageType imageType)
                {
                    var image = imageType.GetImage();

                    if (image != null)
                    {
                        var width = imageType.Width;
                        var height = imageType.Height;
                        // Wider images fix the width at 256, for example 1024x512 gives 256x128.
                        // Tall or square images fix the height at 192, so 300x600 gives 96x192 and
                        // 500x500 gives 192x192.
                        var boundedHeight = width > height ? height * THUMBNAIL_WIDTH / width : THUMBNAIL_HEIGHT;
                        var boundedWidth = width > height ? THUMBNAIL_WIDTH : width * THUMBNAIL_HEIGHT / height;


                        // Integer division truncates, so a very thin image can give a zero
                        // dimension; each is kept at one pixel at least.
                        var bmp = new Bitmap(image, Math.Max(1, (int)boundedWidth), Math.Max(1, (int)boundedHeight));
                        var ms = new MemoryStream();
                        bmp.Save(ms, ImageFormat.Png);
                        var arr = ms.ToArray();
                        m_imageThumbnail = Convert.ToBase64String(arr);
                        ms.Close();
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException e)
            {
                // Revit application exceptions are logged to the journal rather than rethrown, so
                // the thumbnail stays unchanged.
                uiApp.Application.WriteJournalComment(e.Message, false);
            }
        }

        /// <summary>
        /// Get the external command name
        /// </summary>
        public string GetName()
        {
            return "ThumbnailUpdateWorker";
        }
    }
}
