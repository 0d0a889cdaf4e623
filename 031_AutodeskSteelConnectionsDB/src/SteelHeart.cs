using System;
using System.Collections.Generic;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.SteelConnections.ASRvtModeler;
using Autodesk.SteelConnectionsDB.Utils;

namespace Autodesk.SteelConnectionsDB
{
    internal class SteelHeart
    {
        #region Private Attributes

        private bool            _bAlive;
        private const int       _nOutsideNotificationInterval = 200;      // 200 miliseconds
        private int             _nMissedBeatsCounter;
        private bool            _bDuringNotificationPeriod;
        private volatile Thread _beatingThread;
       
        #endregion

        #region Public Attributes
        public int InternalLifeSignFactor
        {
            get;
            set;
        }
        public double MachinePerformanceFactor
        {
            get;
            set;
        }
        #endregion
        #region C'tor

        private SteelHeart()
        {
            InternalLifeSignFactor = 1000;       // number of missed beats allowed before the heart stops
            MachinePerformanceFactor = 1;        // for slow machines increase this factor 
            
            Autodesk.Revit.DB.Steel.SteelModelManager smm = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance();
            if (!smm.IsPrimaryProcess())
            {
                // Only a secondary process subscribes, so in the primary process modeler activity
                // never resets the counter.
                RevitModeler.OnModelerProcessing += RevitModeler_OnModelerProcessing;
            }
        }

        private void RevitModeler_OnModelerProcessing()
        {
            //  beat
            ImAlive();
        }

        #endregion

        #region Singleton

        private static SteelHeart _instance = new SteelHeart();

        /// <summary>
        /// Returns a singleton instance of this class.
        /// </summary>
        public static SteelHeart Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion

        #region Public Methods
       /// <summary>
       /// called when a busy state begin
       /// </summary>
        public void StartBeating()
        {
            Autodesk.Revit.DB.Steel.SteelModelManager smm = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance();
            if (!smm.IsPrimaryProcess())
            {
                // Progress is marked here once, straight away, because the worker thread's first
                // mark may come only after it is scheduled.
                WorkerProgressNotifier.MarkProgress();
                // A second period can begin while the first thread still runs. Only the most
                // recently started thread keeps looping.
                if (_bDuringNotificationPeriod)
                {
                    ApplicationUtilities.WriteJournalComment("Cyborg: SteelHeart - Why do we StartBeating when another beating is in progress?",true);
                }
                _bDuringNotificationPeriod = true;
                Thread thread = new Thread(MarkProgress);
                thread.IsBackground = true;
                _beatingThread = thread;
                // Sets _bAlive before the thread starts. Otherwise the loop could read false and
                // end before its first pass.
                ImAlive();                          // a new beating begin
                thread.Start();
            }
        }

        /// <summary>
        /// called when busy state end
        /// </summary>
        public void StopBeating()
        {
            // The worker loop checks _bAlive only once per 200 ms pass, so one more progress mark
            // can still be sent after this call.
            _bAlive = false;                        // stop the notification about progress immediately
            if (!_bDuringNotificationPeriod)
            {
                ApplicationUtilities.WriteJournalComment("Cyborg: SteelHeart - Why do we StopBeating when no notification is in progress?",true);
            }
            _bDuringNotificationPeriod = false;
        }

        /// <summary>
        /// called during  Busy state 
        /// </summary>
        public void ImAlive()
        {
            _bAlive = true;                         // Revit are still busy (heart keep beating)
            _nMissedBeatsCounter = 0;
        }

        private void MarkProgress()
        {
           
            while (_bAlive && Thread.CurrentThread == _beatingThread)
            {
                // mark that we in progress
                WorkerProgressNotifier.MarkProgress();

                //sleep 200 milliseconds, we are in not in callback state
                Thread.Sleep(_nOutsideNotificationInterval);

                if (Thread.CurrentThread != _beatingThread)
                {
                    break;
                }

                // ImAlive resets this counter to zero, so only beats missed in a row count toward
                // the limit.
                _nMissedBeatsCounter++;

                // Stops after more than InternalLifeSignFactor * MachinePerformanceFactor ticks of
                // 200 ms with no ImAlive call in between. With the defaults, 1000 * 1 gives about
                // 200 seconds, and a factor of 2 doubles that.
                if (_nMissedBeatsCounter > InternalLifeSignFactor * MachinePerformanceFactor)
                {
                    _bAlive = false;                       // oops we stop beating!!!
                    // The counter is cleared so a later StartBeating begins from zero. The loop
                    // ends anyway because _bAlive is now false.
                    _nMissedBeatsCounter = 0;

                    ApplicationUtilities.WriteJournalComment("Cyborg: SteelHeart beat has stopped .",true);
                    // report to analytics 
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    // Format 's' gives the sortable ISO 8601 form, for example
                    // 2024-01-31T13:45:07, with no time-zone suffix.
                    properties.Add("SteelHeartHasStopped", DateTime.UtcNow.GetDateTimeFormats('s')[0].ToString());
                    properties.Add("SteelHeartMachinePerformanceFactor", MachinePerformanceFactor.ToString());
                    string id = "Heart";
                    SteelADPAnalytics.Instance.CollectData(id, properties, false);
                }
            }
        }

        #endregion


    }
}
