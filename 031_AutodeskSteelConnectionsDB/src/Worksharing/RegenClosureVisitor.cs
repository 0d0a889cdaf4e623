using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.SteelConnectionsDB.Utils;

namespace Autodesk.SteelConnectionsDB.Worksharing
{
	/// <summary>
	/// Closure visitor
	/// This class is part of the regen cascade.
	/// Normally, this class will do nothing except for adding the actual items in the regen set.
	/// 
	/// The class will add related items to the regen set depending on the provided flag (the reason for the regen). Upon visit of each of the
	/// items in regen set, if the objects is DRIVEN then the method will update the regen flag and add to the regen set related items.
	/// </summary>
	class RegenClosureVisitor : VisitorBase
	{
		/// <summary>
		/// Document used to resolve dependencies and the link for connected-object lookups.
		/// </summary>
		private SteelAttDocument _att;

		// The reason for the fake regen session
		private RegenInfo.eRegenReason _regenReason;

		// The reason for the real regen session
		private RegenInfo _regenInfo;

		/// <summary>
		/// Receives every item queued by this visitor, keyed by unique id, with the combined reason
		/// for the next pass. It is shared with the caller and changed in place.
		/// </summary>
		private Dictionary<System.Guid, RegenInfo.eRegenReason> _newItems2Process; // The new items that will be added to regen session
		private HashSet<System.Guid> _supportItems;

		/// <summary>
		/// A null support set passed to the constructor turns off every support-building branch.
		/// The regen reasons are still ORed into the session when it is off.
		/// </summary>
		private bool ShouldBuildSupport
		{
			get { return _supportItems != null; }
		}

		public RegenClosureVisitor(SteelAttDocument att, RegenInfo.eRegenReason rr, RegenInfo regenInfo, Dictionary<System.Guid, RegenInfo.eRegenReason> newItems2Process, HashSet<System.Guid> supportItems)
		{
			_att = att;

			_regenReason = rr;

			_regenInfo = regenInfo;

			_newItems2Process = newItems2Process;

			_supportItems = supportItems;
		}

		// The part where the connection object involved in a regen session, depending on the type of the regen,
		// sets the flags / add items for the next regen pass
		public override void visit_AutoConstructionObject(AutoConstructionObject obj)
		{
			if( null == obj )
				{   SCAssert.Assert(false, "Invalid fabrication object in regeneration"); return; }

			// Regen reason already super set, no need to analyze
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kErased) )
				return;

			// If the driving is erased, kill all those driven
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kErased) )
			{
				// Driven needs to get erased
				var allDriven = DependenciesUtils.GetAllDriven(obj, _att);
				foreach( var itemUID in allDriven )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kErased );

				// Driver needs to get notified
				var allDrivers = DependenciesUtils.GetAllDrivers(obj, _att);
				foreach( var itemUID in allDrivers )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kHardFeatureChanged );

				AddDriverJointAsErase(obj);

				// Widening the session reason here makes later visits in this session take the
				// early returns instead of propagating again.
				_regenInfo._reason |= RegenInfo.eRegenReason.kAll;
				return;
			}

			// If we're already set to hard change, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardChange) )
				return;

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardChange) )
			{
				// Driven needs to get erased
				var allDriven = DependenciesUtils.GetAllDriven(obj, _att);
				foreach( var itemUID in allDriven )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kErased );

				// Driver needs to get notified
				var allDrivers = DependenciesUtils.GetAllDrivers(obj, _att);
				foreach( var itemUID in allDrivers )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kHardFeatureChanged );

				AddDriverJointAsNotify(obj);

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kNotify | RegenInfo.eRegenReason.kSupport;
				return;
			}

			// If we are in 'notify' state, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kNotify) )
				return;
			
			// Notification needs to get issued, in THE regen. session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kNotify) )
			{
				AddDriverJointAsNotify(obj);

				// Add the support only once
				if( ShouldBuildSupport )
				{
					var allDriven = DependenciesUtils.GetAllDriven(obj, _att);
					foreach( var itemUID in allDriven )
						AddSupportItem( itemUID );

					// Driver needs support
					var allDrivers = DependenciesUtils.GetAllDrivers(obj, _att);
					foreach( var itemUID in allDrivers )
						AddSupportItem( itemUID );
				}

				_regenInfo._reason |= RegenInfo.eRegenReason.kNotify |
					RegenInfo.eRegenReason.kSupport;

				return;
			}
			
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kSupport) )
				return;

			// Support build is enabled for that regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kSupport) )
			{
				// Driven the weld / bolt..
				var allDriven = DependenciesUtils.GetAllDriven(obj, _att);
				foreach( var itemUID in allDriven )
					AddSupportItem( itemUID );

				// Schedule support..
				_regenInfo._reason |= RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We should never be here..
			SCAssert.Assert( false, "Unknown / unhandled regen reason" );
		}

		public override void visit_ExternalConElement(ExternalConElement obj)
		{
			if( null == obj )
			{   SCAssert.Assert(false, "Invalid fabrication object in regeneration"); return; }

			// Regen reason already super set, no need to analyze
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kErased) )
				return;

			// If the driving is erased, kill all those driven
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kErased) )
			{
				// Driven needs to get erased
				var allDriven = new HashSet<System.Guid>();
				// The set removes duplicate joint ids, so each joint is queued once per call.
				allDriven.UnionWith( DependenciesUtils.GetDrivenJoints( obj, false ) );
				foreach( var itemUID in allDriven )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kErased );

				// Driver needs to get notified
				AddDriverJointAsErase(obj);

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardFeatureChanged | RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kErased |
					RegenInfo.eRegenReason.kSupport;
				return;
			}

			// If we're already set to hard change, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardChange) )
				return;

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardChange) )
			{
				// Driven needs to get changed
				var allDriven = new HashSet<System.Guid>();
				allDriven.UnionWith( DependenciesUtils.GetDrivenJoints( obj, false ) );
				foreach( var itemUID in allDriven )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kHardChange );

				// Driver needs to get notified
				AddDriverJointAsNotify(obj);

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardFeatureChanged | RegenInfo.eRegenReason.kHardChange |
					RegenInfo.eRegenReason.kSupport;
				return;
			}

			// If we are in 'changed' state, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardFeatureChanged) )
				return;

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardFeatureChanged) )
			{
				AddDriverJointAsNotify(obj);

				// Support build enabled
				if( ShouldBuildSupport )
				{
					// Driven needs support
					var allDriven = new HashSet<System.Guid>();
					allDriven.UnionWith( DependenciesUtils.GetDrivenJoints( obj, false ) );
					foreach( var itemUID in allDriven )
						AddSupportItem( itemUID );
				}

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardFeatureChanged |
					RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kSupport) )
				return;
			
			// The external element has no dependents to support, so only the session flag is set.
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kSupport) )
			{
				_regenInfo._reason |= RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We should never be here..
			SCAssert.Assert( false, "Unknown / unhandled regen reason" );
		}

		public override void visit_AtomicElement(AtomicElement obj)
		{
			if( null == obj )
			{   SCAssert.Assert(false, "Invalid fabrication object in regeneration"); return; }

			// Regen reason already super set, no need to analyze
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kErased) )
				return;

			// If the driving is erased, kill all those driven
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kErased) )
			{
				// Driven needs to get erased
				var allDriven = new HashSet<System.Guid>();
				allDriven.UnionWith( DependenciesUtils.GetFeatures( obj, _att ) );
				allDriven.UnionWith( DependenciesUtils.GetDrivenJoints( obj, false ) );
				foreach( var itemUID in allDriven )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kErased );

				// Bolts and welds driven by an erased element are not erased themselves. They are
				// only queued for hard change, unlike its features and joints.
				var allDrivenForHardChange = new HashSet<System.Guid>();
				allDrivenForHardChange.UnionWith( DependenciesUtils.GetDrivenBolts( obj ) );
				allDrivenForHardChange.UnionWith( DependenciesUtils.GetDrivenWelds( obj ) );
				foreach( var itemUID in allDrivenForHardChange )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kHardChange );
					
				// Driver needs to get notified
				AddDriverJointAsErase(obj);

				_regenInfo._reason |= RegenInfo.eRegenReason.kAll;
				return;
			}

			// If we're already set to hard change, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardChange) )
				return;

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardChange) )
			{
				// Driven needs to get changed
				var allDriven = new HashSet<System.Guid>();
				allDriven.UnionWith( DependenciesUtils.GetFeatures( obj, _att ) );
				allDriven.UnionWith( DependenciesUtils.GetDrivenBolts( obj ) );
				allDriven.UnionWith( DependenciesUtils.GetDrivenJoints( obj, false ) );
				foreach( var itemUID in allDriven )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kHardChange );

				// Driver needs to get notified
				AddDriverJointAsNotify(obj);

				// On a hard change, welds are only queued as support, while features, bolts and
				// joints are hard-changed.
				if( ShouldBuildSupport )
				{
					var allDrivenForSupport = DependenciesUtils.GetDrivenWelds( obj );
					foreach( var itemUID in allDrivenForSupport )
						AddSupportItem( itemUID );
				}

				_regenInfo._reason |= RegenInfo.eRegenReason.kWeakFeatureChanged | RegenInfo.eRegenReason.kHardFeatureChanged | RegenInfo.eRegenReason.kHardChange |
					RegenInfo.eRegenReason.kNotify | RegenInfo.eRegenReason.kSupport;
				return;
			}

			// If we are in 'changed' state, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardFeatureChanged) )
				return;

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardFeatureChanged) )
			{
				// Driven needs to get changed
				var allDriven = new HashSet<System.Guid>();
				allDriven.UnionWith( DependenciesUtils.GetFeatures( obj, _att ) );
				allDriven.UnionWith( DependenciesUtils.GetDrivenBolts( obj ) );
				// The joints from the true variant are queued for hard change. The support branch
				// below removes them, so the same joint is not also queued as support.
				var drivenWeldJoints = DependenciesUtils.GetDrivenJoints( obj, true );
				allDriven.UnionWith( drivenWeldJoints );
				foreach( var itemUID in allDriven )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kHardChange );

				// Driver needs to get notified
				AddDriverJointAsNotify(obj);

				if( ShouldBuildSupport )
				{
					// Support goes only to joints that are not already hard-changed. For example,
					// driven joints {A, B, C} with true-variant joints {B} give support items {A,
					// C}.
					var drivenBoltJoints = DependenciesUtils.GetDrivenJoints( obj, false );
					var drivenBoltOnlyJoints = new HashSet<System.Guid>();
					drivenBoltOnlyJoints.UnionWith( drivenBoltJoints );
					drivenBoltOnlyJoints.ExceptWith( drivenWeldJoints );

					foreach( var itemUID in drivenBoltOnlyJoints )
						AddSupportItem( itemUID );

					var drivenWelds = DependenciesUtils.GetDrivenWelds( obj );
					foreach( var itemUID in drivenWelds )
						AddSupportItem( itemUID );
				}

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardFeatureChanged |
					RegenInfo.eRegenReason.kNotify | RegenInfo.eRegenReason.kSupport;
				return;
			}

			// If we are in 'changed' state, don't go any further
			SCAssert.Assert( 0 == (_regenInfo._reason & RegenInfo.eRegenReason.kWeakFeatureChanged), "We are wasting time here");
			// Weak feature change and notify are handled the same way here. The driver is
			// notified, and everything driven becomes support when support building is on.
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kWeakFeatureChanged) ||
				0 != (_regenReason & RegenInfo.eRegenReason.kNotify) )
			{
				// Driver needs to get notified
				AddDriverJointAsNotify(obj);

				// Support build enabled
				if( ShouldBuildSupport )
				{
					// Driven needs support
					var allDriven = new HashSet<System.Guid>();
					allDriven.UnionWith( DependenciesUtils.GetFeatures( obj, _att ) );
					allDriven.UnionWith( DependenciesUtils.GetDrivenBolts( obj ) );
					allDriven.UnionWith( DependenciesUtils.GetDrivenJoints( obj, false ) );
					allDriven.UnionWith( DependenciesUtils.GetDrivenWelds( obj ) );
					foreach( var itemUID in allDriven )
						AddSupportItem( itemUID );
				}

				_regenInfo._reason |= RegenInfo.eRegenReason.kWeakFeatureChanged | RegenInfo.eRegenReason.kNotify | RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kSupport) )
				return;
			
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kSupport) )
			{
				// On a support-only regen, only the features of the element become support. Bolts,
				// welds and joints are not added.
				var allFeat2Support = new HashSet<System.Guid>();
				allFeat2Support.UnionWith( DependenciesUtils.GetFeatures( obj, _att ) );

				foreach( var itemUID in allFeat2Support )
					AddSupportItem( itemUID );

				_regenInfo._reason |= RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We should never be here..
			SCAssert.Assert( false, "Unknown / unhandled regen reason" );
		}

		public override void visit_UserDefinedPoint(UserDefinedPoint obj)
		{
			if( null == obj )
			{   SCAssert.Assert(false, "Invalid fabrication object in regeneration"); return; }

			// Regen reason already super set, no need to analyze
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kErased) )
				return;

			// If the driving is erased, kill all those driven
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kErased) )
			{
				// Driven needs to get erased
				var allDriven = new HashSet<System.Guid>();
				allDriven.UnionWith( DependenciesUtils.GetDrivenJoints( obj, false ) );
				foreach( var itemUID in allDriven )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kErased );
					
				// Driver needs to get notified
				AddDriverJointAsErase(obj);

				_regenInfo._reason |= RegenInfo.eRegenReason.kAll;
				return;
			}

			// If we're already set to hard change, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardChange) )
				return;

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardChange) )
			{
				// Driven needs to get changed
				var allDriven = new HashSet<System.Guid>();
				allDriven.UnionWith( DependenciesUtils.GetDrivenJoints( obj, false ) );
				foreach( var itemUID in allDriven )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kHardChange );

				// Driver needs to get notified
				AddDriverJointAsNotify(obj);

				_regenInfo._reason |= RegenInfo.eRegenReason.kWeakFeatureChanged | RegenInfo.eRegenReason.kHardFeatureChanged | RegenInfo.eRegenReason.kHardChange |
					RegenInfo.eRegenReason.kNotify | RegenInfo.eRegenReason.kSupport;
				return;
			}

			// If we are in 'changed' state, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardFeatureChanged) )
				return;

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardFeatureChanged) )
			{
				// Driven needs to get changed
				var allDrivenHC = new HashSet<System.Guid>();
				// Kept in a variable so the support branch can subtract it from the full joint
				// list. Only these joints get kHardChange.
				var drivenWelded = DependenciesUtils.GetDrivenJoints( obj, true );
				allDrivenHC.UnionWith( drivenWelded ); 
				foreach( var itemUID in allDrivenHC )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kHardChange );

				// Driver needs to get notified
				AddDriverJointAsNotify(obj);

				if( ShouldBuildSupport )
				{
					// Bolted-only joints = all driven joints minus the welded set above. For
					// example, {A, B, C} minus {B} gives support for {A, C}.
					var allDrivenBolted = DependenciesUtils.GetDrivenJoints( obj, false );
					var allDrivenBolted2 = new HashSet<System.Guid>();
					allDrivenBolted2.UnionWith( allDrivenBolted );
					allDrivenBolted2.ExceptWith( drivenWelded );
					foreach( var itemUID in allDrivenBolted2 )
						AddSupportItem( itemUID );
				}

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardFeatureChanged | RegenInfo.eRegenReason.kNotify | RegenInfo.eRegenReason.kSupport;
				return;
			}

			// If we are in 'changed' state, don't go any further
			SCAssert.Assert( 0 == (_regenInfo._reason & RegenInfo.eRegenReason.kWeakFeatureChanged), "We are wasting time here");
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kWeakFeatureChanged) ||
				0 != (_regenReason & RegenInfo.eRegenReason.kNotify) )
			{
				// Driver needs to get notified
				AddDriverJointAsNotify(obj);

				// Support build enabled
				if( ShouldBuildSupport )
				{
					// Driven needs support
					var allDriven = new HashSet<System.Guid>();
					allDriven.UnionWith( DependenciesUtils.GetDrivenJoints( obj, false ) );
					foreach( var itemUID in allDriven )
						AddSupportItem( itemUID );
				}

				_regenInfo._reason |= RegenInfo.eRegenReason.kWeakFeatureChanged | RegenInfo.eRegenReason.kNotify | RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kSupport) )
				return;
			
			// A user point adds no support items. It only marks the session.
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kSupport) )
			{
				_regenInfo._reason |= RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We should never be here..
			SCAssert.Assert( false, "Unknown / unhandled regen reason" );
		}

		public override void visit_FoldedPlate(FoldedPlate obj)
		{
			// The fold relations are collected before the reason checks, so they are read even
			// when an early return follows.
			var allDrivenBolts = new HashSet<System.Guid>();
			var allfoldingPlates = obj.GetAllFoldRelations();
			// Keyed by the unique id of each fold relation. In spite of the variable name, these
			// are fold relations, not bolts.
			allDrivenBolts.UnionWith( allfoldingPlates.Select( x => x.GetUniqueId() ) );

			// Regen reason already super set, no need to analyze
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kErased) )
				return;

			// If the driving is erased, kill all those driven
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kErased) )
			{
				// Driven needs to get erased
				foreach( var itemUID in allDrivenBolts )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kErased );
			}
			else
			{
				// If we're already set to hard change, don't go any further
				if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardChange) )
					return;

				// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
				if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardChange) )
				{
					// Driven needs to get changed
					foreach( var itemUID in allDrivenBolts )
						AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kHardChange );
				}
				else
				{
					// If we are in 'changed' state, don't go any further
					if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardFeatureChanged) ||
						0 != (_regenInfo._reason & RegenInfo.eRegenReason.kWeakFeatureChanged) ||
						0 != (_regenInfo._reason & RegenInfo.eRegenReason.kNotify) )
						return;

					// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
					if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardFeatureChanged) ||
						0 != (_regenReason & RegenInfo.eRegenReason.kWeakFeatureChanged) ||
						0 != (_regenReason & RegenInfo.eRegenReason.kNotify) )
					{
						// Driven needs to get notified
						foreach( var itemUID in allDrivenBolts )
							AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kNotify );
					}
				}
			}

			//Visit also the basis plate.
			visit_Plate(obj);
		}

		/// <summary>
		/// A fold relation pushes the change up to the folded plate that owns it, with the same
		/// strength it received.
		/// </summary>
		public override void visit_PlateFoldRelation(Autodesk.AdvanceSteel.Modelling.PlateFoldRelation obj)
		{
			// Regen reason already super set, no need to analyze
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kErased) )
				return;

			// If the driving is erased, kill all those driven
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kErased) )
			{
				// Driven needs to get erased
				var myOwner = obj.FoldedPlateParent;
				AddNewlyChangedItem( myOwner.GetUniqueId(), RegenInfo.eRegenReason.kErased );

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kErased |
					RegenInfo.eRegenReason.kSupport;
				return;
			}

			// If we're already set to hard change, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardChange) )
				return;

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardChange) )
			{
				var myOwner = obj.FoldedPlateParent;
				AddNewlyChangedItem( myOwner.GetUniqueId(), RegenInfo.eRegenReason.kHardChange );

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kSupport;
				return;
			}

			// If we are in 'notify' state, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kNotify) )
				return;
			
			// Notification needs to get issued, in THE regen. session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kNotify) )
			{
				var myOwner = obj.FoldedPlateParent;
				AddNewlyChangedItem( myOwner.GetUniqueId(), RegenInfo.eRegenReason.kNotify );

				_regenInfo._reason |= RegenInfo.eRegenReason.kNotify | RegenInfo.eRegenReason.kSupport;
				return;
			}
			
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kSupport) )
				return;

			// Support build is enabled for that regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kSupport) )
			{
				_regenInfo._reason |= RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We should never be here..
			SCAssert.Assert( false, "Unknown / unhandled regen reason" );
		}

		public override void visit_ScrewBoltPattern(ScrewBoltPattern obj)
		{
			if( null == obj )
			{   SCAssert.Assert(false, "Invalid fabrication object in regeneration"); return; }

			// Regen reason already super set, no need to analyze
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kErased) )
				return;

			// If the driving is erased, kill all those driven
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kErased) )
			{
				// Driven needs to get erased
				var allDrivenWeld = HelperMethods.GetConnectedObjects(_att.RevitLink, obj);
				// Objects connected to an erased bolt pattern are queued only with
				// kWeakFeatureChanged. The bolt holes it drives are queued for erasure.
				foreach( var itemUID in allDrivenWeld )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kWeakFeatureChanged );

				var allDrivenBolts = DependenciesUtils.GetBoltHoles(obj, _att);
				foreach( var itemUID in allDrivenBolts )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kErased );

				// Driver needs to get notified
				AddDriverJointAsErase(obj);

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kErased |
					RegenInfo.eRegenReason.kSupport;
				return;
			}

			// If we're already set to hard change, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardChange) )
				return;

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardChange) )
			{
				// Driven needs to get changed
				var allDrivenLink = HelperMethods.GetConnectedObjects(_att.RevitLink, obj);
				// On a hard change the connected objects still get only a weak feature change,
				// while the holes get the hard change.
				foreach( var itemUID in allDrivenLink )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kWeakFeatureChanged );

				var allDrivenBolts = DependenciesUtils.GetBoltHoles(obj, _att);
				foreach( var itemUID in allDrivenBolts )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kHardChange );

				// Driver needs to get notified
				AddDriverJointAsNotify(obj);

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kSupport) )
				return;
			
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kSupport) )
			{
				_regenInfo._reason |= RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We should never be here..
			SCAssert.Assert( false, "Unknown / unhandled regen reason" );
		}

		public override void visit_WeldPattern(WeldPattern obj)
		{
			if( null == obj )
			{   SCAssert.Assert(false, "Invalid fabrication object in regeneration"); return; }

			// Regen reason already super set, no need to analyze
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kErased) )
				return;

			// If the driving is erased, kill all those driven
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kErased) )
			{
				// Objects connected to an erased weld pattern are only notified, not erased.
				var allDrivenLink = HelperMethods.GetConnectedObjects(_att.RevitLink, obj);
				foreach( var itemUID in allDrivenLink )
					AddNewlyChangedItem( itemUID, RegenInfo.eRegenReason.kNotify );

				// Driver needs to get notified
				AddDriverJointAsErase(obj);

				_regenInfo._reason |= RegenInfo.eRegenReason.kAll;
				return;
			}

			// If we're already set to hard change, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardChange) )
				return;

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kNotify) || 0 != (_regenReason & RegenInfo.eRegenReason.kHardChange) )
			{
				AddDriverJointAsNotify(obj);

				if( ShouldBuildSupport )
				{
					var allDrivenWeldsSupport = HelperMethods.GetConnectedObjects(_att.RevitLink, obj);
					foreach( var itemUID in allDrivenWeldsSupport )
						AddSupportItem( itemUID );
				}

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kNotify | RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kSupport) )
				return;
			
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kSupport) )
			{
				_regenInfo._reason |= RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We should never be here..
			SCAssert.Assert( false, "Unknown / unhandled regen reason" );
		}

		public override void visit_Connector(Connector obj)
		{
			if( null == obj )
			{   SCAssert.Assert(false, "Invalid fabrication object in regeneration"); return; }

			// Regen reason already super set, no need to analyze
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kErased) )
				return;

			// The driven-object count reported by the connector is expected to equal the number of
			// driven welds. The assert checks this, and only the welds are propagated.
			int numberOfDrivenJoints = obj.NumberOfDrivenConObj;
			IEnumerable<System.Guid> drivenWelds = DependenciesUtils.GetDrivenWelds( obj );
			SCAssert.Assert( numberOfDrivenJoints == drivenWelds.Count(), "Wrong assumption about connector driven" );

			// If the driving is erased, kill all those driven
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kErased) )
			{
				// The welds driven by an erased connector are only notified.
				foreach( var weld in drivenWelds )
					AddNewlyChangedItem( weld, RegenInfo.eRegenReason.kNotify );

				// Driver needs to get notified
				AddDriverJointAsErase( obj );

				_regenInfo._reason |= RegenInfo.eRegenReason.kAll;
				return;
			}

			// If we're already set to hard change, don't go any further
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardChange) )
				return;

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kNotify) || 0 != (_regenReason & RegenInfo.eRegenReason.kHardChange) )
			{
				AddDriverJointAsNotify(obj);

				if( ShouldBuildSupport )
				{
					// The weld list was read before the branches, so it is reused here without
					// asking for the dependencies again.
					foreach( var weld in drivenWelds )
						AddSupportItem( weld );
				}

				_regenInfo._reason |= RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kNotify | RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
			if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kSupport) )
				return;
			
			if( 0 != (_regenReason & RegenInfo.eRegenReason.kSupport) )
			{
				_regenInfo._reason |= RegenInfo.eRegenReason.kSupport;
				return;
			}

			// We should never be here..
			SCAssert.Assert( false, "Unknown / unhandled regen reason" );
		}

		public override void visit_ConnectionHoleFeature(ConnectionHoleFeature obj)
		{
			if( null == obj )
			{   SCAssert.Assert(false, "Invalid fabrication object in regeneration"); return; }

			// With no owner, the whole method records nothing and does not change the session
			// reason. It does not even reach the unhandled-reason assert.
			var parent = obj.GetOwner();
			if( null != parent )
			{
				// Regen reason already super set, no need to analyze
				if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kErased) )
					return;

				// If the driving is erased, kill all those driven
				if( 0 != (_regenReason & RegenInfo.eRegenReason.kErased) )
				{
					// Owner needs to get changed
					AddNewlyChangedItem( parent.GetUniqueId(), RegenInfo.eRegenReason.kWeakFeatureChanged );

					// Driver needs to get notified
					AddDriverJointAsErase(obj);

					_regenInfo._reason |= RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kNotify |
						RegenInfo.eRegenReason.kErased | RegenInfo.eRegenReason.kSupport;
					return;
				}

				// If we're already set to hard change, don't go any further
				if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardChange) )
					return;

				// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
				if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardChange) )
				{
					// Owner needs to get changed
					AddNewlyChangedItem( parent.GetUniqueId(), RegenInfo.eRegenReason.kWeakFeatureChanged );

					// Driver needs to get notified
					AddDriverJointAsNotify(obj);

					_regenInfo._reason |= RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kNotify |
						RegenInfo.eRegenReason.kSupport;
					return;
				}

				// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
				if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kSupport) )
					return;
				
				if( 0 != (_regenReason & RegenInfo.eRegenReason.kSupport) )
				{
					_regenInfo._reason |= RegenInfo.eRegenReason.kSupport;
					return;
				}

				// We should never be here..
				SCAssert.Assert( false, "Unknown / unhandled regen reason" );
			}
		}

		public override void visit_FeatureObject(FeatureObject obj)
		{
			if( null == obj )
			{   SCAssert.Assert(false, "Invalid fabrication object in regeneration"); return; }

			// With no owner, nothing is recorded for this feature and the session reason stays
			// unchanged.
			var parent = obj.GetOwner();
			if( null != parent )
			{
				// Regen reason already super set, no need to analyze
				if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kErased) )
					return;

				// If the driving is erased, kill all those driven
				if( 0 != (_regenReason & RegenInfo.eRegenReason.kErased) )
				{
					// Owner needs to get changed
					AddNewlyChangedItem( parent.GetUniqueId(), RegenInfo.eRegenReason.kHardFeatureChanged );

					// Driver needs to get notified
					AddDriverJointAsErase(obj);

					_regenInfo._reason |= RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kNotify |
						RegenInfo.eRegenReason.kErased | RegenInfo.eRegenReason.kSupport;
					return;
				}

				// If we're already set to hard change, don't go any further
				if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kHardChange) )
					return;

				// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
				if( 0 != (_regenReason & RegenInfo.eRegenReason.kHardChange) )
				{
					// Owner needs to get changed
					AddNewlyChangedItem( parent.GetUniqueId(), RegenInfo.eRegenReason.kHardFeatureChanged );

					// Driver needs to get notified
					AddDriverJointAsNotify(obj);

					_regenInfo._reason |= RegenInfo.eRegenReason.kHardChange | RegenInfo.eRegenReason.kNotify |
						RegenInfo.eRegenReason.kSupport;
					return;
				}

				// We don't touch this item, but we still added as a newItem, so a new 'chain reaction' will happen in THE regen session
				if( 0 != (_regenInfo._reason & RegenInfo.eRegenReason.kSupport) )
					return;
				
				if( 0 != (_regenReason & RegenInfo.eRegenReason.kSupport) )
				{
					_regenInfo._reason |= RegenInfo.eRegenReason.kSupport;
					return;
				}

				// We should never be here..
				SCAssert.Assert( false, "Unknown / unhandled regen reason" );
			}
		}

		/// <summary>
		/// Finds the object that drives this element and queues it. A connection driver is replaced
		/// by the first mean of its connection, so the queued item is the means object, not the
		/// joint. A null driver, a null connection or a null mean queues nothing.
		/// </summary>
		private void AddDriverJointAs( ConstructionElement ce, RegenInfo.eRegenReason rr, bool bSupport )
		{
			// Driving the atomic element..
			var driver = ce.DrivingPassiveConstructionObject;
			if( null != driver )
			{
				// ..is a joint? We add the bolted object
				var jointDriver = driver as ConnectionConstructionObject;
				if( null != jointDriver )
				{
					var connection = jointDriver.GetConnection();
					if( null != connection )
					{
						// Only means index 0 is used, so a connection with more than one mean
						// would queue just its first one.
						SCAssert.Assert(1 == connection.getNumberOfMeans(), "What type of connection is this?");
						var driverMean = connection.getMeans(0);
						if( null != driverMean )
						{
							if( bSupport )
								AddSupportItem( driverMean.GetUniqueId() );
							else
								AddNewlyChangedItem( driverMean.GetUniqueId(), rr );
						}
					}
				}
				else
				{
					if( bSupport )
						AddSupportItem( driver.GetUniqueId() );
					else
						AddNewlyChangedItem( driver.GetUniqueId(), rr );
				}
			}
		}

		private void AddDriverJointAsErase( ConstructionElement ce )
		{
			AddDriverJointAs( ce, RegenInfo.eRegenReason.kErased, false );
		}

		private void AddDriverJointAsNotify( ConstructionElement ce )
		{
			AddDriverJointAs( ce, RegenInfo.eRegenReason.kNotify, false );
		}

		/// <summary>
		/// Queues the driver as support without a change reason. Unlike the other two helpers, it
		/// goes through the support path.
		/// </summary>
		private void AddDriverJointAsSupport( ConstructionElement ce )
		{
			AddDriverJointAs( ce, RegenInfo.eRegenReason.kUnset, true );
		}

		/// <summary>
		/// Merges the new reason into any reason already queued for this item, so repeated visits
		/// only widen it. For example, an item first queued with kNotify and later with kHardChange
		/// ends up as kNotify | kHardChange. The AddChild call below receives only this call's
		/// reason, not the merged one.
		/// </summary>
		private void AddNewlyChangedItem( System.Guid uid, RegenInfo.eRegenReason rr )
		{
			RegenInfo.eRegenReason reason;
			if( _newItems2Process.TryGetValue( uid, out reason ) )
				reason |= rr;
			else
				reason = rr;

			// The indexer write either inserts the item or overwrites it with the merged value, so
			// a duplicate uid never raises an error here.
			_newItems2Process[uid] = reason;

			_regenInfo.AddChild( uid, rr );
		}

		/// <summary>
		/// Support items go into the same new-items map as changed items, tagged kSupport.
		/// _supportItems itself is only checked for null, through ShouldBuildSupport, and is never
		/// written here.
		/// </summary>
		private void AddSupportItem( System.Guid uid ) 
		{
			AddNewlyChangedItem( uid, RegenInfo.eRegenReason.kSupport ); 
		}
	}
}
