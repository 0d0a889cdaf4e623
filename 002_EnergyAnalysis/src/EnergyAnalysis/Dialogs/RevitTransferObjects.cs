/*
 * Wraps Revit building operating schedules in objects the calendar dialog can show and edit.
 * DaySchedule exposes a 24-hour day schedule by name and hourly value and derives a display color
 * from those values. YearSchedule reads and writes which day schedule applies on each date. Both
 * wrappers hold only the document and the wrapped Revit element and pass every read and write
 * straight through to it.
 */
using EnergyAnalysis.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace EnergyAnalysis.Dialogs
{
	public class RevitTransferObjects
	{
		public const int YEAR = 2023;

		public ObservableCollection<DaySchedule> DaySchedules;
		public ObservableCollection<YearSchedule> YearSchedules;
		public YearSchedule SelectedYearSchedule;
		public class DaySchedule : INotifyPropertyChanged
		{
			private readonly Autodesk.Revit.DB.Document doc;
			public readonly Autodesk.Revit.DB.Analysis.BuildingOperatingDaySchedule revitDaySchedule;
			public event PropertyChangedEventHandler PropertyChanged;
			public const int Length = 24;
			public DaySchedule(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Analysis.BuildingOperatingDaySchedule revitDaySchedule)
			{
				if (doc == null) throw new ArgumentNullException(nameof(doc));
				if (revitDaySchedule == null) throw new ArgumentNullException(nameof(revitDaySchedule));
				this.revitDaySchedule = revitDaySchedule;
				this.doc = doc;
			}
			public String Name
			{
				get { return revitDaySchedule.ScheduleName; }
				set { revitDaySchedule.ScheduleName = value; }
			}
			/// <summary>
			/// Hour index 0–23 is passed straight to Revit; setting a value notifies Color and
			/// BrushColor, because both are derived from the hourly values.
			/// </summary>
			public double this[int hour]
			{
				get { return revitDaySchedule.GetValueForHour(hour); }
				set
				{
					revitDaySchedule.SetValueForHour(hour, value);
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Color)));
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BrushColor)));
				}
			}
			/// <summary>
			/// Creates a new Revit day schedule in the same document and copies all 24 hourly
			/// values into it.
			/// </summary>
			public DaySchedule CopyWithName(string name)
			{
				var newSched = Autodesk.Revit.DB.Analysis.BuildingOperatingDaySchedule.Create(doc, name);
				for (int i = 0; i < DaySchedule.Length; i++)
					newSched.SetValueForHour(i, this[i]);
				return new DaySchedule(doc, newSched);
			}
			public bool InUse { get; set; }
			public override string ToString()
			{
				return Name;
			}
			/// <summary>
			/// Hour distance that wraps past midnight in one direction: center 0 and hour 23 give
			/// min(23, 1) = 1.
			/// </summary>
			static double HourDist(double center, double actual)
			{
				return Math.Min(Math.Abs(center - actual), Math.Abs(center - actual + 24));
			}
			/// <summary>
			/// Triangular weight, 1 at the center and falling to 0 at 8 hours away; e.g. 4 hours
			/// off gives 0.5.
			/// </summary>
			static double IntensityPick(double center, double actual)
			{
				return Math.Max(1 - HourDist(center, actual) / 8, 0);
			}


			/// <summary>
			/// Maps channel levels 0–1 to 167–255, keeping colors light.
			/// </summary>
			static byte ContrastPick(double actual)
			{
				return (byte)(167 + (int)(88 * actual));
			}

			/// <summary>
			/// Weights each hour's value by three bands centered at hour 0 (blue), 8 (green) and 16
			/// (red). Each band's weights sum to 8 over the 24 hours, so dividing by 8 gives a
			/// weighted average. All hours at 1 yield 255 per channel, and all at 0 yield 167.
			/// </summary>
			public Color Color
			{
				get
				{
					double r = 0, g = 0, b = 0;
					for (int i = 0; i < DaySchedule.Length; i++)
					{
						double bluei = IntensityPick(0, i);
						double greeni = IntensityPick(8, i);
						double redi = IntensityPick(16, i);

						r += this[i] * redi;
						g += this[i] * greeni;
						b += this[i] * bluei;

					}
					r /= 8; g /= 8; b /= 8;

					return Color.FromArgb(255, ContrastPick(r), ContrastPick(g), ContrastPick(b));
				}
			}
			/// <summary>
			/// Builds a new brush on each read.
			/// </summary>
			public Brush BrushColor
			{
				get
				{
					return new SolidColorBrush(Color);
				}
			}

		}
		public class YearSchedule
		{
			private readonly Autodesk.Revit.DB.Document doc;
			public readonly Autodesk.Revit.DB.Analysis.BuildingOperatingYearSchedule revitYearSchedule;
			public YearSchedule(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Analysis.BuildingOperatingYearSchedule revitYearSchedule)
			{
				if (doc == null) throw new ArgumentNullException(nameof(doc));
				if (revitYearSchedule == null) throw new ArgumentNullException(nameof(revitYearSchedule));
				this.revitYearSchedule = revitYearSchedule;
				this.doc = doc;
			}
			public String Name
			{
				get { return revitYearSchedule.ScheduleName; }
				set { revitYearSchedule.ScheduleName = value; }
			}
			/// <summary>
			/// Relabels the date as UTC without shifting its value before handing it to Revit.
			/// </summary>
			public void SetDay(DateTime dt, Autodesk.Revit.DB.Analysis.BuildingOperatingDaySchedule ds)
			{
				if (dt == null) throw new ArgumentNullException(nameof(dt));
				if (ds == null) throw new ArgumentNullException(nameof(ds));
				revitYearSchedule.SetScheduleForDay(DateTime.SpecifyKind(dt, DateTimeKind.Utc), ds);
			}
			/// <summary>
			/// Wraps the Revit day schedule in a new DaySchedule on every call, so equal days give
			/// distinct objects.
			/// </summary>
			public DaySchedule GetDay(DateTime dt)
			{

				return new DaySchedule(doc, revitYearSchedule.GetScheduleForDay(DateTime.SpecifyKind(dt, DateTimeKind.Utc)));
			}
			public override string ToString()
			{
				return Name;
			}
		}

	}
}
