/*
 * Builds a tree of bindable menu items whose selection hands the chosen item to a callback. Each
 * PathMenuItem wraps its private Execute in a CommandViewModel, which calls back through the
 * onSelectMenu delegate unless the item was created as a root. Header and IsChecked raise
 * PropertyChanged so bound views refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace TwinmotionForRevit
{
	public class PathMenuItem : INotifyPropertyChanged
	{
		Action<PathMenuItem> m_onSelectMenu;
		readonly ICommand m_command;

		/// <summary>
		/// Leaves the command, SubMenuItems and callback null, so Command returns null for items
		/// built this way.
		/// </summary>
		public PathMenuItem()
		{

		}

		public PathMenuItem(string path, string header, Action<PathMenuItem> onSelectMenu, bool isRoot = false)
		{
			// isRoot becomes the command's skip flag, so invoking a root item's command does
			// nothing.
			m_command = new CommandViewModel(Execute, isRoot);
			Path = path;
			Header = header;
			SubMenuItems = new ObservableCollection<PathMenuItem>();
			m_onSelectMenu = onSelectMenu;
		}
		
		string m_header;
		public string Header
		{
			get { return m_header; }
			set
			{
				if (m_header == value)
				{
					return;
				}

				m_header = value;
				OnPropertyChanged("Header");
			}
		}

		bool m_isChecked;
		public bool IsChecked
		{
			get { return m_isChecked; }
			set
			{
				// Unlike Header, this raises PropertyChanged even when the value is unchanged.
				m_isChecked = value;
				OnPropertyChanged("IsChecked");
			}
		}

		public string Path { get; set; }

		public string FormattedPath
		{
			get
			{
				if (Path == "/")
				{
					return TwinmotionResource.LibraryPathPrefix + " /";
				}
				// Every occurrence of TMLibraryPrefix is removed before slashes are spaced, so a
				// Path of "a/b" with no prefix text yields the resource prefix followed by "a /
				// b".
				return TwinmotionResource.LibraryPathPrefix + Path.Replace(SubstitutionViewModel.TMLibraryPrefix, "").Replace("/", " / ");
			}
		}

		public ObservableCollection<PathMenuItem> SubMenuItems { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public ICommand Command
		{
			get
			{
				return m_command;
			}
		}

		void Execute()
		{
			m_onSelectMenu.Invoke(this);
		}
	}

	public class CommandViewModel : ICommand
	{
		readonly Action m_action;
		bool m_skipExecute = true;

		public CommandViewModel(Action action, bool skipExecute)
		{
			m_action = action;
			m_skipExecute = skipExecute;
		}

		public void Execute(object o)
		{
			if (!m_skipExecute)
			{
				m_action();
			}
		}

		public bool CanExecute(object o)
		{
			return true;
		}

		/// <summary>
		/// Handlers are discarded, so views never re-query CanExecute, which always returns true.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add { }
			remove { }
		}

		public bool SkipExecute
		{
			get { return m_skipExecute; }
		}
	}
}
