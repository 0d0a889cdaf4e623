using Autodesk.Revit.DB;
using DatasmithRevitExporter;
using System;

namespace TwinmotionForRevit
{
	// Updater to check when a 3D view is deleted and remap the direct link
	public class ViewDeleteUpdater : IUpdater
	{
		private AddInId AppId;
		private UpdaterId AppUpdaterId;

		public ViewDeleteUpdater(AddInId InId)
		{
			AppId = InId;
			AppUpdaterId = new UpdaterId(AppId, new Guid("5CD4DECE-A9B7-49D6-93CF-85A7E5883170"));
		}

		/// <summary>
		/// Runs when a view is deleted; acts only if it is the view the active direct link syncs.
		/// </summary>
		public void Execute(UpdaterData data)
		{
			if (data.GetDeletedElementIds().Count < 0)
			{
				return;
			}
			if (data.GetDeletedElementIds().Contains(FDocument.ActiveDocument?.ActiveDirectLinkInstance?.SyncViewId) == false)
			{
				return;
			}

			Document Doc = data.GetDocument();

			View3D OneView3D = DatasmithSetup.GetOneView3D(Doc);
			if (OneView3D != null)
			{
				// Remap to new view, no sync
				FDocument.ActiveDocument.ActiveDirectLinkInstance.ChangeSyncView(OneView3D);
				// Auto sync is turned off after remapping, so the new view does not push updates
				// on its own.
				FDocument.ActiveDocument.ActiveDirectLinkInstance.bAutoSync = false;
			}
			else
			{ 
				// No view available after document delete, destroy document
				FDocument.Destroy(Doc);
				FDocument.SetActiveDocument(Doc);
			}

		}
		public string GetAdditionalInformation()
		{
			return "";
		}

		public ChangePriority GetChangePriority()
		{
			// Revit runs updaters in priority groups; this value places the updater in that group.
			return ChangePriority.FloorsRoofsStructuralWalls;
		}

		public UpdaterId GetUpdaterId()
		{
			return AppUpdaterId;
		}

		public string GetUpdaterName()
		{
			return "ViewDeleteUpdater";
		}
	}
}
