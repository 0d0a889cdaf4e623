/*
 * Progress view model that advances ProgressValue in two step sizes and exposes status texts. Each
 * set raises PropertyChanged so that a bound bar and its labels update.
 */
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    class P360OpenProject_ProgressViewModel : P360OpenProjectViewModel
    {
        public double MajorIncrement { get; set; }
        public double MinorIncrement { get; set; }

        public double PercentageAvailableForMajorIncrements { get; set; }
        public double PercentageAvailableForMinorIncrements { get; set; }

        public void MajorProgress()
        {
            ProgressValue = (ProgressValue + MajorIncrement);
        }
        public void MinorProgress()
        {
            ProgressValue = ProgressValue + MinorIncrement;
        }

        private double _ProgressValue;

        public double ProgressValue
        {
            get => _ProgressValue;
            // The setter raises PropertyChanged on every assignment, even when the value is
            // unchanged.
            set
            {
                _ProgressValue = value;
                RaisePropertyChanged(nameof(ProgressValue));
            }
        }

        private string _ProgressText;

        public string ProgressText
        {
            get => _ProgressText;
            set
            {
                _ProgressText = value;
                RaisePropertyChanged(nameof(ProgressText));
            }
        }

        private string _MainText;

        public string MainText
        {
            get => _MainText;
            set
            {
                _MainText = value;
                RaisePropertyChanged(nameof(MainText));
            }
        }

        /// <summary>
        /// Only raises PropertyChanged with the method's name; observers of that name carry out the
        /// screen change.
        /// </summary>
        public override void MoveToNextScreen(object obj)
        {
            RaisePropertyChanged(nameof(MoveToNextScreen));
        }
        public override void HelpInvoked(object obj)
        {
            RaisePropertyChanged(nameof(HelpInvoked));
        }

        /// <summary>
        /// Half of the bar is budgeted to major steps: 50 / 5.0 gives a MajorIncrement of 10, so
        /// five MajorProgress calls reach 50. Fifty MinorProgress calls of 1 fill the other 50 and
        /// reach 100. Neither method clamps, so extra calls push past these shares.
        /// </summary>
        public P360OpenProject_ProgressViewModel() : base()
        {
            ProgressText = "";
            ProgressValue = 0;
            PercentageAvailableForMajorIncrements = 50;
            MajorIncrement = PercentageAvailableForMajorIncrements / 5.0;
            PercentageAvailableForMinorIncrements = 50;
            MinorIncrement = 1;
        }


    }
}
