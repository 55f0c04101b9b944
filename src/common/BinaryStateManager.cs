/*
 * Buffers binary-state messages pushed in by Participator and hands them to subscribers on
 * whichever thread calls Update. OnBinaryStateChanged appends each incoming state both to a
 * pending queue and to a full history. Update drains the queue and raises the event once per
 * state. Subscribe also replays the whole history to a new handler. Both lists share one lock and
 * handlers run under a separate event lock, so Update must be called periodically for queued
 * states to be delivered.
 */
using System;
using System.Collections.Generic;
using AssemblyCSharp;
using Assets.Server;

namespace Assets.common
{
    public class BinaryStateManager
    {
        private static BinaryStateManager _instance;
        
        private EventHandler _evOnBinaryStateChanged;

        private readonly List<BinaryStateChangedIn> _listOfBinaryStates = new List<BinaryStateChangedIn>();
        private readonly object _eventLock = new object();

        /// <summary>
        /// History of every state received since the last Clear. Update never drains it, so a late
        /// subscriber receives all of them in arrival order, duplicates included.
        /// </summary>
        private readonly List<BinaryStateChangedIn> _allBinaryStates = new List<BinaryStateChangedIn>();

        public BinaryStateManager()
        {
            // Assigns rather than adds, replacing any handler previously set on Participator.
            Participator.Instance.evOnBinaryStateChanged = OnBinaryStateChanged;
        }

        public static BinaryStateManager Instance {
            get { return _instance ?? (_instance = new BinaryStateManager());}
        }

        public static bool KillInstance ()
        {
            if (_instance != null)
            {
                _instance.Clear();
            }
            _instance = null;

            return true;
        }

        public void Clear ()
        {
            lock (_listOfBinaryStates)
            {
                _listOfBinaryStates.Clear();
                _allBinaryStates.Clear();
            }
        }

        public void Subscribe(EventHandler anEventHandler)
        {
            // Removing first keeps a repeated Subscribe from registering the same handler twice.
            Unsubscribe(anEventHandler);
            lock (_eventLock)
            {
                if (anEventHandler != null)
                {
                    _evOnBinaryStateChanged += anEventHandler;
                }
            }
            
            // Replays the history to this handler only. A state still pending in the queue is also
            // in the history, so the next Update delivers it to this handler again.
            SendMeCurrentState (anEventHandler);
        }

        public void SendMeCurrentState(EventHandler anEventHandler)
        {
            List<BinaryStateChangedIn> bsList = new List<BinaryStateChangedIn>();
            lock (_listOfBinaryStates)
            {
                bsList.AddRange(_allBinaryStates);
            }

            lock (_eventLock)
            {
                foreach (BinaryStateChangedIn bs in bsList)
                {
                    if (anEventHandler != null)
                    {
                        anEventHandler(bs, null);
                    }
                }
            }
        }

        public void Unsubscribe(EventHandler anEventHandler)
        {
            lock (_eventLock)
            {
                if (anEventHandler != null)
                {
                    _evOnBinaryStateChanged -= anEventHandler;
                }
            }
        }

        public void Update ()
        {

            List<BinaryStateChangedIn> bsList = new List<BinaryStateChangedIn>();
            // Copying and clearing under the list lock lets handlers run outside it. A state
            // arriving during dispatch waits for the next Update.
            lock (_listOfBinaryStates)
            {
                foreach (BinaryStateChangedIn bs in _listOfBinaryStates)
                {
                    bsList.Add(bs);
                }
                _listOfBinaryStates.Clear();
            }
            lock (_eventLock)
            {
                foreach (BinaryStateChangedIn bs in bsList)
                {
                    // With no subscribers, drained states are dropped from the queue but stay in
                    // the history for later Subscribe calls.
                    if (_evOnBinaryStateChanged != null)
                    {
                        _evOnBinaryStateChanged(bs, null);
                    }
                }
            }
        }

        private void OnBinaryStateChanged (object sender, EventArgs e)
        {
            // The state arrives as the sender. The cast throws InvalidCastException for any other
            // type.
            BinaryStateChangedIn biState = (BinaryStateChangedIn)sender;
            lock (_listOfBinaryStates)
            {
                _listOfBinaryStates.Add(biState);
                _allBinaryStates.Add(biState);
            }
        }
    }
}
