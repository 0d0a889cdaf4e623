/*
 * Holds the cache-settings state that the dialogs bind to and raises PropertyChanged from most
 * setters. SetUIProperties derives free space, the formatted strings and the space range from the
 * total and used bytes. It calls the storage-change callback only when the range's percent bound
 * changes. Refresh and the submit commands delegate to the PacSettingsModel, which
 * SetPacSettingsModel must supply first, or those calls throw NullReferenceException.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RevitAccelerator.UI.EventsHandling.UIModels;
using RevitAccelerator.UI.Helpers;
using RevitAccelerator.UI.Properties;
using RevitAccelerator.UI.Utils;
using RevitAccelerator.UiInterop.Events.Core;

namespace RevitAccelerator.UI.ViewModels
{
    public class AcceleratorSettingsViewModel : INotifyPropertyChanged
    {
        private string _rootCachePath;

        private int _diskCacheLimitGB;

        private int _actualCacheLimitGB;

        private int _diskCacheLimitDefaultConfigGB;

        private long _totalStorageAvailableBytes;

        private long _usedSpaceBytes;

        private long _freeSpaceBytes;

        private string _formattedUsedSpace;

        private string _formattedFreeSpace;

        /// <summary>
        /// This stays null until the first SetUIProperties call, which forces the first range
        /// assignment and callback.
        /// </summary>
        private TakenSpaceRange _prevLocatedCacheSpaceRange;

        private PacSettingsModel _pacSettingsModel;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both callbacks are optional; a null value means no message is shown.
        /// </summary>
        public Action<TakenSpaceRange> OnShowStorageChangesMessage { get; set; }

        public Action<SetDiskCacheLimitUpdateResult> OnShowCacheLimitUpdatedMessage { get; set; }

        public string RootCachePath
        {
            get => _rootCachePath;
            set
            {
                _rootCachePath = value;
                OnPropertyChanged();
            }
        }

        public int DiskCacheLimitGB
        {
            get => _diskCacheLimitGB;
            set
            {
                _diskCacheLimitGB = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// This setter and the default-config setter raise no PropertyChanged, so bindings to them
        /// don't refresh on assignment.
        /// </summary>
        public int ActualDiskCacheLimitGB
        {
            get => _actualCacheLimitGB;
            set => _actualCacheLimitGB = value;
        }

        public int DiskCacheLimitDefaultConfigGB
        {
            get => _diskCacheLimitDefaultConfigGB;
            set => _diskCacheLimitDefaultConfigGB = value;
        }

        public long TotalStorageAvailableBytes
        {
            get => _totalStorageAvailableBytes;
            set
            {
                _totalStorageAvailableBytes = value;
                OnPropertyChanged();
            }
        }

        public long UsedSpaceBytes
        {
            get => _usedSpaceBytes;
            set
            {
                _usedSpaceBytes = value;
                OnPropertyChanged();
            }
        }

        public long FreeSpaceBytes
        {
            get => _freeSpaceBytes;
            set
            {
                // Negative results clamp to zero. For example, a total of 100 and used space of
                // 120 give -20, which is stored as 0.
                _freeSpaceBytes = value > 0 ? value : 0;
                OnPropertyChanged();
            }
        }

        public string FormattedFreeSpace
        {
            get => _formattedFreeSpace;
            set
            {
                _formattedFreeSpace = value;
                OnPropertyChanged();
            }
        }

        public string FormattedUsedSpace
        {
            get => _formattedUsedSpace;
            set
            {
                _formattedUsedSpace = value;
                OnPropertyChanged();
            }
        }

        public TakenSpaceRange LocatedCacheSpaceRange
        {
            get => _prevLocatedCacheSpaceRange;
            set
            {
                _prevLocatedCacheSpaceRange = value;
                OnPropertyChanged();
            }
        }

        public virtual void SetUIProperties()
        {
            FreeSpaceBytes = TotalStorageAvailableBytes - UsedSpaceBytes;
            FormattedUsedSpace = CommonUtils.HumanizeBytes(UsedSpaceBytes);
            FormattedFreeSpace = CommonUtils.HumanizeBytes(FreeSpaceBytes);
            TakenSpaceRange spaceRange = TakenSpaceRange.SelectLocatedCacheSpaceRange(UsedSpaceBytes, TotalStorageAvailableBytes);
            // Only the percent bound is compared, so a new range object in the same bucket doesn't
            // repeat the message.
            if (_prevLocatedCacheSpaceRange == null 
                || _prevLocatedCacheSpaceRange.PercentBound != spaceRange.PercentBound)
            {
                LocatedCacheSpaceRange = spaceRange;
                OnShowStorageChangesMessage?.Invoke(spaceRange);
            }
        }

        public virtual void SetPacSettingsModel(PacSettingsModel pacSettingsModel)
        {
            _pacSettingsModel = pacSettingsModel;
        }

        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public virtual void HandleCacheLimitChanged(SetDiskCacheLimitUpdateResult result)
        {
            OnShowCacheLimitUpdatedMessage?.Invoke(result);
        }

        public void Refresh()
        {
            _pacSettingsModel.RequestDataFromCore();
        }

        public void SubmitNewCacheLimit(int cacheSizeLimitGB)
        {
            _pacSettingsModel.SubmitNewCacheLimit(cacheSizeLimitGB);
        }

        public void SubmitDefaultCacheLimit()
        {
            _pacSettingsModel.SubmitDefaultCacheLimit();
        }

        public void ResetDiskCacheLimitToActual()
        {
            // Copies the actual limit back into the editable limit without going through the
            // setter, then notifies bindings under the property's name.
            _diskCacheLimitGB = _actualCacheLimitGB;
            OnPropertyChanged(nameof(DiskCacheLimitGB));
        }
    }
}
