/*
 * Holds a drawing as an ordered list of DrawState records: positions, colour, width, instrument
 * and clear-all. Setters add a record only when the value differs from the tracked current one.
 * m_lastGetUpdateIndex marks how far a reader has fetched. GetNewStates returns the records after
 * that mark and moves it forward, while DropNewStates deletes them. Full-state methods copy the
 * whole list out, or replace it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.common.draw {
    public class DrawHandler {
        List<DrawState> m_statesArray = new List<DrawState>();
        /// <summary>
        /// Everything before this index has been handed out by GetNewStates; every mutator keeps it
        /// at or below the list count.
        /// </summary>
        int m_lastGetUpdateIndex = 0;

        Color32 m_currentColor = DrawColors.CORRECT_CHECK_COLOR;
        byte m_currentWidth = 0;
        byte m_currentInstrument = DrawInfo.INSTRUMENT_UNKNOWN;

        Vector2 m_lastMouseDownPos = new Vector2(0, 0);
        Vector2 m_previousTapPos = new Vector2(0, 0);

        /// <summary>
        /// Starts off the 0..1 range, so the first position record is never dropped as a repeat.
        /// </summary>
        Vector2 m_lastAddedPos = new Vector2(-1,-1);

        public DrawHandler() { }
        /// <summary>
        /// Keeps the given list itself, not a copy, so records added here show up through the
        /// caller's reference too.
        /// </summary>
        public DrawHandler(List<DrawState> aStates) {
            m_statesArray = aStates;
        }

        #region CurrentParams

        public Color32 CurrentColor {
            get { return m_currentColor; }
            set { m_currentColor = value; }
        }

        public byte CurrentWidth {
            get { return m_currentWidth; }
            set { m_currentWidth = value; }
        }

        public byte CurrentInstrument {
            get { return m_currentInstrument; }
            set { m_currentInstrument = value; }
        }

        public Vector2 PreviousTapPos {
            get {
                return m_previousTapPos;
            }
            set {
                m_previousTapPos = value;
            }
        }

        public Vector2 LastMouseDownPos {
            get {
                return m_lastMouseDownPos;
            }
            set {
                m_lastMouseDownPos = value;
            }
        }

        #endregion


        #region Sets

        public void AddPosition(byte aClickType, float aX, float aY) {
            // A move to the point last added is dropped; a down or an up there is kept, so a line
            // whose release comes where its last move was still ends (and a zone closes).
            if (aClickType == DrawInfo.TOUCH_MOVE_STATE && m_lastAddedPos == new Vector2(aX, aY)) return;
                
                DrawState state = new DrawState();
                state.type = DrawInfo.POSITION_STATE;
                state.x = aX;
                state.y = aY;
                state.clickType = aClickType;
                m_statesArray.Add(state);
            m_lastAddedPos = new Vector2(aX, aY);
        }

        public void SetColor(Color32 aColor) {

            Color32 currentcolor = CurrentColor;

            // An equal colour adds no record, so sending the same colour repeatedly costs nothing.
            if (GlobalManager.CompareColors(ref currentcolor, ref aColor))
            {   
                return;
            }
            DrawState state = new DrawState();
            state.type = DrawInfo.COLOR_STATE;
            state.colorR = aColor.r;
            state.colorG = aColor.g;
            state.colorB = aColor.b;
            state.colorA = aColor.a;
            m_statesArray.Add(state);
            CurrentColor = new Color32(aColor.r, aColor.g, aColor.b, aColor.a);
        }

        public void SetWidth(byte aWidth) {

            if (CurrentWidth == aWidth) {
                return;
            }
            DrawState state = new DrawState();
            state.type = DrawInfo.WIDTH_STATE;
            state.width = aWidth;
            m_statesArray.Add(state);
            CurrentWidth = aWidth;
        }

		public void SetClear()
		{
			DrawState state = new DrawState();
			state.type = DrawInfo.CLEAR_ALL_STATE;
			m_statesArray.Add(state);
		}

        /// <summary>
        /// Reset puts colour, width and instrument back to their defaults, so only values that
        /// differ are recorded again; for example, a width of 0 adds no width record.
        /// </summary>
        public void ClearAll() {
            byte width = CurrentWidth;
            byte instrument = CurrentInstrument;
            Color32 color = CurrentColor;
            Reset();
            SetWidth(width);
            SetInstrument(instrument);
            SetColor(color);
        }

        public void SetInstrument(byte aInstrument) {
            if (CurrentInstrument == aInstrument) {
                return;
            }
            DrawState state = new DrawState();
            // An instrument record stores the instrument code itself in the type field.
            state.type = aInstrument;
            m_statesArray.Add(state);
            CurrentInstrument = aInstrument;
        }
        #endregion




        #region Gets
        /// <summary>
        /// Removes the records not yet fetched and returns a new, empty list.
        /// </summary>
        public List<DrawState> DropNewStates() {
            List<DrawState> newStates = new List<DrawState>();

            m_statesArray.RemoveRange(m_lastGetUpdateIndex, m_statesArray.Count - m_lastGetUpdateIndex);
            m_lastGetUpdateIndex = m_statesArray.Count;
            
            return newStates;
        }

        /// <summary>
        /// Once it returns, a second call with nothing added in between gives an empty list.
        /// </summary>
        public List<DrawState> GetNewStates() {
            List<DrawState> newStates = new List<DrawState>();

            for (int i = m_lastGetUpdateIndex; i < m_statesArray.Count; i++)
                newStates.Add(m_statesArray[i]);
            m_lastGetUpdateIndex = m_statesArray.Count;

            return newStates;
        }


		public bool HasTouchState()
		{
			for(int i=0; i < m_statesArray.Count; i++ )
			{
				if (m_statesArray[i].type == DrawInfo.POSITION_STATE ) return true;
			}
			return false;
		}
        #endregion

        #region GetSetFullState
        public List<DrawState> GetFullState() {
            List<DrawState> states = new List<DrawState>();
            
            for (int i = 0; i < m_statesArray.Count; i++)
                states.Add(m_statesArray[i]);
            return states;
        }


        /// <summary>
        /// The current colour, width and instrument stay at their defaults; they are not read back
        /// from the loaded records.
        /// </summary>
        public void SetFullState(List<DrawState> aStates) {
            Reset();
            AddUpdate(aStates);
        }

        public void AddUpdate(List<DrawState> aStates) {
            for (int i = 0; i < aStates.Count; i++)
                m_statesArray.Add(aStates[i]);
         


        }
        #endregion

        /// <summary>
        /// Leaves the records untouched; the next GetNewStates returns the whole list again.
        /// </summary>
        public void Reinit() {
            m_lastGetUpdateIndex = 0;
        }

        /// <summary>
        /// The copy starts with its read mark at 0 and its last-added position unset, so
        /// GetNewStates on it returns every record.
        /// </summary>
        public DrawHandler GetCopy() {
            DrawHandler copy = new DrawHandler();

            copy.AddUpdate(m_statesArray);
            copy.CurrentColor = m_currentColor;
            copy.CurrentWidth = m_currentWidth;
            copy.CurrentInstrument = m_currentInstrument;
            copy.LastMouseDownPos = m_lastMouseDownPos;
            copy.PreviousTapPos = m_previousTapPos;
            return copy;
        }

        private void Reset() {
            CurrentWidth = 0;
            CurrentColor = DrawColors.CORRECT_CHECK_COLOR;
            CurrentInstrument = DrawInfo.INSTRUMENT_UNKNOWN;
            m_statesArray.Clear();
            m_lastGetUpdateIndex = 0;
            m_lastAddedPos = new Vector2(-1, -1);
        }
    }

}
