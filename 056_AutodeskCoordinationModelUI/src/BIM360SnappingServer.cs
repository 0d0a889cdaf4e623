/*
 * Offers Revit's snapping service snap candidates taken from coordination-model elements.
 * FindSnaps answers only requests that include RevitSnappers2. It gathers the coordination-model
 * elements visible in the requested view and skips any DirectShape whose view bounding box,
 * widened by a tolerance, does not contain the input point. For each remaining element it asks
 * BIM360ExternalDataTypeServer for segment and point snaps. UseNWCEPickForSnapPoints decides
 * whether AddObjectSnaps gets the raw view point or a Y-flipped page point, which may also be
 * adjusted for mirroring.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.UI;
using Autodesk.CoordinationModelDB;

namespace Autodesk.CoordinationModelUI
{
  class BIM360SnappingServer : ISnappingServer
  {
    /// <summary>
    /// Fixed server identifier returned by GetServerId, which the snapping service uses to tell
    /// this server apart from others.
    /// </summary>
    private Guid _serverId = new Guid("D5A6F62A-8BB4-4D2D-BF0F-60D1FBA7B2B2");

    public void FindSnaps(SnappingServiceData snappingServiceData)
    {
      // We support SnappingServices.RevitSnappers2 only.
      SnappingServers supportedServers = snappingServiceData.SnappingServers;
      // SnappingServers is a flag set, so a request that lacks RevitSnappers2 gets nothing from
      // this server even when other flags are present.
      if (!supportedServers.HasFlag(SnappingServers.RevitSnappers2))
      {
        return;
      }

      View mySnapView2d = snappingServiceData.DBView;
      Document myDb = mySnapView2d.Document;
      if (mySnapView2d == null || myDb == null)
      {
        return;
      }

      // Only elements of the coordination-model category visible in this view are collected; the
      // HashSet drops repeated ids so each element is handled once.
      IList<ElementId> allEids = new FilteredElementCollector(myDb, mySnapView2d.Id).OfCategory(BuiltInCategory.OST_Coordination_Model).ToElementIds();
      ISet<ElementId> uniqueEids = new HashSet<ElementId>(allEids);
      // With no such element there is nothing to snap to, so the request ends before any point
      // conversion.
      if (uniqueEids.Count <= 0)
      {
        return;
      }

      // Margin added to every side of the bounding box before the containment test, compared
      // directly with InPoint coordinates.
      double tol = 50;
      XYZ myPoint2d = snappingServiceData.InPoint;
      // Chooses how the point reaches AddObjectSnaps: the raw view point in this branch, or a
      // converted page point in the else branch.
      if (!BIM360ExternalDataTypeServer.UseNWCEPickForSnapPoints())
      {
        foreach (ElementId eid in uniqueEids)
        {
          DirectShape directShape = myDb.GetElement(eid) as DirectShape;
          if (directShape == null)
          {
            continue;
          }

          BoundingBoxXYZ bbox = directShape.get_BoundingBox(mySnapView2d);
          if (bbox == null)
          {
            continue;
          }

          // This is a cheap XY-only rejection that ignores Z: with Min.X 10 and tol 50, a point at
          // X -30 passes because -40 is not greater than -30, while X -45 is skipped.
          if ((bbox.Min.X - tol > myPoint2d.X) || (bbox.Min.Y - tol > myPoint2d.Y) ||
              (bbox.Max.X + tol < myPoint2d.X) || (bbox.Max.Y + tol < myPoint2d.Y))
          {
            continue;
          }

          List<XYZ> segmentPoints = new List<XYZ>();
          List<XYZ> snapPoints = new List<XYZ>();
          // AddObjectSnaps fills both lists by ref for this one element only.
          BIM360ExternalDataTypeServer myBIM360EDTS = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
          myBIM360EDTS.AddObjectSnaps(myDb, mySnapView2d, eid, myPoint2d, ref segmentPoints, ref snapPoints);

          // Segment points are submitted as bounded lines and the others as point snaps, each
          // tagged with the element id; empty lists are not submitted.
          if (segmentPoints.Count > 0)
          {
            snappingServiceData.AddBoundedLineSnaps(segmentPoints, false, eid);
          }
          if (snapPoints.Count > 0)
          {
            snappingServiceData.AddPointSnaps(snapPoints, eid);
          }
        }
      }
      else
      {
        // For some reason Revit provides the coordinate whith negative Y-value so we need to adapt it here
        XYZ localPageToasl = snappingServiceData.GetLocalToPage(myPoint2d);
        // Z is set to 0, so only the page XY reaches the snap search.
        localPageToasl = new XYZ(localPageToasl.X, -localPageToasl.Y, 0);
        foreach (ElementId eid in uniqueEids)
        {
          DirectShape directShape = myDb.GetElement(eid) as DirectShape;
          if (directShape == null)
          {
            continue;
          }

          BoundingBoxXYZ bbox = directShape.get_BoundingBox(mySnapView2d);
          if (bbox == null)
          {
            continue;
          }

          // Same tolerance test as the other branch, still made against the untransformed InPoint
          // rather than the page point.
          if ((bbox.Min.X - tol > myPoint2d.X) || (bbox.Min.Y - tol > myPoint2d.Y) ||
              (bbox.Max.X + tol < myPoint2d.X) || (bbox.Max.Y + tol < myPoint2d.Y))
          {
            continue;
          }

          // Starts from the shared page point and is replaced only when the element reports a
          // mirroring adjustment.
          XYZ modifiedLocalPageToasl = localPageToasl;
          XYZ adjustedPoint = new XYZ();
          BIM360ExternalDataTypeServer myBIM360EDTS = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
          // When AdjustLocalPointForMirroring returns true, adjustedPoint is converted to page
          // space and given the same Y flip, so both cases reach AddObjectSnaps in one convention.
          if (myBIM360EDTS.AdjustLocalPointForMirroring(myDb, mySnapView2d, eid, myPoint2d, ref adjustedPoint))
          {
            modifiedLocalPageToasl = snappingServiceData.GetLocalToPage(adjustedPoint);
            modifiedLocalPageToasl = new XYZ(modifiedLocalPageToasl.X, -modifiedLocalPageToasl.Y, 0);
          };

          List<XYZ> segmentPoints = new List<XYZ>();
          List<XYZ> snapPoints = new List<XYZ>();
          myBIM360EDTS.AddObjectSnaps(myDb, mySnapView2d, eid, modifiedLocalPageToasl, ref segmentPoints, ref snapPoints);

          if (segmentPoints.Count > 0)
          {
            snappingServiceData.AddBoundedLineSnaps(segmentPoints, false, eid);
          }
          if (snapPoints.Count > 0)
          {
            snappingServiceData.AddPointSnaps(snapPoints, eid);
          }
        }
      }
    }

    public string GetDescription()
    {
      return "BIM360SnappingServer";
    }

    public string GetName()
    {
      return "Snap implementation for entities from BIM360 models";
    }

    public Guid GetServerId()
    {
      return _serverId;
    }

    public ExternalServiceId GetServiceId()
    {
      // Binds this server to Revit's built-in snapping service; OnApplicationInitialized adds an
      // instance to that service.
      return ExternalServices.BuiltInExternalServices.SnappingService;
    }

    public string GetVendorId()
    {
      return "Autodesk";
    }
  }
}
