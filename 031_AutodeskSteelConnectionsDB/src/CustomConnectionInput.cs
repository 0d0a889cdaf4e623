using System.Collections.Generic;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Modelling;
using static Autodesk.AdvanceSteel.Modelling.Beam;

namespace Autodesk.SteelConnectionsDB
{

	// This class holds the input objects of one connection: beams, beam ends,
	// driven objects and removed objects.
	internal class CustomConnectionInput
	{
		/// <summary>
		/// The beam lists are parallel: _beamEnds[i] is the end used on _beams[i].
		/// </summary>
		public List<ObjectId> _beams = new List<ObjectId>();
		public List<eEnd>     _beamEnds = new List<eEnd>();
    /// <summary>
    /// Driven objects and removed objects are kept apart from the beams.
    /// </summary>
    public List<ObjectId> _drivens = new List<ObjectId>();
    public List<ObjectId> _removedObjs = new List<ObjectId>();

  };
}
