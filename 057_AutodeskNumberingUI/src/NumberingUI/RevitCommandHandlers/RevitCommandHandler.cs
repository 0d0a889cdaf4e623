/*
 * Overrides a built-in Revit command with subclass code: Register finds the command by its id
 * string, binds it, sends Executed to ExecuteCommand, and enables it only with an active document
 * and CanExecuteCommand true. Unregister removes the binding only if Register succeeded.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace NumberingUI.RevitCommandHandlers;

public abstract class RevitCommandHandler
{
	private RevitCommandId m_revitCommand;

	private string m_cmdId;

	public RevitCommandHandler(string cmdId)
	{
		m_cmdId = cmdId;
	}

	protected abstract void ExecuteCommand(UIApplication uiApp);

	public void Register(UIControlledApplication application)
	{
		m_revitCommand = RevitCommandId.LookupCommandId(m_cmdId);
		if (m_revitCommand == null)
		{
			return;
		}
		AddInCommandBinding addInCommandBinding = null;
		try
		{
			addInCommandBinding = application.CreateAddInCommandBinding(m_revitCommand);
		}
		catch
		{
			addInCommandBinding = null;
		}
		if (addInCommandBinding != null)
		{
			addInCommandBinding.Executed += delegate(object s, ExecutedEventArgs e)
			{
				if (s is UIApplication uiApp)
				{
					ExecuteCommand(uiApp);
				}
			};
			addInCommandBinding.CanExecute += delegate(object s, CanExecuteEventArgs e)
			{
				e.CanExecute = s is UIApplication { ActiveUIDocument: not null } uiApp && CanExecuteCommand(uiApp);
			};
		}
		else
		{
			// Clearing the id when binding failed makes Unregister skip removal of a binding that
			// was never created.
			m_revitCommand = null;
		}
	}

	public void Unregister(UIControlledApplication application)
	{
		if (m_revitCommand != null)
		{
			application.RemoveAddInCommandBinding(m_revitCommand);
		}
	}

	/// <summary>
	/// Subclasses override this to disable the command.
	/// </summary>
	protected virtual bool CanExecuteCommand(UIApplication uiApp)
	{
		return true;
	}
}
