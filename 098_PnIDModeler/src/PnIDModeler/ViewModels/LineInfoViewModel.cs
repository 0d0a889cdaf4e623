/*
 * Wraps one line row from a drawing for display and export. Tag and service come from the row's
 * property dictionary. The part list and progress are looked up on each read in the shared
 * PnIdModelerContext, using a key of project, drawing and line id. Progress averages the progress
 * of the line's inline parts, and ProgressByAngle turns it into whole degrees;
 * RaiseLineProgressChange tells bindings to re-read it. Equality is by LineId, which
 * DrawingSelectionViewModel uses to remove duplicate lines, and LineInfoViewModelExporter copies
 * the same values into plain fields.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Models;

namespace PnIDModeler.ViewModels
{
    #region LineInfoViewModelExporter

    /// <summary>
    /// Takes a snapshot of a line's values at construction; later changes to the line do not reach
    /// it.
    /// </summary>
    public class LineInfoViewModelExporter
    {    
        public string LineTag;

        public string Service;

        public int ProgressByAngle;

        public double Progress;

        public string DrawingId;
               
        public string LineId;

        /// <summary>
        /// Private, so instances can only be built from a LineInfoViewModel.
        /// </summary>
        private LineInfoViewModelExporter()
        {
        }

        public LineInfoViewModelExporter(LineInfoViewModel lineInfoViewModel)
        {
            LineTag = lineInfoViewModel.LineTag;
            Service = lineInfoViewModel.Service;
            ProgressByAngle = lineInfoViewModel.ProgressByAngle;
            Progress = lineInfoViewModel.Progress;
            DrawingId = lineInfoViewModel.DrawingId;
            LineId = lineInfoViewModel.LineId;
        }        
    }
    #endregion

    public class LineInfoViewModel : INotifyPropertyChanged
    {
        #region Private members

        private Row _LineRow;
        private ICollectionView _PartCollection;

        #endregion

        #region Public members

        public Row LineRow
        {
            get
            {
                return _LineRow;
            }
            // Announces LineTag and LineId because both are read from the row.
            private set
            {
                _LineRow = value;
                RaisePropertyChanged("LineTag");
                RaisePropertyChanged("LineId");
            }
        }
        
        public string LineTag
        {
            get
            {
                // A missing or null Tag gives an empty string, while a non-string value gives null
                // through the as cast.
                if (LineRow.Properties.ContainsKey("Tag") &&
                    LineRow.Properties["Tag"] != null)
                {
                    return LineRow.Properties["Tag"] as string;
                }
                return string.Empty;
            }
        }
        
        public ICollectionView PartCollection
        {
            get
            {
                // Built once, on the first read that finds parts, and reused after that.
                if (_PartCollection == null && SearchedPartList.Count > 0)
                {
                    _PartCollection = new ListCollectionView(SearchedPartList);

                    _PartCollection.Filter = (o) =>
                    {
                        bool bReallyMatched = false;
                        return bReallyMatched;
                    };
                }
                return _PartCollection;
            }
        }

        public ObservableCollection<PartInfoViewModel> SearchedPartList
        {
            get
            {
                // A new list is built on every read. Inline parts keep their order and later
                // duplicates by PartTag are dropped, then the start part goes first and the end
                // part last. For inline parts A, B, A with start S and end E, the result is S, A,
                // B, E.
                ObservableCollection<PartInfoViewModel> searchedPartModelList = new ObservableCollection<PartInfoViewModel>();
                PnIdModelerContext Context = PnIdModelerContext.getPnIdModelerContext();

                if (Context == null)
                {
                    return null;
                }

                // Assumes SelectedProject is set whenever a context exists.
                PnIDKey pnidKey = new PnIDKey(Context.SelectedProject.Id, this.DrawingId, this.LineId);
                if (Context.getInlinePartList(pnidKey) != null)
                {
                    foreach (PartInfoViewModel partInfoViewModel in Context.getInlinePartList(pnidKey))
                    {
                        bool isExist = false;
                        foreach (PartInfoViewModel exportedPartInfoViewModel in searchedPartModelList)
                        {
                            if (partInfoViewModel.PartTag == exportedPartInfoViewModel.PartTag)
                            {
                                isExist = true;
                                break;
                            }
                        }
                        if (!isExist) searchedPartModelList.Add(partInfoViewModel);

                    }
                }
                if (Context.getStartPart(pnidKey) != null)
                {
                    searchedPartModelList.Insert(0, Context.getStartPart(pnidKey));
                }
                if (Context.getEndPart(pnidKey) != null)
                {
                    searchedPartModelList.Add(Context.getEndPart(pnidKey));
                }

                return searchedPartModelList;
            }
        }
        
        // ==       
        public static bool operator ==(LineInfoViewModel obj1, LineInfoViewModel obj2)
        {
            // object.Equals handles nulls: two nulls are equal, a single null is not, and
            // otherwise the overridden Equals decides.
            return object.Equals(obj1, obj2);
        }
        // !==       
        public static bool operator !=(LineInfoViewModel obj1, LineInfoViewModel obj2)
        {
            return !object.Equals(obj1, obj2);
        }

        public override bool Equals(object obj)
        {
            var castedObj = obj as LineInfoViewModel;
            if (castedObj == null)
            {
                return false;
            }            
            // Only LineId is compared, so lines with the same id from different drawings count as
            // equal.
            return castedObj.LineId ==this.LineId;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public string Service
        {
            get
            {
                if (LineRow.Properties.ContainsKey("Service") &&
                    LineRow.Properties["Service"] != null)
                {
                    return LineRow.Properties["Service"] as string;
                }
                return string.Empty;
            }
        }

        public int ProgressByAngle
        {
            get
            {
                // Rounds to the nearest whole degree. For example, 0.25 gives 90.5, truncated to
                // 90, and 0.999 gives 360.14, which becomes 360.
                return (int)(Progress * 360 + 0.5);
            }
        }

        public double Progress
        {
            get
            {
                // No context or no cached part list gives 0, and a line with no inline parts
                // counts as complete, 1.
                PnIdModelerContext Context = PnIdModelerContext.getPnIdModelerContext();
                if (Context == null)
                {
                    return 0;
                }

                PnIDKey pnidKey = new PnIDKey(Context.SelectedProject.Id, this.DrawingId, this.LineId);
                ObservableCollection<PartInfoViewModel> inlinePartList = Context.getInlinePartList(pnidKey);
                if (inlinePartList == null)
                {
                    return 0;
                }
                int PartCnt = inlinePartList.Count;
                if (PartCnt == 0)
                {
                    return 1;
                }

                double CompletedPartCount = 0;
                LineInfoViewModel saveSelectedLine = Context.SelectedLineInfo;
                // The shared selection points at this line while part progress is read and is
                // restored in finally, so the caller's selection is unchanged afterwards. If a
                // part throws, the loop stops and the sum so far is divided by the count as
                // reduced so far.
                Context.SelectedLineInfo = this;
                try
                {
                    foreach (PartInfoViewModel partInfoViewModel in inlinePartList)
                    {
                        // Parts from a different line group leave both the sum and the count, and
                        // if all of them leave, the line counts as complete. For example, 4 parts
                        // with one from another group and the rest at 1, 0.5 and 0 give 1.5 / 3 =
                        // 0.5.
                        if (partInfoViewModel.IsDiffLineGroup)
                        {
                            PartCnt--;
                            continue;
                        }
                        CompletedPartCount += partInfoViewModel.Progress;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Context.SelectedLineInfo = saveSelectedLine;
                }
                if (PartCnt == 0)
                {
                    return 1;
                }
                return CompletedPartCount / PartCnt;
            }
        }

        /// <summary>
        /// Only ProgressByAngle is announced; bindings to Progress get no notice from here.
        /// </summary>
        public void RaiseLineProgressChange()
        {
            RaisePropertyChanged("ProgressByAngle");
        }

        public string DrawingId
        {
            get
            {
                return _DrawingId;
            }
        }

        public string LineId
        {
            get
            {
                // LineRow must be non-null, since LineId, LineTag and Service read it directly.
                return LineRow.Id;
            }
        }

        #endregion

        #region INotifyPropertyChanged Interface

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// The drawing id is fixed at construction and, with LineId, forms the context key for this
        /// line's parts.
        /// </summary>
        public LineInfoViewModel(string drawingId, Row lineRow)
        {
            _DrawingId = drawingId;
            LineRow = lineRow;
        }

        public void InvalidateView()
        {
            RaiseLineProgressChange();
        }

        #region Private members

        private string _DrawingId;

        #endregion
    }
}
