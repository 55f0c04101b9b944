/*
 * Draws the teacher's left toolbar with Unity's immediate-mode GUI on every OnGUI call, and keeps
 * the drawing layers and scene objects in step with the shared presentation.state. Awake finds the
 * drawer and pointer components by object name and sets them to green. Start loads skins, scales
 * every rect once through GuiCorector and builds the confirmation popups, so OnGUI relies on both
 * having run. Each OnGUI call first compares presentation.state, bActRating and bActHelp with the
 * previous call's values: a change runs the full show/hide pass, otherwise only the input enabling
 * is reapplied. Button clicks write the public static bAct flags and presentation.state, which
 * other scripts also read, and the popups call back into Clear, CancelClear, CancelQuestion and
 * ContinueSelectAnswers.
 */
using UnityEngine;
using Assets.common;
using Assets.common.draw;

namespace Assets.Teacher.scripts
{
    public class presentationLeftPanel : MonoBehaviour
	{
		/// <summary>
		/// Unscaled panel rect. It is static so the static size helpers can work without an
		/// instance; leftPanel holds the scaled copy actually drawn.
		/// </summary>
		private static Rect leftPanelBase = new Rect (0,48,50,640);
		/// <summary>
		/// Unscaled rect of the first colour button. GetLeftPanelScaledRect scales a copy with the
		/// buttons' anchors and takes its width, so the panel box is exactly as wide as the
		/// buttons.
		/// </summary>
		private static Rect rectBtnBase = new Rect(0, 150, 50, 30);
		/// <summary>
		/// Starts as an unscaled copy and is replaced by GetLeftPanelScaledRect inside GuiCorector
		/// before the first OnGUI.
		/// </summary>
		private Rect leftPanel = new Rect(leftPanelBase);

		/// <summary>
		/// Both skins are loaded from Resources in Start rather than assigned in the inspector;
		/// GuiCorector scales guiSkinEditKey's styles, so the load must come first.
		/// </summary>
		private GUISkin guiSkinEditKey;
		private GUISkin GUISkinMoneyBoxW;

		/// <summary>
		/// Inspector skins; most buttons have a normal skin and an "Act" skin, and OnGUI picks one
		/// by the button's flag or activeButton.
		/// </summary>
		public GUISkin rectBtnPointerSkin,rectBtnPointerActSkin;
		public GUISkin rectBtnPenSkin;
		public GUISkin rectBtnC1Skin,rectBtnC2Skin,rectBtnC3Skin,rectBtnC4Skin,rectBtnC5Skin;
		public GUISkin rectBtnC1SkinAct,rectBtnC2SkinAct,rectBtnC3SkinAct,rectBtnC4SkinAct,rectBtnC5SkinAct;
		public GUISkin rectBtnClearSkin;
		public GUISkin rectBtnLSkin,rectBtnStickersBoardSkin,rectBtnShowMessagesOnProjectorSkin;
		public GUISkin rectBtnTSkin;

		public GUISkin rectBtnLSkinAct,rectBtnStickersBoardSkinAct,rectBtnShowMessagesOnProjectorSkinAct;
		public GUISkin rectBtnTSkinAct;

		public GUISkin rectBtnReturnSkin;

		public GUISkin rectBtnPenActSkin;
		public GUISkin guiSkinToggle;

		public GUISkin line;

		/// <summary>
		/// Button rects in base layout units, stacked down the panel. GuiCorector scales each one
		/// in place, by ref, with left/top anchors.
		/// </summary>
		private Rect rectBtnPointer= new Rect(0, 46, 50, 50);
		private Rect rectBtnPen = new Rect(0, 95, 50, 50);
		private Rect rectBtnC1 = new Rect(rectBtnBase);
		private Rect rectBtnC2 = new Rect(0, 188, 50, 30);
		private Rect rectBtnC3 = new Rect(0, 226, 50, 30);
		private Rect rectBtnC4 = new Rect(0, 264, 50, 30);
		private Rect rectBtnC5 = new Rect(0, 302, 50, 30);
		private Rect rectBtnClear = new Rect(0, 341, 50, 50);
		private Rect rectBtnL = new Rect(0, 390, 50, 50);
		private Rect rectBtnT = new Rect(0, 439, 50, 50);
		private Rect toggleRect = new Rect(0, 480, 50, 50);
		/// <summary>
		/// One-unit-high separator rects drawn between button groups with the line skin; they are
		/// scaled in GuiCorector like the buttons.
		/// </summary>
		private Rect rectBtnPointerLine = new Rect(10, 95, 30, 1);
		private Rect rectBtnPenLine = new Rect(10, 143, 30, 1);
		private Rect rectBtnC5Line = new Rect(10, 339, 30, 1);
		private Rect rectBtnEyeLine = new Rect(10, 387, 30, 1);
		private Rect rectBtnStickerLine = new Rect(10, 438, 30, 1);
		private Rect rectBtnChatLine = new Rect(10, 483, 30, 1);
		private Rect rectBtnQizLine = new Rect(10, 532, 30, 1);
		private Rect rectBtnLLine = new Rect(10, 583, 30, 1);
		private Rect rectBtnStickersBoard = new Rect(0, 533, 50, 50);
		private Rect rectBtnShowMessagesOnProjector = new Rect(0, 584, 50, 50);

		/// <summary>
		/// Scaled with centre anchors in GuiCorector, unlike the panel rects, which are anchored
		/// left/top.
		/// </summary>
		private Rect windowRect = new Rect(150, 50, 500, 250);

		private Rect rectMsgBtnOk = new Rect(200,210, 100, 50);
		private Rect rectMsgBtnC = new Rect(500,210, 100, 50);

		private Rect rectMsgBtnE= new Rect (630,50, 20, 20);

		private Rect rectMsgLabel= new Rect(200,90, 300, 30);
		private Rect rectMsgPath= new Rect(200,130, 300, 30);

        /// <summary>
        /// Seconds a question runs. No screen sets a question's time, text or answer mode, so "L"
        /// starts it with this time, no text and the app's answer mode.
        /// </summary>
        private const int QUESTION_TIME = 60;

        /// <summary>
        /// Index 1 to 5 of the selected colour button, drawn with its "Act" skin. It is 3 because
        /// green, the colour Awake sets, is what button 3 selects.
        /// </summary>
        private int activeButton = 3;
		public Vector3 lastMousePos = Vector3.zero;

        /// <summary>
        /// Last colour chosen. Colour clicks set only m_touchDrawer directly; the RatingSelectZones
        /// branch reapplies this value to the two check drawers on every call.
        /// </summary>
        private Color32 m_currentSelectedColor = DrawColors.DRAW_GREEN_COLOR;

		/// <summary>
		/// Static flags shared with other scripts. When set through this panel's buttons, pointer
		/// and pen are never both on: turning one on clears the other.
		/// </summary>
		public static bool bActPointer = false;
		public static bool bActPen = false;

		public static bool bActRating = false;
		public static bool bActQuestion = false;
		public static bool bActHelp = false;
		public static bool bActTour = false;
		public static bool bActMoney=false;
		public static bool bActClear = false;
		public static bool bActStickers = false;
		public static bool bActMessages = false;
		public static bool bActShowMessagesOnProjector = false;
		public static bool bActShowMessages = false;

		/// <summary>
		/// m_touchDrawer draws on the slide. m_touchDrawForCheck and m_teachDrawer are enabled only
		/// in RatingSelectZones and shown in that state and in StudentAnswerShow.
		/// </summary>
		private TouchDrawerTeacher m_touchDrawer;
		private TouchDrawer m_touchDrawForCheck;
		private TeachDrawer m_teachDrawer;
        private TouchPointerTeacher m_touchPointer;
        
        private ScaleCoordinates2 m_scl;
	    /// <summary>
	    /// Starts at -1 so that, unless a state equals -1, the first OnGUI call sees a change and
	    /// runs the full show/hide pass.
	    /// </summary>
	    private int m_prevPresentState = -1;
	    /// <summary>
	    /// Previous values of bActRating and bActHelp; a flip of either also counts as a state
	    /// change for ChangeVisibleByPresentationState.
	    /// </summary>
	    private bool m_prevActRating = false;
	    private bool m_prevActHelp = false;

        #region ConfirmWnd
        /// <summary>
        /// True while the erase popup is open: set when the clear button opens it, and reset by
        /// both of its callbacks, Clear and CancelClear.
        /// </summary>
        public static bool eraseConfWndVisible;
         
        /// <summary>
        /// m_emptyConfirm is created lazily in ShowEmptyNotification, so it stays null until then;
        /// OnGUI and OnDestroy run before that may happen.
        /// </summary>
        private PopupWnd m_eraseWnd, m_cancelQuestionWnd, m_emptyConfirm;
        #endregion

        #region CHAT
        public GameObject pnlMessages;
        public GameObject bgAllMessage;
        public GameObject stickersManager;
        public Messages messages;
        #endregion

        #region TOGGLE
        /// <summary>
        /// activeToggle is the toggle's current value and activeToggleOld the last value sent, so
        /// SendSlideForAll fires only when the toggle changes, not on every OnGUI call.
        /// </summary>
        public bool activeToggle = false;
        public bool activeToggleOld = false;
        #endregion

        /// <summary>
        /// Read-only static view of m_messagesAreChanging; this class itself never writes the
        /// backing field.
        /// </summary>
        public static bool areMessagesBeingChanging
        {
            get
            {
                return m_messagesAreChanging;
            }
        }

        private static bool m_messagesAreChanging = false;
        private SlideForAll m_slideForAll;

        /// <summary>
        /// Scales only the base width, while GetLeftPanelScaledWidth takes the width from the
        /// scaled button rect and adds one.
        /// </summary>
        public static int GeLeftPanelWidth()
		{   
			return ScaleCoordinates2.Instance.GetScaleW((int)leftPanelBase.width, true);
		}

		/// <summary>
		/// Each lookup is by object name; if an object is absent, Find returns null and the call on
		/// it throws, stopping the rest of Awake.
		/// </summary>
		void Awake() 
		{
			m_touchDrawer = GameObject.Find("touchDraw").GetComponent<TouchDrawerTeacher>();
 			m_touchDrawForCheck = GameObject.Find("touchForCheckDraw").GetComponent<TouchDrawer>();
			m_teachDrawer = GameObject.Find("teachDraw").GetComponent<TeachDrawer>();
			// The pointer lives on the same "touchDraw" object as the slide drawer, so the two
			// share one object.
			m_touchPointer = GameObject.Find("touchDraw").GetComponent<TouchPointerTeacher>();
            m_slideForAll = GameObject.Find("slideForAll").GetComponent<SlideForAll>();
            // All three drawers start green so the colour matches activeButton 3 and
            // m_currentSelectedColor.
            activeButton = 3;
			m_touchDrawer.SetColor(DrawColors.DRAW_GREEN_COLOR);
			m_touchDrawForCheck.SetColor(DrawColors.DRAW_GREEN_COLOR);
			m_teachDrawer.SetColor(DrawColors.DRAW_GREEN_COLOR);
            m_currentSelectedColor = DrawColors.DRAW_GREEN_COLOR;
		}
            
		void Start() 
		{
            // Unity's overloaded bool test: references set in the inspector are kept, and only
            // missing ones are found by name.
            if (!pnlMessages)
            {
                pnlMessages = GameObject.Find("PnlMessages");
            }

            if (!bgAllMessage)
            {
                bgAllMessage = GameObject.Find("BackgroundAllMessages");
            }

            if (!messages)
            {
                messages = GameObject.Find("Messages").GetComponent<Messages>();
            }

			// Must be set before GuiCorector, which does all its scaling through m_scl.
			m_scl = ScaleCoordinates2.Instance;

			GUISkinMoneyBoxW = (GUISkin)Resources.Load("Teacher/skins/GUISkinMoneyBoxW");
			guiSkinEditKey = (GUISkin)Resources.Load("Student/skins/GUISkinEditKey");

			// Runs once; it changes the rect fields in place by ref and positions the vertical
			// line and slide background.
			GuiCorector();

			// Both check layers start hidden; ChangeVisibleByPresentationState shows them only in
			// states that need them.
			presentation.ShowObject("studentForCheckDraw", false);
			presentation.ShowObject("teachDraw", false);

			// Loads the "TeacherRating" scene additively, so this scene's objects stay loaded
			// alongside it.
			Application.LoadLevelAdditive("TeacherRating");

            m_eraseWnd = new PopupWnd();
            // Clear is the confirming callback and CancelClear the other; both reset
            // eraseConfWndVisible.
            m_eraseWnd.SetParams(m_scl, 460, 230, "Cleaning the slide", "Is it remove the changes?", 168, 2, Clear, CancelClear);

            m_cancelQuestionWnd = new PopupWnd();
            // Only CancelQuestion is passed as a callback.
            m_cancelQuestionWnd.SetParams(m_scl, 460, 230, string.Empty, "Finish quiz?", 168, 2, CancelQuestion);
        }

		/// <summary>
		/// Clears the tool and mode flags and hides the slide list. It leaves bActTour, bActClear,
		/// presentation.state and activeButton as they are.
		/// </summary>
		public static void Reset()
		{
			bActPointer = false;
			bActPen = false;
			PresentationScript.ShowSlideListMode(false);
			bActRating = false;
			bActQuestion = false;
			bActHelp = false;
			bActMoney = false;
			bActStickers = false;
            bActMessages = false;
            bActShowMessagesOnProjector = false;
            bActShowMessages = false;
		}

		/// <summary>
		/// Unregisters the three popups from the shared window manager so it holds none of this
		/// object's windows after destruction.
		/// </summary>
		void OnDestroy()
		{
			Resources.UnloadUnusedAssets();
            CWindowManager.GetInstance().RemoveWnd(m_eraseWnd);
            CWindowManager.GetInstance().RemoveWnd(m_cancelQuestionWnd);
            CWindowManager.GetInstance().RemoveWnd(m_emptyConfirm);
		}

        /// <summary>
        /// Returns the scaled panel width plus one.
        /// </summary>
        public static float GetLeftPanelScaledWidth()
        {
            Rect scaledRect = GetLeftPanelScaledRect();
            return scaledRect.width + 1;
        }

        /// <summary>
        /// Height comes from scaling the panel with a left/centre anchor, but width comes from the
        /// button rect scaled left/top with the buttons' flag, and y is set to the top panel's
        /// height so the box starts just below it.
        /// </summary>
        public static Rect GetLeftPanelScaledRect()
        {
            Rect scaledRect = new Rect(leftPanelBase);
            Rect vertScaledRect = new Rect(rectBtnBase);
            
            ScaleCoordinates2.Instance.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref vertScaledRect, true);
            ScaleCoordinates2.Instance.GetScaleRect(ANCHOR.LEFT, ANCHOR.CENTER, ref scaledRect);
            scaledRect.width = vertScaledRect.width;

            scaledRect.y = presentationTopPanel.GeTopPanelHeight();

            return scaledRect;
        }

        /// <summary>
        /// Scales all rects and skin styles once, then places the vertical line and slide
        /// background against the scaled panel; it needs m_scl and both loaded skins.
        /// </summary>
        private void GuiCorector()
		{
			m_scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref windowRect, true);

			m_scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref rectMsgBtnOk, true);
			m_scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref rectMsgBtnC, true);
			m_scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref rectMsgBtnE, true);
			m_scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref rectMsgLabel, true);
			m_scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref rectMsgPath, true);

			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnPointer, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnPen, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnC1, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnC2, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnC3, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnC4, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnC5, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnClear, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnL, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnT, true);

			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnPointerLine, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnPenLine, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnC5Line, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnLLine, true);

			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnEyeLine, true);

			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnStickerLine, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnChatLine, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnQizLine, true);

			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref toggleRect, true);

			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnStickersBoard, true);
			m_scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.TOP, ref rectBtnShowMessagesOnProjector, true);

			// The style calls scale fonts and offsets of the given skins; each skin must be
			// assigned, since its style is read here.
			m_scl.ScaledStyle(guiSkinEditKey.textField, 21, new Vector2(60, 15));
			m_scl.ScaledStyle(guiSkinEditKey.label, 21, new Vector2(1.68f, 0));
			m_scl.ScaledStyle(guiSkinEditKey.button, 29);

			m_scl.ScaledStyle(rectBtnPointerSkin.button, 8);
			m_scl.ScaledStyle(rectBtnPenSkin.button, 8);

			m_scl.ScaledStyle(rectBtnC1Skin.button, 8);
			m_scl.ScaledStyle(rectBtnC2Skin.button, 8);
			m_scl.ScaledStyle(rectBtnC3Skin.button, 8);
			m_scl.ScaledStyle(rectBtnC4Skin.button, 8);
			m_scl.ScaledStyle(rectBtnC5Skin.button, 8);

			m_scl.ScaledStyle(rectBtnClearSkin.button, 8);
			m_scl.ScaledStyle(rectBtnStickersBoardSkin.button, 8);
			m_scl.ScaledStyle(rectBtnShowMessagesOnProjectorSkin.button, 8);

			m_scl.ScaledStyle(rectBtnLSkin.button, 8);
			m_scl.ScaledStyle(rectBtnTSkin.button, 8);

			m_scl.ScaledStyle(rectBtnReturnSkin.button, 8);

			m_scl.ScaledStyle(rectBtnPointerActSkin.button, 8);
			m_scl.ScaledStyle(rectBtnPenActSkin.button, 8);

			m_scl.ScaledStyle(guiSkinToggle.toggle, 8);

			// Must come after scaling and before the lines below, which place the line and
			// background from this rect.
			leftPanel = GetLeftPanelScaledRect();

			m_scl.ScaleObject("verticalLine");
			GameObject verticalLine = GameObject.Find("verticalLine");
			// Moves the vertical line's x to the panel's right edge, keeping the y, width and
			// height it got from ScaleObject.
			verticalLine.GetComponent<GUITexture>().pixelInset = new Rect(leftPanel.x + leftPanel.width,
				verticalLine.GetComponent<GUITexture>().pixelInset.y,
				verticalLine.GetComponent<GUITexture>().pixelInset.width,
				verticalLine.GetComponent<GUITexture>().pixelInset.height);

			m_scl.ScaleObject("TeacherSlideFon");
			GameObject fon = GameObject.Find("TeacherSlideFon");
			// The background begins right after the line and fills to the screen edge. Example:
			// panel x 0, width 50, line width 2, Screen.width 1280 gives x 52 and width 1228.
			fon.GetComponent<GUITexture>().pixelInset = new Rect(leftPanel.x + leftPanel.width + verticalLine.GetComponent<GUITexture>().pixelInset.width,
				verticalLine.GetComponent<GUITexture>().pixelInset.y,
				Screen.width - leftPanel.x - leftPanel.width - verticalLine.GetComponent<GUITexture>().pixelInset.width,
				verticalLine.GetComponent<GUITexture>().pixelInset.height);
		}

		/// <summary>
		/// Code outside each aStateChange block reapplies tool enabling on every call; the block
		/// inside runs only when the state or the rating/help flags changed, and sets visibility,
		/// clears layers and shows or hides scene objects. Each state branch sets its own full set.
		/// </summary>
		private void ChangeVisibleByPresentationState(bool aStateChange)
		{
			// Table: slide drawing follows the pen and pointer flags, and the slide list shows
			// only when neither tool is on.
			if (presentation.state == EGuiState.Table)
			{
				m_touchDrawer.SetEnabled(bActPen);
				m_touchDrawer.SetVisible(true);
				m_touchPointer.SetEnabled(bActPointer);
				if (aStateChange)
				{
					m_touchDrawForCheck.SetEnabled(false);
					m_touchDrawForCheck.SetVisible(false);
					m_teachDrawer.SetEnabled(false);
					m_teachDrawer.SetVisible(false);

					presentation.ShowObject("studentForCheckDraw", false);

					presentation.ShowObject("horizontalLine", false);
					presentation.ShowObject("verticalLine", true);

					presentation.ShowObject("bottomFon", true);

					presentation.ShowObject("SlideObject", true);
					presentation.ShowObject("SlideObject2", true);
					presentation.ShowObject("SlideObject3", true);

                    stickersManager.transform.Find("Canvas").gameObject.SetActive(false);

				    pnlMessages.SetActive(false);
					ChangeSlideListMode();
				}
			}
			else if (presentation.state == EGuiState.Question)
			{
				// In Question both tools are disabled every call, even if their flags stay on.
				m_touchDrawer.SetEnabled(false);
				m_touchPointer.SetEnabled(false);
				if (aStateChange)
				{
					m_touchDrawForCheck.SetEnabled(false);
					m_touchDrawForCheck.SetVisible(false);
					m_teachDrawer.SetEnabled(false);
					m_teachDrawer.SetVisible(false);

					presentation.ShowObject("studentForCheckDraw", false);

					presentation.ShowObject("horizontalLine", true);
					presentation.ShowObject("verticalLine", true);

					presentation.ShowObject("bottomFon", true);

					presentation.ShowObject("SlideObject", true);
					presentation.ShowObject("SlideObject2", true);
					presentation.ShowObject("SlideObject3", true);

                    stickersManager.transform.Find("Canvas").gameObject.SetActive(false);

                    pnlMessages.SetActive(false);
					ChangeSlideListMode();
				}
			}
			else if (presentation.state == EGuiState.Rating)
			{
				m_touchDrawer.SetEnabled(bActPen);
				m_touchPointer.SetEnabled(bActPointer);
				if (aStateChange)
				{
					// On entering Rating the slide drawer is enabled whatever bActPen is; on later
					// calls the line above sets it from bActPen again.
					m_touchDrawer.SetEnabled(true);
					m_touchDrawForCheck.SetEnabled(false);
					m_touchDrawForCheck.SetVisible(false);
					m_teachDrawer.SetEnabled(false);
					m_teachDrawer.SetVisible(false);

					presentation.ShowObject("studentForCheckDraw", false);

					presentation.ShowObject("horizontalLine", true);
					presentation.ShowObject("verticalLine", true);

					presentation.ShowObject("bottomFon", true);

					presentation.ShowObject("SlideObject", true);
					presentation.ShowObject("SlideObject2", true);
					presentation.ShowObject("SlideObject3", true);

                    stickersManager.transform.Find("Canvas").gameObject.SetActive(false);

                    pnlMessages.SetActive(false);
					ChangeSlideListMode();
				}
			}
			else if (presentation.state == EGuiState.RatingSelectZones)
			{
				m_touchDrawer.SetEnabled(false);
				m_touchPointer.SetEnabled(false);
				// While the empty-zones warning shows, the zones take no marks (ShowEmptyNotification).
				bool zonesEnabled = bActPen && (m_emptyConfirm == null || !m_emptyConfirm.IsShow());
				m_touchDrawForCheck.SetEnabled(zonesEnabled);
				m_teachDrawer.SetEnabled(zonesEnabled);
				m_touchDrawForCheck.SetColor(m_currentSelectedColor);
                m_teachDrawer.SetColor(m_currentSelectedColor);
				if (aStateChange)
				{
                    // Entering zone selection turns the pen on and the pointer off, so the next
                    // call enables the check drawers at once.
                    bActPen = true;
                    bActPointer = false;

					presentation.ShowObject("studentForCheckDraw", true);
					GameObject.Find("studentForCheckDraw").GetComponent<ResultsHandler>().StartSelectZones();

					m_touchDrawer.SetVisible(false);
					m_touchDrawForCheck.SetVisible(true);
					// Both check layers are cleared so marks from a previous check do not carry
					// into this one.
					m_touchDrawForCheck.ClearAll();
					m_teachDrawer.SetVisible(true);
					m_teachDrawer.ClearAll();

					presentation.ShowObject("horizontalLine", true);
					presentation.ShowObject("verticalLine", true);

					presentation.ShowObject("bottomFon", true);

					presentation.ShowObject("SlideObject", true);
					presentation.ShowObject("SlideObject2", true);
					presentation.ShowObject("SlideObject3", true);

                    stickersManager.transform.Find("Canvas").gameObject.SetActive(false);

                    pnlMessages.SetActive(false);
					ChangeSlideListMode();
				}
			}
			else if (presentation.state == EGuiState.StudentAnswerShow)
			{
				m_touchDrawer.SetEnabled(false);
				m_touchPointer.SetEnabled(false);
				if (aStateChange)
				{
					// In StudentAnswerShow the teacher layer is visible but disabled, so its marks
					// show without taking new input.
					bActPen = false;
					bActPointer = false;

					m_touchDrawForCheck.SetEnabled(false);
					m_touchDrawForCheck.SetVisible(false);
					m_teachDrawer.SetEnabled(false);
					m_teachDrawer.SetVisible(true);

					presentation.ShowObject("studentForCheckDraw", true);

					presentation.ShowObject("horizontalLine", true);
					presentation.ShowObject("verticalLine", true);

					presentation.ShowObject("bottomFon", true);

					presentation.ShowObject("SlideObject", true);
					presentation.ShowObject("SlideObject2", true);
					presentation.ShowObject("SlideObject3", true);
					ChangeSlideListMode();
				}
			}
			else if (presentation.state == EGuiState.Rate)
			{
				// Rate hides every presentation element, and CanShowLeftPanel also hides the panel
				// in this state.
				m_touchDrawer.SetEnabled(false);
				m_touchDrawer.SetVisible(false);

				m_touchPointer.SetEnabled(false);
				if (aStateChange)
				{
                    m_touchDrawForCheck.SetEnabled(false);
					m_touchDrawForCheck.SetVisible(false);
					m_teachDrawer.SetEnabled(false);
					m_teachDrawer.SetVisible(false);

					presentation.ShowObject("horizontalLine", false);
					presentation.ShowObject("verticalLine", false);

					presentation.ShowObject("studentForCheckDraw", false);

					presentation.ShowObject("bottomFon", false);

					presentation.ShowObject("SlideObject", false);
					presentation.ShowObject("SlideObject2", false);
					presentation.ShowObject("SlideObject3", false);

					// Called directly, not through ChangeSlideListMode, because Rate never shows
					// the slide list.
					PresentationScript.ShowSlideListMode(false);
				}
			}

			// The background is re-enabled for all states but Rate. When help is active,
			// HidePresentationElements runs later in the same OnGUI call and turns it off again.
			if (presentation.state != EGuiState.Rate)
			{
                GameObject fon = GameObject.Find("TeacherSlideFon");
			    fon.GetComponent<GUITexture>().enabled = true;
			}

		    // Stickers and ShowMessagesOnProjector are checked after the else-if chain; since
		    // presentation.state holds one value, at most one branch runs.
		    if (presentation.state == EGuiState.Stickers)
		    {
                m_touchDrawer.SetEnabled(bActPen);
                m_touchDrawer.SetVisible(true);
                m_touchPointer.SetEnabled(bActPointer);
                if (aStateChange)
                {
                    m_touchDrawForCheck.SetEnabled(false);
                    m_touchDrawForCheck.SetVisible(false);
                    m_teachDrawer.SetEnabled(false);
                    m_teachDrawer.SetVisible(false);

                    presentation.ShowObject("studentForCheckDraw", false);

                    presentation.ShowObject("horizontalLine", false);
                    presentation.ShowObject("verticalLine", true);

                    presentation.ShowObject("bottomFon", false);

                    presentation.ShowObject("SlideObject", false);
                    presentation.ShowObject("SlideObject2", false);
                    presentation.ShowObject("SlideObject3", false);

                    // Only Stickers turns on the stickers canvas; every other branch that handles
                    // a state change turns it off.
                    stickersManager.transform.Find("Canvas").gameObject.SetActive(true);
                    
                    pnlMessages.SetActive(false);
                    
                    ChangeSlideListMode();
                }
		    }

            if (presentation.state == EGuiState.ShowMessagesOnProjector)
            {
                m_touchDrawer.SetEnabled(bActPen);
                m_touchDrawer.SetVisible(true);
                m_touchPointer.SetEnabled(bActPointer);
                if (aStateChange)
                {
                    m_touchDrawForCheck.SetEnabled(false);
                    m_touchDrawForCheck.SetVisible(false);
                    m_teachDrawer.SetEnabled(false);
                    m_teachDrawer.SetVisible(false);

                    presentation.ShowObject("studentForCheckDraw", false);

                    presentation.ShowObject("horizontalLine", false);
                    presentation.ShowObject("verticalLine", true);

                    presentation.ShowObject("bottomFon", false);

                    presentation.ShowObject("SlideObject", true);
                    presentation.ShowObject("SlideObject2", true);
                    presentation.ShowObject("SlideObject3", true);

                    stickersManager.transform.Find("Canvas").gameObject.SetActive(false);

                    // The messages panel is shown only in this state; the other branches hide it
                    // on a state change.
                    pnlMessages.SetActive(true);


                    ChangeSlideListMode();
                }
            }

        }

		private void SetVisibleForHelp(bool aStateChange)
		{
			HidePresentationElements(aStateChange);
		}
        
		/// <summary>
		/// Setting this flag makes OnGUI disable all drawing and pointer input on every call while
		/// it is true.
		/// </summary>
		public void SetShowAllMessages(bool isShow)
		{
			bActShowMessages = isShow;
		}

		/// <summary>
		/// Disables the background and all input on every call; the rest is hidden once, when the
		/// help flag changes.
		/// </summary>
		private void HidePresentationElements(bool aStateChange)
		{
			GameObject fon = GameObject.Find ("TeacherSlideFon");
			fon.GetComponent<GUITexture>().enabled = false;

			m_touchDrawer.SetEnabled(false);
			m_touchDrawer.SetVisible(false);
			m_touchPointer.SetEnabled(false);
			if (aStateChange)
			{
				m_touchDrawForCheck.SetEnabled (false);
				m_touchDrawForCheck.SetVisible (false);
				m_teachDrawer.SetEnabled (false);
				m_teachDrawer.SetVisible (false);

				presentation.ShowObject("horizontalLine", false);
				presentation.ShowObject("verticalLine", false);

				presentation.ShowObject("studentForCheckDraw", false);

				presentation.ShowObject("bottomFon", false);

				presentation.ShowObject("SlideObject", false);
				presentation.ShowObject("SlideObject2", false);
				presentation.ShowObject("SlideObject3", false);

				PresentationScript.ShowSlideListMode(false);
			}
		}

		/// <summary>
		/// The panel is hidden in Rate and while rating, help or tour is on. An active question
		/// still shows it.
		/// </summary>
		private bool CanShowLeftPanel()
		{
            if(presentation.state == EGuiState.Rate)
            {
                return false;
            }
		    if (bActRating || bActHelp || bActTour)
			{
				return false;
			}
		    return true;
		}

		/// <summary>
		/// The slide list shows only in Table with neither pen nor pointer on, so it never covers a
		/// tool in use.
		/// </summary>
		private void ChangeSlideListMode()
		{
            if (presentation.state == EGuiState.Table && !bActPen && !bActPointer)
			{					
                PresentationScript.ShowSlideListMode(true);
			}
			else
			{					
                PresentationScript.ShowSlideListMode(false);
			}
		}

		/// <summary>
		/// Unity may call OnGUI several times per frame, once per GUI event, so every check here
		/// compares with the previous call, not the previous frame.
		/// </summary>
		void OnGUI() 
		{
			// A change of state or of the rating or help flag counts as a state change.
			ChangeVisibleByPresentationState(m_prevPresentState != presentation.state || m_prevActRating != bActRating || m_prevActHelp != bActHelp);
			// The state is stored now, but m_prevActHelp is stored only after SetVisibleForHelp,
			// which still needs the old value to spot the change.
			m_prevPresentState = presentation.state;

			if (bActHelp) 
			{
				// Runs after the state pass, so its hiding overrides whatever that pass showed.
				SetVisibleForHelp(m_prevActHelp != bActHelp);
			}
			m_prevActRating = bActRating;
			m_prevActHelp = bActHelp;

			// Overlay modes disable every drawing and pointer input after the state pass has
			// enabled them, so this must come after it.
			if (bActHelp || bActMoney || bActRating || bActStickers || bActShowMessages)
			{
				m_touchDrawer.SetEnabled(false);
				m_touchPointer.SetEnabled(false);

				m_touchDrawForCheck.SetEnabled(false);
				m_teachDrawer.SetEnabled(false);
			}

			if (CanShowLeftPanel())
			{
				GUI.Box(leftPanel, string.Empty, GUISkinMoneyBoxW.box);
				// Buttons react only outside Question and before the trial is over; otherwise the
				// else branch draws the same buttons and ignores their clicks.
				if (presentation.state != EGuiState.Question && !presentation.bTrialOver)
				{
					activeToggle = GUI.Toggle(toggleRect, activeToggle, " ", guiSkinToggle.toggle);
					if (activeToggle != activeToggleOld)
					{
                        m_slideForAll.SendSlideForAll(activeToggle);
						activeToggleOld = activeToggle;
						Debug.Log("Toogle changed: " + activeToggle);
					}

					// The pointer button toggles bActPointer and applies it at once; turning it on
					// also turns the pen off.
					if (bActPointer)
					{
						if (GUI.Button(rectBtnPointer, "", rectBtnPointerActSkin.button))
						{
							bActPointer = false;
							m_touchPointer.SetEnabled(bActPointer);
                            ChangeSlideListMode();
						}
					}
					else
					{
						if (GUI.Button(rectBtnPointer, "", rectBtnPointerSkin.button))
						{
							bActPointer = true;
                            bActPen = false;
                            m_touchPointer.SetEnabled(bActPointer);
                            ChangeSlideListMode();
						}
					}


					if (bActPen)
					{
						if (GUI.Button(rectBtnPen, "", rectBtnPenActSkin.button))
						{
							// Turning the pen off changes only the flag; the state pass applies it
							// to the drawer on the next call.
							bActPen = false;
                            ChangeSlideListMode();
						}
					}
					else
					{
						if (GUI.Button(rectBtnPen, "", rectBtnPenSkin.button))
						{
							bActPen = true;
							bActPointer = false;
							m_touchPointer.SetEnabled(bActPointer);
                            ChangeSlideListMode();
						}
					}


				    // The stickers button switches presentation.state, so the next call sees a
				    // change and runs that state's full pass.
				    if (bActStickers)
				    {
				        if (GUI.Button (rectBtnStickersBoard, "", rectBtnStickersBoardSkinAct.button))
				        {
				            bActStickers = false;
                            presentation.state = EGuiState.Table;
				        }
				    }
				    else
				    {
				        if (GUI.Button (rectBtnStickersBoard, "", rectBtnStickersBoardSkin.button))
				        {
				            bActStickers = true;
                            bActPointer = false;
                            bActShowMessagesOnProjector = false;
                            presentation.state = EGuiState.Stickers;
				        }
				    }

				    if (bActShowMessagesOnProjector)
				    {
				        if (GUI.Button (rectBtnShowMessagesOnProjector, "", rectBtnShowMessagesOnProjectorSkinAct.button))
				        {
				            bActShowMessagesOnProjector = false;
							bActShowMessages = false;
                            presentation.state = EGuiState.Table;
				        }
				    }
				    else
				    {
				        if (GUI.Button (rectBtnShowMessagesOnProjector, "", rectBtnShowMessagesOnProjectorSkin.button))
				        {
				            bActShowMessagesOnProjector = true;
                            bActPointer = false;
                            bActStickers = false;
                            presentation.state = EGuiState.ShowMessagesOnProjector;
				        }
				    }

                    // TRANSPARENT_COLOR marks "no colour clicked"; a click on any colour button
                    // replaces it, and it is applied after the clear button.
                    Color32 setColor = DrawColors.TRANSPARENT_COLOR;
                    if (activeButton == 1)
                    {
                        // The selected colour is drawn with its "Act" skin, and its click result
                        // is ignored.
                        GUI.Button(rectBtnC1, string.Empty, rectBtnC1SkinAct.button);
                    }
                    else
                    {
					    if (GUI.Button(rectBtnC1, "", rectBtnC1Skin.button))
					    {
                            // Clicking a colour also selects the pen and drops the pointer.
                            bActPen = true;
					        bActPointer = false;
                            activeButton = 1;
                            setColor = DrawColors.DRAW_RED_COLOR;
					    }
                    }

                    if (activeButton == 2)
                    {
                        GUI.Button(rectBtnC2, string.Empty, rectBtnC2SkinAct.button);
                    }
                    else
                    {
					    if (GUI.Button(rectBtnC2, "", rectBtnC2Skin.button))
					    {
                            bActPen = true;
					        bActPointer = false;
                            activeButton = 2;
						    setColor = DrawColors.DRAW_YELLOW_COLOR;
					    }
                    }

					if (activeButton == 3)
					{
						GUI.Button(rectBtnC3, string.Empty, rectBtnC3SkinAct.button);
					}
					else
					{
						if (GUI.Button(rectBtnC3, "", rectBtnC3Skin.button))
						{
							bActPen = true;
							bActPointer = false;
							activeButton = 3;
							setColor = DrawColors.DRAW_GREEN_COLOR;
						}
					}

                    if (activeButton == 4)
                    {
                        GUI.Button(rectBtnC4, string.Empty, rectBtnC4SkinAct.button);
                    }
                    else
                    {
					    if (GUI.Button(rectBtnC4, "", rectBtnC4Skin.button))
					    {
                            bActPen = true;
					        bActPointer = false;
                            activeButton = 4;
						    setColor = DrawColors.DRAW_BLUE_COLOR;
					    }
                    }

                    if (activeButton == 5)
                    {
                        GUI.Button(rectBtnC5, string.Empty, rectBtnC5SkinAct.button);
                    }
                    else
                    {
					    if (GUI.Button(rectBtnC5, "", rectBtnC5Skin.button))
					    {
                            bActPen = true;
					        bActPointer = false;
                            activeButton = 5;
						    setColor = DrawColors.DRAW_BLACK_COLOR;
					    }
                    }

					// The clear button opens the erase popup only in Table, Question, Rating and
					// RatingSelectZones; Clear runs only if the popup confirms.
					if (GUI.Button(rectBtnClear, "", rectBtnClearSkin.button))
					{
						if (presentation.state == EGuiState.Table || presentation.state == EGuiState.Question ||
							presentation.state == EGuiState.Rating || presentation.state == EGuiState.RatingSelectZones)
						{
                            m_eraseWnd.Show();
                            eraseConfWndVisible = true;
						}
					}

					if (!GlobalManager.CompareColors(ref setColor, ref DrawColors.TRANSPARENT_COLOR))
					{
						// Only the slide drawer takes the colour here; the check drawers pick it
						// up from m_currentSelectedColor in the RatingSelectZones branch.
						m_touchDrawer.SetColor(setColor);
                        m_currentSelectedColor = setColor;
                        // A colour click also turns the pen on, as the pen button does.
                        ChangeSlideListMode();
					}

					if (bActQuestion)
					{
						if (GUI.Button(rectBtnL, "", rectBtnLSkinAct.button))
						{
                            // While a question is active this button only opens the confirmation;
                            // CancelQuestion ends it.
                            m_cancelQuestionWnd.Show();
						}
					}
					else
					{
						if (GUI.Button(rectBtnL, "", rectBtnLSkin.button))
						{
                            // Starting a question clears the other mode flags and switches to
                            // Question, which disables both tools on the next call.
                            bActQuestion = true;
							bActMoney = false;
							bActHelp = false;
							bActRating = false;
							bActStickers = false;
							bActMessages = false;
							bActShowMessagesOnProjector = false;
                            presentation.state = EGuiState.Question;
                            // StartQuestion is called on this object's PresentationScript, while
                            // CancelQuestion reaches the one on "Main Camera".
                            GetComponent<PresentationScript>().StartQuestion(QUESTION_TIME, string.Empty, presentation.studentAnswerMode);
						}
					}

					if (bActRating)
					{
						if (GUI.Button(rectBtnT, "", rectBtnTSkinAct.button))
						{
							bActRating = false;
						}
					}
					else
					{
						if (GUI.Button(rectBtnT, "", rectBtnTSkin.button))
						{
							// Turning rating on clears money and help and hides the panel on the
							// next call through CanShowLeftPanel.
							bActRating = true;
							bActMoney=false;
							bActHelp=false;
				            byte[] ResultArray;
				            // Results are serialized with ResultKeeper and sent only when the
				            // state is not already Rating.
				            ResultArray = ResultKeeper.Instance.ToByteArray();
                            if(presentation.state != EGuiState.Rating)
                            {
                                AssemblyCSharp.Participator.Instance.GetTestsSession().SendShowRating(ResultArray, -1);
                            }
						}
					}
				}
				else 
				{
					// Display-only branch: the buttons look as they would when interactive, but
					// every click result is discarded and no flag changes.
					if (bActPointer)
					{
						GUI.Button(rectBtnPointer, string.Empty, rectBtnPointerActSkin.button);
					}
					else
					{
						GUI.Button(rectBtnPointer, string.Empty, rectBtnPointerSkin.button);
					}

					if (bActPen)
					{
						GUI.Button(rectBtnPen, string.Empty, rectBtnPenActSkin.button);
					}
					else
					{
						GUI.Button(rectBtnPen, string.Empty, rectBtnPenSkin.button);
					}

                    GUI.Button(rectBtnC1, string.Empty, rectBtnC1Skin.button);
                    GUI.Button(rectBtnC2, string.Empty, rectBtnC2Skin.button);
                    GUI.Button(rectBtnC3, string.Empty, rectBtnC3Skin.button);
                    GUI.Button(rectBtnC4, string.Empty, rectBtnC4Skin.button);
                    GUI.Button(rectBtnC5, string.Empty, rectBtnC5Skin.button);

					GUI.Button(rectBtnClear, string.Empty, rectBtnClearSkin.button);
					GUI.Button(rectBtnStickersBoard, string.Empty, rectBtnStickersBoardSkin.button);
					GUI.Button(rectBtnShowMessagesOnProjector, string.Empty, rectBtnShowMessagesOnProjectorSkin.button);

					if (bActQuestion)
					{
						GUI.Button(rectBtnL, "", rectBtnLSkinAct.button);
					}
					else
					{
						GUI.Button(rectBtnL, "", rectBtnLSkin.button);
					}

					if (bActRating)
					{
						GUI.Button(rectBtnT, "", rectBtnTSkinAct.button);
					}
					else
					{
						GUI.Button(rectBtnT, "", rectBtnTSkin.button);
					}

					// The toggle shows its value, but the returned value is discarded, so it
					// cannot change here.
					GUI.Toggle(toggleRect, activeToggle, " ", guiSkinToggle.toggle);
				}

				// The separators are drawn in both branches, after the buttons.
				GUI.Box(rectBtnPenLine, string.Empty, line.box);
				GUI.Box(rectBtnC5Line, string.Empty, line.box);
				GUI.Box(rectBtnPointerLine, string.Empty, line.box);
				GUI.Box(rectBtnEyeLine, string.Empty, line.box);
				GUI.Box(rectBtnStickerLine, string.Empty, line.box);

				GUI.Box(rectBtnChatLine, string.Empty, line.box);

				GUI.Box(rectBtnQizLine, string.Empty, line.box);
				GUI.Box(rectBtnLLine, string.Empty, line.box);
			}
		}

        private void CancelClear()
        {
            eraseConfWndVisible = false;
        }

		/// <summary>
		/// Called by the erase popup. It clears the slide drawer in Table, Question and Rating, and
		/// both check layers in RatingSelectZones; in other states only the flags change.
		/// </summary>
		public void Clear()
		{
            eraseConfWndVisible = false;
			// Set here and not reset in this class.
			bActClear = true;

			if (presentation.state == EGuiState.Table)
			{
				m_touchDrawer.SetClear();
			}
			else if (presentation.state == EGuiState.Question)
			{
				m_touchDrawer.SetClear();
			}
			else if (presentation.state == EGuiState.Rating)
			{
				m_touchDrawer.SetClear();
			}
			else if (presentation.state == EGuiState.RatingSelectZones)
			{
				// The student-check layer takes SetClear while the teacher layer takes ClearAll.
				m_touchDrawForCheck.SetClear();
				m_teachDrawer.ClearAll();
			}
		}

		/// <summary>
		/// Quiz cancel resets to Table. Only a running question is terminated on the main camera; an
		/// ended one (check, results) keeps its id and its answers.
		/// </summary>
		private void CancelQuestion()
		{
            // Read before the state is reset to Table, since it depends on the old state.
            bool ended = presentation.state == EGuiState.RatingSelectZones || presentation.state == EGuiState.StudentAnswerShow;
            presentation.state = EGuiState.Table;
            bActQuestion = false;
			if (!ended)
				GameObject.Find("Main Camera").GetComponent<PresentationScript>().TerminateQuestion();
		}

		/// <summary>
		/// Creates the popup on first use, binding ResultsHandler.CheckAgain and
		/// ContinueSelectAnswers as its callbacks, then disables both check layers and shows it.
		/// </summary>
		public void ShowEmptyNotification()
		{
            if (m_emptyConfirm == null)
            {
                m_emptyConfirm = new PopupWnd();
                m_emptyConfirm.SetParams(ScaleCoordinates2.Instance, 460, 230, "Warning",
                    "You don't have painted anything", 168, 2,
                    GameObject.Find("studentForCheckDraw").GetComponent<ResultsHandler>().CheckAgain, ContinueSelectAnswers, "Skip", "Cancel");
            }
		    // Disables the layers now; while the popup shows, OnGUI also keeps them off through
		    // the IsShow check.
		    m_teachDrawer.SetEnabled(false);
            m_touchDrawForCheck.SetEnabled(false);
            m_emptyConfirm.Show();
	    }
        
	    /// <summary>
	    /// Popup callback: re-enables both check layers at once. On the next call, the
	    /// RatingSelectZones branch again sets them from bActPen.
	    /// </summary>
	    private void ContinueSelectAnswers()
	    {
            Debug.Log("ContinueSelectAnswers");
            m_teachDrawer.SetEnabled(true);
            m_touchDrawForCheck.SetEnabled(true);
        }
	}
}
