/*
 * Collects drawing state packets and renders them from Update. Each packet is parsed and merged
 * into one DrawHandler per sender name, and only the latest teacher selection is kept, both under
 * locks. Update snapshots the per-sender table, draws each entry through ResultsDrawer, clears the
 * table, then draws any pending selection through TeachDrawer.
 */
using UnityEngine;
using System.Collections;
using Assets.Server;
using Assets.Teacher.scripts;
using Assets.common.draw;
using Assets.common;

namespace Assets.Student
{
    public class RemoteDrawHandler : MonoBehaviour
    {
		private ResultsDrawer resultsDrawer;
		/// <summary>
		/// Keyed by sender name, and emptied by Update after each drawing pass.
		/// </summary>
		private Hashtable userDrawHandlers = new Hashtable();
		private DrawHandler m_drawSelectZonesHandlers;
        
		private TeachDrawer m_teacherZonesDrawer;
		
        void Start()
        {
			UnityEngine.Debug.Log("RemoteDrawHandler::Start");
			// The subscription is removed in OnDestroy so the manager does not keep calling a
			// destroyed component.
			BinaryStateManager.Instance.Subscribe(OnBinaryStateChanged);
			
			// Both objects are found by name, so they must exist in the scene when Start runs.
			GameObject RemoteDrawObject = GameObject.Find("RemoteDrawObject");
			m_teacherZonesDrawer = GameObject.Find("RemoteTeachDraw").GetComponent<TeachDrawer>();
			resultsDrawer = RemoteDrawObject.GetComponent<ResultsDrawer>();
        }

		void OnDestroy()
		{
			BinaryStateManager.Instance.Unsubscribe(OnBinaryStateChanged);
		}

		/*
		 * 
		 * Обработчик принятого пакета с массивом с состояниями отдельного учителя 
		 * 
		 */
        void Update()
        {
			if (userDrawHandlers.Count > 0)
			{			
				// Values are copied under the lock so that drawing does not hold the table.
				var drawings = new ArrayList();
				lock (userDrawHandlers)
				{
					var enumerator = userDrawHandlers.GetEnumerator();
					while (enumerator.MoveNext())
					{	
						drawings.Add(enumerator.Value);
					}
				}
				for (var index = 0; index < drawings.Count; index++)
				{
					var curDrawing = (DrawHandler)drawings[index];
					lock (curDrawing)
					{
						if (curDrawing != null)
						{
							resultsDrawer.DrawAnswer(curDrawing);
						}
					}
					curDrawing = null;
				}
				
				userDrawHandlers.Clear();
			}
						
			lock (m_selectZonesLock)
			{
				if (m_drawSelectZonesHandlers != null)
				{
					m_teacherZonesDrawer.DrawAnswer(m_drawSelectZonesHandlers);
				}
				// The pending selection is drawn once, then cleared so the next frame does not
				// redraw it.
				m_drawSelectZonesHandlers = null;					
			}
        }
		
		/*
		 * 
		 * Обработчик события изменения состояний у какого-то учителя. Инициатор этого события - скрипт TestSession
		 * 
		 */
        public void OnBinaryStateChanged(object sender, System.EventArgs e)
        {
			var packetIn = (BinaryStateChangedIn)sender;

            // Parses the packet's data up to its reported size; a failed analysis drops the whole
            // packet.
            var parser = new BinaryStateParser(packetIn.GetData(), 0, (int)packetIn.GetSize());
            if (!parser.Analyse())
            {
                UnityEngine.Debug.Log("OnBinaryStateChanged StatesChangedPacketIn analyse is false");
                return;
            }

            UnityEngine.Debug.Log("Size PacketIn:" + packetIn.GetSize());

			var senderName = packetIn.GetSenderName();

			var drawStates = parser.GetStates();
            
			DrawHandler drawHandler = null;

			// Example: two packets from the same sender that arrive before the next frame share
			// one DrawHandler, and both updates are drawn in a single pass.
			lock (userDrawHandlers)
			{
				if (userDrawHandlers.Contains(senderName))
				{
					drawHandler = (DrawHandler)userDrawHandlers[senderName];	
				}
				else
				{
					drawHandler = new DrawHandler();
					userDrawHandlers[senderName] = drawHandler;
				}	
			}
			
			lock(drawHandler)
			{
				drawHandler.AddUpdate(drawStates);	
			}
        }

		private object m_selectZonesLock = new object();
		
		public void OnTeacherSelectZones(TeacherSelectedZonesIn aPacketIn)
		{
			BinaryStateParser parser = new BinaryStateParser(aPacketIn.GetData(), 0, aPacketIn.GetData().Length);
			if (!parser.Analyse())
			{
				UnityEngine.Debug.Log("OnTeacherSelectZones analyse is false");
				return;
			}
			
			var drawStates = parser.GetStates();
			var drawAllAnswers = new DrawHandler();
			drawAllAnswers.AddUpdate(drawStates);
			
			lock (m_selectZonesLock)
			{
				// A newer selection replaces one that has not been drawn yet.
				m_drawSelectZonesHandlers = drawAllAnswers;
			}
		}
    }
}
