/*
 * Builds a Revit dialog that turns typed coordinates into model lines. Each line of the text box
 * is parsed into one point, first in the "{(x,y,z)}" form and then in the "{x,y,z}" form. Lines
 * that match neither form are dropped. On OK the points are joined either as one continuous chain
 * or as separate pairs, all inside a single transaction on the document given to the constructor.
 * Each segment gets its own sketch plane, which lies in the active view's plane when the segment
 * fits in it.
 */
using Autodesk.Revit.DB;
using ReinforcementUtilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrawLines
{
    public partial class DrawLinesDlg : Autodesk.UI.Windows.ChildWindow
    {
#pragma warning disable CS1591, CS1573, CS0419, CS8618, CS0168, CS0219, CA2248
        /// <summary>
        /// Static, so the checkbox choice carries over to the next dialog opened in the same
        /// session; it is written back only when OK is pressed.
        /// </summary>
        static bool drawContinousLine = true;

        /// <summary>
        /// Document that receives the new lines and whose Application supplies the main window
        /// handle and the short-curve tolerance.
        /// </summary>
        private Document m_doc;

        public DrawLinesDlg(Document document)
        {
            this.InitializeComponent();

            // set defaults
            this.continousControl.IsChecked = drawContinousLine;

            m_doc = document;
            // A UIApplication is built only to reach Revit's main window handle, which is made the
            // dialog's owner.
            var app = new UIApplication(m_doc.Application);

            SetParent(app.MainWindowHandle);
            // PreviewKeyDown fires before child controls handle the key, so Esc closes the dialog
            // even while the text box has focus.
            PreviewKeyDown += HandleEsc;
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            // cancel on esc
            if (e.Key == Key.Escape)
            {
                this.Close();
            }

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate checkbox (null) counts as unchecked, meaning separate segments.
            drawContinousLine = this.continousControl.IsChecked ?? false;

            IList<XYZ> points = getPointsFromText(pointsTextBox.Text);

            this.DrawLines(points, drawContinousLine);

            this.Close();
        }

        /// <summary>
        /// Extract points from text
        /// can handle both CS notation and VDC notation separated with line breaks
        /// CS = values between "{(" and ")}"
        /// VDC = values between "{" and "}"
        /// Each Element can have optionnal ";" at the end 
        /// </summary>
        /// <param name="text"></param>
        private IList<XYZ> getPointsFromText(string text)
        {
            IList<XYZ> extratedPoints = new List<XYZ>();
            if(text == null || text.Length == 0)
            {
                return extratedPoints;
            }

            var lines = SlipToLines(text);
            foreach (var line in lines)
            {
                // The "{(" form is tried first because "{(1,2,3)}" read in the "{" form gives
                // "(1,2,3)", which fails to parse; "{1,2,3}" has no "{(" and so falls through to
                // the second attempt.
                XYZ pnt = ExtractPointFromLine(line, true);
                if (pnt != null)
                {
                    extratedPoints.Add(pnt);
                }
                else
                {
                    pnt = ExtractPointFromLine(line, false);
                    if (pnt != null)
                    {
                        extratedPoints.Add(pnt);
                    }
                }
                
            }

            return extratedPoints;
        }

        private List<string> SlipToLines(string wholeString)
        {
            var lines = new List<string>();
            // Only '\n' splits lines; a trailing '\r' from Windows line breaks sits after the
            // closing bracket and is never collected.
            lines = wholeString.Split('\n').ToList();
            return lines;
        }

        /// <summary>
        /// Looks for the values between the opening and closing brackets, white characters are skipped
        /// </summary>
        /// <param name="strIn"></param>
        private XYZ ExtractPointFromLine(string strIn, bool bCSformat)
        {
            string sInput = strIn;
            int loopCount = 0;
            do
            {

                string strModified = "";
                // look for the opening bracket
                bool bHasFoundStartValue = false;
                bool bHasFoundEndValue = false;
                int iStartPosValue = 0;
                // Tests that read sInput[i + 1] first check that it exists, so the last character is scanned too.
                int iEndPosValue = sInput.Length - 1;

                for (int i = 0; i < sInput.Length; i++)
                {
                    if (!bHasFoundStartValue)
                    {
                        // In the "{(" form the index skips past '(' as well, so the collected
                        // value starts right after both opening characters.
                        if ((bCSformat && i + 1 < sInput.Length && sInput[i] == '{' && sInput[i + 1] == '(') || (!bCSformat && sInput[i] == '{'))
                        {
                            if (bCSformat)
                            {
                                i += 1;
                                iStartPosValue = i + 1;
                            }
                            else
                            {
                                iStartPosValue = i + 1;
                            }
                            bHasFoundStartValue = true;
                            continue;
                        }
                    }

                    if (bHasFoundStartValue)
                    {
                        if ((bCSformat && i + 1 < sInput.Length && sInput[i] == ')' && sInput[i + 1] == '}') || (!bCSformat && sInput[i] == '}'))
                        {
                            bHasFoundEndValue = true;
                            if (bCSformat)
                            {
                                // The end position is set just past the closing '}' in both forms,
                                // and is used only when the text is parsed again.
                                iEndPosValue = i + 2;
                            }
                            else
                            {
                                iEndPosValue = i + 1;
                            }
                            break;
                        }
                        else
                        {
                            // Only the space character is dropped; tabs and other characters stay
                            // in the value and would make the number conversion fail.
                            if (sInput[i] != ' ') // (SKIP white characters)
                            {
                                strModified += sInput[i];
                            }
                        }
                    }                    
                }

                if (!bHasFoundEndValue)
                {
                    // Missing opening or closing marks yield null, which makes the caller fall
                    // back to the other bracket form or drop the line.
                    return null;
                }
                XYZ pntExtracted = ExtractPointFromPointString(strModified);
                if (pntExtracted != null)
                {
                    return pntExtracted;
                }

                string toParseAgain = "";
                // When the bracketed text is not a valid point, the next pass scans the text from
                // just after the opening bracket up to just past the closing one.
                for (int i = iStartPosValue; i <= iEndPosValue && i < sInput.Length; i++)
                {
                    toParseAgain += sInput[i];
                }
                // else parse again because we might have several point in one line
                sInput = toParseAgain;

                loopCount += 1;

                // safty for nothing
                if (loopCount > 100)
                {
                    return null;
                }

            } while (true);            
        }

        /// <summary>
        /// expected format x,y,z
        /// </summary>
        /// <param name="stringAllXYZValues"></param>
        private XYZ ExtractPointFromPointString(string stringAllXYZValues)
        {
            if(stringAllXYZValues == null || stringAllXYZValues.Length == 0)
            {
                return null;
            }

            // Exactly three comma-separated parts are required: "1.5,2,-3" becomes (1.5, 2, -3),
            // while "1,5,2,3" has four parts and returns null.
            List<string> stringXYZArrayValues = stringAllXYZValues.Split(',').ToList();
            if(stringXYZArrayValues.Count != 3)
            {
                return null;
            }

            var x = 0.0d;
            var y = 0.0d;
            var z = 0.0d;
            try
            {
                // Invariant culture makes '.' the decimal separator whatever the user's locale;
                // empty parts such as in "1,,3" throw FormatException and give null.
                x = Convert.ToDouble(stringXYZArrayValues[0], CultureInfo.InvariantCulture);
                y = Convert.ToDouble(stringXYZArrayValues[1], CultureInfo.InvariantCulture);
                z = Convert.ToDouble(stringXYZArrayValues[2], CultureInfo.InvariantCulture);

            }
            catch (OverflowException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }

            // Values go straight into XYZ, so Revit reads them in its internal length units.
            return new XYZ(x, y, z);
        }

        /// <summary>
        /// draw lines according to points provided
        /// </summary>
        /// <param name="points"></param>
        /// <param name="drawContinousLine"></param>
        private void DrawLines(IList<XYZ> points, bool drawContinousLine)
        {
            // Zero or one point cannot form a segment; the user is told and no transaction is
            // opened.
            if (points.Count <= 1)
            {
                MessageBox.Show("Not enough points to draw lines.");
                return;
            }

            using (Transaction trans = new Transaction(m_doc, "Draw lines"))
            {
                trans.Start();

                if (!drawContinousLine)
                {
                    // In pair mode an odd count drops the last point from the caller's list: with
                    // 5 points, segments 0–1 and 2–3 are drawn and point 4 is ignored.
                    if (points.Count % 2 == 1)
                    {
                        MessageBox.Show("You don't want to draw a continous line but you entered an odd number of points. The last one will be ignored.");
                        points.RemoveAt(points.Count - 1);
                    }
                    // create a line for each pair of points
                    for (int i = 0; i < points.Count - 1; i += 2)
                    {
                        this.createLine(points[i], points[i + 1]);
                    }
                }
                else
                {
                    // no need to create delete some points
                    for (int i = 0; i < points.Count - 1; i++ )
                    {
                        this.createLine(points[i], points[i + 1]);
                    }
                }

                // Every segment is committed together under one undoable "Draw lines" transaction.
                trans.Commit();

            }

        }

        private void createLine(XYZ pntStart, XYZ pntEnd)
        {
            // Segments shorter than the application's short-curve tolerance are skipped without
            // notice, since Line.CreateBound rejects curves that short.
            if (pntStart.DistanceTo(pntEnd) < m_doc.Application.ShortCurveTolerance)
            {
                return;
            }
            Line line = Line.CreateBound(pntStart, pntEnd);

            XYZ lineDirection = (pntEnd - pntStart).Normalize();
            XYZ normal = null;

            if (m_doc.ActiveView != null)
            {
                normal = m_doc.ActiveView.ViewDirection.Normalize();
                // The view direction serves as the plane normal only if it is perpendicular to the
                // segment, so the sketch plane contains the line and it lies in the view's plane.
                if (!MathUtils.IsOrthogonalTo(lineDirection, normal))
                {
                    normal = null;
                }
            }

            if (normal == null)
            {
                if (MathUtils.IsParallelTo(lineDirection, XYZ.BasisX))
                {
                    normal = XYZ.BasisZ;
                }
                else
                {
                    // The cross product with the X axis is perpendicular to the segment, so the
                    // plane through pntStart contains it; for a segment along Y it gives -Z, a
                    // horizontal plane. A segment parallel to X would give a zero vector, so Z is
                    // used instead.
                    normal = lineDirection.CrossProduct(XYZ.BasisX);
                }
            }

            Plane geomPlane = Plane.CreateByNormalAndOrigin(normal, pntStart);
            // A new sketch plane is created for every segment, even when consecutive segments
            // share a plane.
            SketchPlane sketch = SketchPlane.Create(m_doc, geomPlane);
            ModelLine ml = m_doc.Create.NewModelCurve(line, sketch) as ModelLine;

        }
    }
}
