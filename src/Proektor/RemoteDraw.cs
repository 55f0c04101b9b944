/*
 * Replays drawing updates received as packets on three scene drawers: the projector's ink, the
 * students' answers and the teacher's selected zones. The packet handlers parse binary state into
 * a DrawHandler and hand it over under a lock. Update runs on the main thread: it takes a copy of
 * each queue, empties the queue, and draws. Zones keep only the newest handler, so undrawn zones
 * are replaced rather than queued.
 */
using UnityEngine;

using Assets.Server;
using AssemblyCSharp;
using Assets.Teacher.scripts;
using Assets.common.draw;
using Assets.common;
using System;
using System.Collections.Generic;

namespace Assets.Proektor
{
    public class RemoteDraw : MonoBehaviour
    {
        /// <summary>
        /// Fed by packets addressed to RECEIVER_PROJECTOR.
        /// </summary>
        private ResultsDrawer m_teacherDrawer;
        /// <summary>
        /// Fed by packets addressed to RECEIVER_PROJECTOR_AND_TEACHER.
        /// </summary>
        private ResultsDrawer m_resultsDrawer;
        private TeachDrawer m_teacherZonesDrawer;
        /// <summary>
        /// Newest zone update only; null means there is nothing new to draw.
        /// </summary>
        private DrawHandler m_drawSelectZonesHandlers;
        private List<DrawHandler> m_drawTeacherHandlers = new List<DrawHandler>();
        private List<DrawHandler> m_drawStudentsHandlers = new List<DrawHandler>();
        /// <summary>
        /// A separate lock object is needed because the zone field itself is null or replaced, so
        /// it cannot serve as the lock.
        /// </summary>
        private System.Object m_selectZonesLock = new System.Object();    
        // Clears asked on the network thread, applied in Update before the draws that came after them.
        private bool m_clearTeacher;
        private bool m_clearStudents;
        private bool m_clearZones;

        void Start()
        {
            // The drawers are looked up by object name; if an object is missing, GameObject.Find
            // returns null and GetComponent throws.
            m_teacherDrawer = GameObject.Find("RemoteDrawObject").GetComponent<ResultsDrawer>();
            m_teacherZonesDrawer = GameObject.Find("RemoteTeachDraw").GetComponent<TeachDrawer>();
            m_resultsDrawer = GameObject.Find("RemoteStudentsDraw").GetComponent<ResultsDrawer>();
            BinaryStateManager.Instance.Subscribe(OnBinaryStateChanged);
        }

        void OnDestroy()
        {
            // Matches the subscription in Start, so no packets reach a destroyed component.
            BinaryStateManager.Instance.Unsubscribe(OnBinaryStateChanged);
        }

        /// <summary>
        /// Uses the list itself as the lock, the same one the producers and Clear take. The pending
        /// clear is applied inside the lock, so the wipe happens before any handler queued after
        /// it. Copying and emptying lets drawing run outside the lock.
        /// </summary>
        private List<DrawHandler> GetCopyAndClearOfHandlers(List<DrawHandler> aList, ref bool aClear, ResultsDrawer aDrawer)
        {
            List<DrawHandler> rList = new List<DrawHandler>();
            lock (aList)
            {
                if (aClear)
                    aDrawer.ClearAll();
                aClear = false;
                for (int i = 0; i < aList.Count; i++)
                {
                    rList.Add(aList[i]);
                }
                aList.Clear();
            }
            return rList;
        }

        void Update()
        {
            {
                List<DrawHandler> teacherHandlers = GetCopyAndClearOfHandlers(m_drawTeacherHandlers, ref m_clearTeacher, m_teacherDrawer);
                for (int i = 0; i < teacherHandlers.Count; i++)
                {
                    m_teacherDrawer.DrawAnswer(teacherHandlers[i]);
                }
            }
            {
                List<DrawHandler> studentHandlers = GetCopyAndClearOfHandlers(m_drawStudentsHandlers, ref m_clearStudents, m_resultsDrawer);
                for (int i = 0; i < studentHandlers.Count; i++)
                {
                    m_resultsDrawer.DrawAnswer(studentHandlers[i]);
                }
            }
            {
                // Unlike the lists, the zones are drawn while the lock is held.
                lock(m_selectZonesLock)
                {
                    if (m_clearZones)
                        m_teacherZonesDrawer.ClearAll();
                    m_clearZones = false;
                    if (m_drawSelectZonesHandlers != null)
                    {
                        m_teacherZonesDrawer.DrawAnswer(m_drawSelectZonesHandlers);
                    }
                    // Reset so the same zones are not redrawn every frame.
                    m_drawSelectZonesHandlers = null;
                }
            }
        }

        /// <summary>
        /// On the network thread: the students' answers and the teacher's zones, and the teacher's
        /// ink too when asked, that came before are dropped, and cleared in the next Update.
        /// </summary>
        public void Clear(bool aInk)
        {
            lock (m_drawStudentsHandlers)
            {
                // Handlers queued before the clear are dropped here, so nothing older than the
                // wipe is drawn after it.
                m_drawStudentsHandlers.Clear();
                m_clearStudents = true;
            }
            lock (m_selectZonesLock)
            {
                m_drawSelectZonesHandlers = null;
                m_clearZones = true;
            }
            if (aInk)
                lock (m_drawTeacherHandlers)
                {
                    m_drawTeacherHandlers.Clear();
                    m_clearTeacher = true;
                }
        }

        public void OnBinaryStateChanged(object sender, EventArgs e)
        {
            BinaryStateChangedIn packetIn = (BinaryStateChangedIn)sender;

            // Parses GetSize bytes from offset 0. If parsing fails, the packet is logged and
            // discarded.
            BinaryStateParser analyser = new BinaryStateParser(packetIn.GetData(), 0, (int)packetIn.GetSize());
            if (!analyser.Analyse())
            {
                Debug.Log("OnBinaryStateChanged StatesChangedPacketIn analyse is false");
                return;
            }
            List<DrawState> states = analyser.GetStates();
            DrawHandler drawHandler = new DrawHandler();
            drawHandler.AddUpdate(states);

            // Receiver types other than these two match no case, so the handler is discarded.
            switch (packetIn.GetReceiverType())
            {
                case TestsSession.RECEIVER_PROJECTOR:
                    {
                        lock (m_drawTeacherHandlers)
                        {
                            m_drawTeacherHandlers.Add(drawHandler);
                        }
                        break;
                    }
                case TestsSession.RECEIVER_PROJECTOR_AND_TEACHER:
                    {
                        lock (m_drawStudentsHandlers)
                        {
                            m_drawStudentsHandlers.Add(drawHandler);
                        }
                        break;
                    }
            }
        }

        public void OnTeacherSelectZones(TeacherSelectedZonesIn aPacketIn)
        {
            // Zones are parsed over the whole data array rather than a reported size.
            BinaryStateParser analyser = new BinaryStateParser(aPacketIn.GetData(), 0, aPacketIn.GetData().Length);
            if (!analyser.Analyse())
            {
                Debug.Log("OnTeacherSelectZones analyse is false");
                return;
            }
            List<DrawState> states = analyser.GetStates();
            DrawHandler drawHandler = new DrawHandler();
            drawHandler.AddUpdate(states);

            lock (m_selectZonesLock)
            {
                // Replaces any zones not yet drawn.
                m_drawSelectZonesHandlers = drawHandler;
            }
        }
    }
}
