/*
 * Runs the screen where a presentation is chosen and uploaded, either as a local file picked in a
 * file browser or as a link typed into a popup, for the teacher and projector roles. Start builds
 * the browser, the popups and the scaled layout, and one int field, state, decides what OnGUI
 * draws and what Update checks each frame. A chosen file or link goes through FileStartLoading,
 * which uploads at once or, for the teacher, reconnects the uploader and uploads from its login
 * callback. OnFileUploaded marks a matching result and Update finishes it, while a nonzero
 * presentation.errorCode drives the error popup until SetNoError returns to the start state.
 */
using System;
using System.IO;
using UnityEngine;
using Assets.common;
using Assets.Server;
using Assets.FileBrowser.Script;
using AssemblyCSharp;
using Assets.Proektor;

namespace Assets.Teacher.scripts
{
	public class loadPresent : MonoBehaviour
	{
		/// <summary>
		/// Layout rectangles in design coordinates; GuiCorector rescales each one in place to the
		/// screen once, from Start, so reassigning one later leaves it unscaled.
		/// </summary>
		Rect rectTopBox = new Rect (0, 0, 1024, 30);
		Rect rectLoadDiskBtn = new Rect (287, 265, 163, 163);
		Rect rectLoadCloudBtn = new Rect (568, 265, 163, 163);
		Rect rectLoadDiskLabel = new Rect (287, 300+155, 163, 150);
		Rect rectLoadCloudLabel = new Rect (568, 300+155, 150, 163);
		Rect rectStopBtn = new Rect (440, 580+45, 150, 44);
		Rect rectLabel1 = new Rect (100, 80, 824, 160);
		Rect rectLabel2 = new Rect (100, 80-20+60, 824, 70);
		Rect rectProgressBar = new Rect (200, 314, 625, 44);
		Rect rectProgressBarProgress = new Rect (200, 315, 190, 42);
		Rect rectProgressLabel = new Rect (200, 360, 625, 40);
		Rect rectKeyInfo = new Rect (200, 465, 625, 46);
		Rect rectNameBox = new Rect (200, 270, 30, 30);
		Rect rectNameLabel = new Rect (200+50, 265, 770, 40);
		Rect rectTopLabel = new Rect (312, 0, 400, 35);
		Rect rectProp = new Rect (990, 0, 35, 35);

		string sMsgNameInfo = string.Empty;

		/// <summary>
		/// Values for state: 11 and 12 mark the disk browser and the link popup as open, 2 an
		/// upload in progress, and 4 a failed one. 21 and 22 are only passed to FileStartLoading to
		/// tell a disk upload from a link upload and are never stored in state.
		/// </summary>
		int LOAD_URL_STATE = 12;
		int LOAD_DISC_STATE = 11;
		int START_LOAD_URL_STATE = 22;
		int START_LOAD_DISC_STATE = 21;
		int LOADING_STATE = 2;
		int DISABLE_LOADING_STATE = 3;
		int LOADING_STATE_ERR = 4;

		/// <summary>
		/// Starts at 0, the same value as START_STATE, so the screen opens on the choice of source.
		/// </summary>
		public int state;

		/// <summary>
		/// Never assigned, so it keeps the default 0; every step back to the choice screen sets
		/// state to 0.
		/// </summary>
		int START_STATE;

		public GUISkin guiLoadDisk;
		public GUISkin guiLoadCloud;
		public GUISkin guiSkinName;
		GUISkin guiTopBox;
		public GUISkin guiBlueButton;
		public GUISkin guiBlueButtonSmall;
		public GUISkin guiProgressBar;
		public GUISkin guiProgressBarProgress;
		public GUISkin guiProgressLabel;
		public GUISkin guiKeyInfo;
		public GUISkin Label12;
		public GUISkin guiProp;
        GUISkin guiCloseRed;
        GUISkin guiFonLoad;
        GUISkin popupWndPart1Skin;
        GUISkin guiRedBox;
		GUISkin guiRedError;
		GUISkin guiSkinEditKey;

        GUIStyle m_iPadBtnStyle;
        GUIStyle m_iPadBtnLabelStyle;
        GUIStyle m_demoBtnLabelStyle;
		
		
		ScaleCoordinates2 slc;
		
		/// <summary>
		/// Static, so every instance shares one error popup; Start replaces it and OnDestroy
		/// removes it from the window manager.
		/// </summary>
		static PopupWndBase errorWnd;
		/// <summary>
		/// Last errorCode seen by ShowErrorIfNeed; it starts at 0, so the popup appears only when
		/// the code changes to a nonzero value.
		/// </summary>
		int currentLoadError;
		/// <summary>
		/// tick runs every 0.1 s, so 600 ticks fill the progress bar after 60 seconds; after that
		/// the bar stays full while the time text keeps counting.
		/// </summary>
		int maxProgress = 600;
		int progress = 0;
		string timeStr;
		string KeyInfoStr;
		int bar_slider_width = 190;
		/// <summary>
		/// Set by OnFileUploaded when a result belongs to the current upload; Update consumes it
		/// and clears it in the same frame.
		/// </summary>
		bool bMineLoaded = false;
		/// <summary>
		/// True while a disk upload runs; the Cancel button uses it to reset the upload queue and
		/// reconnect, and OnFileUploaded clears it.
		/// </summary>
		bool bLoadFromDisc = false;
		string m_currentFilePath = string.Empty;
		
		Assets.FileBrowser.Script.FileBrowser fileBrowser;
		Rect m_loadDiskBackRect;
		Rect m_loadDiskTopRect;
		Rect m_loadDiskContentRect;
		Rect m_loadDiskExitRect;
		Rect m_loadDiskLoadBtnRect;
		Rect m_loadDiskCancelBtnRect;
		Rect m_loadWndHLineRect;
		Rect m_loadWndVLineRect;
		PopupWndBase cloudLoadWnd;
		SlideLoaderFirstPreview m_previewLoader;

		/// <summary>
		/// Set by OnGetPreviewFile; once it is true, the teacher's Update saves the presentation
		/// and leaves for the teacher key scene.
		/// </summary>
		bool m_allPresentationDataLoaded;
		AssemblyCSharp.Participator m_participator;
		Assets.Server.ResLoader m_resLoader;
		
		GUIButton m_loadDemoBtn;
		Texture2D m_loadDemoTex;

		Texture2D m_copyLinkHelpTex;
		Rect rectiPadCloudBtn;
		Rect rectiPadHelpCloudImg;
		
		void Start()
		{
			// Reopens the browser at the last saved directory and falls back to the browser's
			// default when the pref is missing or empty.
			if(PlayerPrefs.HasKey("currentDirectory"))
			{
				if(PlayerPrefs.GetString("currentDirectory") != null && PlayerPrefs.GetString("currentDirectory") != string.Empty)
				{
					fileBrowser = new Assets.FileBrowser.Script.FileBrowser(PlayerPrefs.GetString("currentDirectory"));
				}
				else
				{
					fileBrowser = new Assets.FileBrowser.Script.FileBrowser();
				}
			}
			else
			{
				fileBrowser = new Assets.FileBrowser.Script.FileBrowser();
			}
			
			// Loaded before GuiCorector, which scales this skin's label. The same holds for the
			// edit-key, red-error and popup skins below, so GuiCorector has to stay after these
			// loads.
			guiTopBox = Resources.Load<GUISkin>("Teacher/skins/GUISkinBlueBox");
			
			m_allPresentationDataLoaded = false;
			m_previewLoader = null;
			m_loadDemoBtn = new GUIButton ();
			slc = ScaleCoordinates2.Instance;
			
			// The teacher replaces any earlier uploader session and binary state manager with a
			// new uploader login, whose result lands in onUploaderLoginSuccess or
			// onUploaderLoginFailed.
			if (presentation.IsTeacher())
			{
				Participator.KillInstanceIfNeeded(TestsSession.TYPE_UPLOADER);
				Assets.common.BinaryStateManager.KillInstance();
				Assets.Student.Login.CreateUploader(new EventHandler(onUploaderLoginSuccess), new EventHandler(onUploaderLoginFailed));
			}
			m_participator = Participator.Instance;
			KeyClosedHandler.Instance.SetAppHandler();
			m_resLoader = ResLoader.GetInstance();
			ResLoader.Instance.Init();
			// Upload results come back through OnFileUploaded; FileStartLoading sets this handler
			// again before each teacher upload.
			m_resLoader.evOnFileUploaded = new System.EventHandler(OnFileUploaded);

			rectiPadCloudBtn = new Rect(215, 310, 400, 105);
			rectiPadHelpCloudImg = new Rect (705, 203, 240, 340);
			
			// The projector's disk window has its own title bar, close icon and small buttons. The
			// other layout divides the window bottom with a vertical line, and GuiCorector derives
			// the title and button rects from these lines.
			if (presentation.IsProjector ())
			{
				m_loadDiskBackRect = new Rect (300, 70, 416, 641);
				m_loadDiskTopRect = new Rect (0, 0, m_loadDiskBackRect.width, 32);
				m_loadDiskExitRect = new Rect(m_loadDiskBackRect.width - 6 - 45, 0, 46, 22);
				m_loadDiskContentRect = new Rect (12, 12+m_loadDiskTopRect.height
				                                  ,m_loadDiskBackRect.width - 12 - 12
				                                  ,m_loadDiskBackRect.height - 12 - 94);
				m_loadDiskCancelBtnRect = new Rect (m_loadDiskBackRect.width - 94 - 12, m_loadDiskBackRect.height - 44, 94, 28);
				m_loadDiskLoadBtnRect = new Rect (m_loadDiskCancelBtnRect.x - 94 - 15, m_loadDiskBackRect.height - 44, 94, 28);
			}
			else
			{
				m_loadDiskBackRect = new Rect (283, 76, 459, 617);
				m_loadDiskContentRect = new Rect (14, 14
				                                  ,m_loadDiskBackRect.width - 14 - 14
				                                  ,m_loadDiskBackRect.height - 14- 14 - 2 - 59);
				m_loadWndVLineRect = new Rect (m_loadDiskBackRect.width/2-1, m_loadDiskBackRect.height - 60, 2, 60);
				m_loadWndHLineRect = new Rect (0, m_loadDiskBackRect.height - 61, m_loadDiskBackRect.width, 2);
			}
			
			// In the projector's load state, this scene's "Main Camera Load" has both its
			// rendering and its audio listener switched off.
			if (presentation.state == presentation.PROJECTOR_LOAD_PRESENT_STATE)
			{
				GameObject customMainCamera = GameObject.Find("Main Camera Load");
				customMainCamera.GetComponent<AudioListener>().enabled = false;
				customMainCamera.GetComponent<Camera>().enabled = false;
			}
			
			guiSkinEditKey = Resources.Load<GUISkin>("Student/skins/GUISkinEditKey");
			guiRedError = Resources.Load<GUISkin>("Teacher/skins/GUISkinRedError");
			guiRedBox = Resources.Load<GUISkin>("Teacher/skins/GUISkinRedBox");
			
			m_loadDemoTex = Resources.Load<Texture2D>("common/img/b_loadDemo");
			m_copyLinkHelpTex = Resources.Load<Texture2D>(Translate.Instance.T("common/img/ipad_dropbox_en"));
			if (presentation.IsProjector())
			{
				popupWndPart1Skin = Resources.Load<GUISkin>("Proektor/skins/GUISkinProektorPopupWndPart1");
				guiCloseRed = Resources.Load<GUISkin>("Proektor/skins/guiKeyBoxClose");
			}
			else
			{
				popupWndPart1Skin = Resources.Load<GUISkin>("common/skins/GUISkinPopupEditWndPart1");
				guiFonLoad = Resources.Load<GUISkin>("common/skins/GUISkinPopupEditWndPart2");
			}

            // Needs the rects set above, the loaded skins and fileBrowser, because it also hands
            // popup button styles to the browser.
            GuiCorector();

			if (presentation.IsProjector())
				errorWnd = new ProektorPopupWnd();
			else
				errorWnd = new PopupWnd();
			// Nothing is shown yet; ShowErrorIfNeed fills in the message later, and SetNoError
			// runs when the popup is confirmed.
			errorWnd.SetParams(slc, string.Empty, string.Empty, 1, SetNoError);
			
			// Calls tick at once and then every 0.1 seconds for the life of this component; tick
			// drives the progress bar and the time text.
			InvokeRepeating("tick", 0, 0.1f);

            if (presentation.IsTeacher())
            {
				Application.LoadLevelAdditive("topPanelScene");
            }

			// Reads the width only after GuiCorector has scaled it.
			bar_slider_width = (int)rectProgressBarProgress.width;
			progress = 0;
			
			// No presentation ID is held at first, so OnFileUploaded accepts any result until
			// FileStartLoading requests one.
			PresentationIdGenerator.Instance.ResetPresentationID();
			
			PreloaderCenter.visible = false;
			if (presentation.IsTeacher())
			{
				cloudLoadWnd = new PopupLoadWnd();
				cloudLoadWnd.SetParams(slc, 660, 220, "Link to presentation", string.Empty, 158, 2, null, Cancel);
			}
			else
			{
				cloudLoadWnd = new ProektorPopupLoadWnd();
				cloudLoadWnd.SetParams(slc, 436, 180, "Loading", string.Empty, 127, 2, null, Cancel);
				((ProektorPopupLoadWnd)cloudLoadWnd).textHelp = Translate.Instance.T ("Enter a link to the presentation");
			}
			// Confirming the link popup calls Upload, with the entered link as the sender.
			cloudLoadWnd.evOnYes = new System.EventHandler (Upload);
			// Only the teacher opens a source directly from the scene name; the projector shows
			// the choice buttons instead.
			if (!presentation.IsTeacher())
				return;
			
			if (Application.loadedLevelName == "loadPresentation")
			{
				GoToDropBox();
			}
			if (Application.loadedLevelName == "loadPresentationFindFile")
			{
				GoToFindFile();
			}
		}
		
		/// <summary>
		/// Cancel hook of the link popup: it goes back to the choice, and for the teacher it also
		/// clears the typed link so the popup opens empty next time.
		/// </summary>
		public void Cancel()
		{
			state = START_STATE;
			if (presentation.IsTeacher())
				((PopupLoadWnd)cloudLoadWnd).ClearText();
		}
		/// <summary>
		/// The popup passes the link as the sender; an empty link just returns to the choice screen
		/// without starting an upload.
		/// </summary>
		public void Upload (object sender, EventArgs e)
		{
			string aFilePath = (string)sender;
			if (aFilePath.Length == 0)
			{
				state = START_STATE;
			}
			else
			{
				sMsgNameInfo = aFilePath;
				
				// Only the display copy goes through InscribeString with 75; the full link goes to
				// FileStartLoading.
				sMsgNameInfo = GlobalManager.InscribeString(sMsgNameInfo, 75);
				FileStartLoading(START_LOAD_URL_STATE, aFilePath);
			}
		}
		
		/// <summary>
		/// Takes both popups out of the shared window manager, so it no longer holds windows of
		/// this screen.
		/// </summary>
		void OnDestroy()
		{
			Resources.UnloadUnusedAssets ();
			Assets.common.CWindowManager.GetInstance().RemoveWnd(errorWnd);
			Assets.common.CWindowManager.GetInstance().RemoveWnd(cloudLoadWnd);
		}
		
		/// <summary>
		/// Sizes the bar from progress and builds the elapsed time from it. Update holds progress
		/// at 0 outside LOADING_STATE, so the time shown is the time spent uploading.
		/// </summary>
		void tick()
		{
			progress++;
			if (progress < maxProgress)
			{
				// Uses float math on the scaled width: at progress 150 the bar is 150/600 of the
				// full width, one quarter.
				rectProgressBarProgress.width = rectProgressBar.width * progress/maxProgress;
			}
			else
			{
				rectProgressBarProgress.width = rectProgressBar.width;
			}
			
			timeStr = Translate.Instance.T("Loading") + " ";
			KeyInfoStr = Translate.Instance.T("The key is valid for 1 month.") + " ";
			
			// progress counts tenths of a second. For example, progress 725 gives i 72, minutes
			// (72 - 12)/60 = 1 and seconds 72 - 60 = 12, shown as "01:12" after the loading text.
			int i = progress/10;
			int minutes = (i - i % 60)/60;
			int seconds = i - 60 * minutes;
			if (minutes < 10) timeStr += "0";
			timeStr += minutes + ":";
			if (seconds < 10) timeStr += "0";
			timeStr += seconds;
		}
		
		/// <summary>
		/// The key, question, participant and resource loader singletons are advanced from here
		/// each frame.
		/// </summary>
		void Update()
		{
			KeyClosedHandler.Instance.Update();
			QuestionStateHandler.Instance.Update();
			m_participator.Update();
			m_resLoader.Update();
            // Any non-empty current slide path ends the wait below, not only one set by this
            // screen's upload.
            bool isLoaded = presentation.currentSlidePath != string.Empty;
			
			if (state == LOAD_DISC_STATE)
			{
				fileBrowser.Update();
			}
			
			// A nonzero errorCode during an upload moves state to the error value, which hides the
			// progress view.
			if (state == LOADING_STATE && presentation.errorCode != 0)
			{
				state = LOADING_STATE_ERR;
			}

			if (state != LOADING_STATE)
			{
				progress = 0;
			}

            // For the teacher, OnGetPreviewFile sets the flag that the block further down acts on
            // in the same frame. For the projector, once a path is known in the load state, the
            // first slide is sent only if this screen uploaded it, and presentation.state moves on
            // either way.
            if (bMineLoaded || isLoaded)
            {
                if (bMineLoaded && presentation.IsTeacher())
                {
                    OnGetPreviewFile(null, null);
                }
				if (presentation.IsProjector() && presentation.state == presentation.PROJECTOR_LOAD_PRESENT_STATE && presentation.curPresentPath != string.Empty)
				{
					if (bMineLoaded)
                        m_participator.GetTestsSession().SendShowSlide(presentation.GetSlidePath(1));
					presentation.state = presentation.PROJECTOR_LOAD_END_PRESENT_STATE;
				}
				bMineLoaded = false;
			}
			
			if (m_allPresentationDataLoaded && presentation.IsTeacher())
			{
				
				// Builds the date as day, month and year joined by dots, with day and month padded
				// to two digits, so day 5 becomes "05".
				int dayN = System.DateTime.Now.Day;
				string presentDate = dayN.ToString();
				if (dayN < 10)
				{
					presentDate = "0"+dayN;
				}
				int monthN = System.DateTime.Now.Month;
				if (monthN < 10)
				{
					presentDate = presentDate + ".0" + monthN;
				}
				else
				{
					presentDate = presentDate + "." +  monthN;
				}
				presentDate = presentDate + "." + System.DateTime.Now.Year;
				
				// Stores the path, name, date and slide count of the last presentation, confirms
				// the upload to the session, and sets the load flag before switching to the
				// teacher key scene.
				GlobalManager.DemoPPTNow = false;
				PlayerPrefs.SetString("teacherLastPresent", presentation.curPresentPath);
				PlayerPrefs.SetString("teacherLastPresentName", presentation.presentationName);
				PlayerPrefs.SetString("teacherLastPresentDate", presentDate);
				PlayerPrefs.SetInt("teacherLastPresentSlideCount", presentation.slideCount);
				PlayerPrefs.Save();
				m_participator.GetTestsSession().SendConfirmUploadFile(presentation.curPresentPath);
                GlobalManager.isNeedLoad = true;
                Application.LoadLevel("teacherKey");
            }
		}

		/// <summary>
		/// Ends an upload on the teacher side: setting progress to maxProgress shows a full bar,
		/// and the flag makes Update save the presentation and switch scenes.
		/// </summary>
		void OnGetPreviewFile(object sender, System.EventArgs e) {
			Debug.Log("OnGetPreviewFile loader");
			m_allPresentationDataLoaded = true;
			progress = maxProgress;
		}
		
		/// <summary>
		/// Scales all layout rects and skin styles to the screen. The disk window's inner rects are
		/// relative to the window, so a second ScaleCoordinates scales them, mapping the window's
		/// design size to its scaled size; the copy taken before scaling holds the design size.
		/// </summary>
		void GuiCorector()
		{
			ScaleCoordinates.Instance.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectTopBox);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectLoadDiskBtn, true);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectLoadCloudBtn, true);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectLoadDiskLabel, true);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectLoadCloudLabel, true);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectStopBtn);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectLabel1);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectLabel2);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectProgressBar);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectProgressBarProgress);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectProgressLabel);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectKeyInfo);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectTopLabel);
			slc.GetScaleRect (ANCHOR.RIGHT, ANCHOR.TOP, ref rectProp, true);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectNameBox);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectNameLabel);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectiPadCloudBtn, true);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref rectiPadHelpCloudImg, true);
			
			// Aligns the name box with the scaled progress bar. The label starts 1.6 box widths to
			// the right, measured before the box is made square, and runs to 5 px short of the
			// screen edge.
			rectNameBox.x = rectProgressBar.x;
			rectNameLabel.x = rectNameBox.x + rectNameBox.width * 1.6f;
			rectNameLabel.width = Screen.width - 5 - rectNameLabel.x;
			rectNameBox.width = rectNameBox.height;
			
			Rect rectScaleSourceCoord = new Rect (m_loadDiskBackRect);
			slc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref m_loadDiskBackRect, true);
			ScaleCoordinates sc = new ScaleCoordinates ((int)rectScaleSourceCoord.width, (int)rectScaleSourceCoord.height
			                                            , (int)m_loadDiskBackRect.width, (int)m_loadDiskBackRect.height);
			sc.GetScaleRect (ANCHOR.CENTER, ANCHOR.CENTER, ref m_loadDiskContentRect, true);
				
			if (presentation.IsProjector ())
			{
				sc.GetScaleRect (ANCHOR.LEFT, ANCHOR.TOP, ref m_loadDiskTopRect, true);
				sc.GetScaleRect (ANCHOR.LEFT, ANCHOR.TOP, ref m_loadDiskExitRect, true);
				sc.GetScaleRect (ANCHOR.LEFT, ANCHOR.BOTTOM, ref m_loadDiskLoadBtnRect, true);
				sc.GetScaleRect (ANCHOR.LEFT, ANCHOR.BOTTOM, ref m_loadDiskCancelBtnRect, true);
				// The projector's title separator sits at the scaled height of its 32-unit title
				// bar and is one scaled unit thick.
				m_loadWndHLineRect = new Rect (0, sc.GetScaleH (32), m_loadDiskBackRect.width, sc.GetScaleH (1));
			}
			else
			{
				// Scaled lines stay at least 2 px thick. The title area ends where the horizontal
				// line starts; below that line, cancel fills the part left of the vertical line
				// and load fills the part to its right, down to the window bottom.
				sc.GetScaleRect (ANCHOR.CENTER, ANCHOR.BOTTOM, ref m_loadWndHLineRect);
				if (m_loadWndHLineRect.height < 2)
					m_loadWndHLineRect.height = 2;
				sc.GetScaleRect (ANCHOR.CENTER, ANCHOR.BOTTOM, ref m_loadWndVLineRect);
				if (m_loadWndVLineRect.width < 2)
					m_loadWndVLineRect.width = 2;
				m_loadWndVLineRect.height = m_loadDiskBackRect.height - m_loadWndVLineRect.y;
				m_loadDiskTopRect = new Rect (0, 0, m_loadDiskBackRect.width, m_loadWndHLineRect.y);
				m_loadDiskLoadBtnRect = new Rect (m_loadWndVLineRect.x+m_loadWndVLineRect.width
				                                  , m_loadWndHLineRect.height+m_loadWndHLineRect.y
				                                  , m_loadDiskBackRect.width - m_loadWndVLineRect.x-m_loadWndVLineRect.width
				                                  , m_loadDiskBackRect.height-m_loadWndHLineRect.height-m_loadWndHLineRect.y);
				m_loadDiskCancelBtnRect = new Rect (0, m_loadWndHLineRect.height+m_loadWndHLineRect.y
				                                    , m_loadWndVLineRect.x
				                                    , m_loadDiskBackRect.height-m_loadWndHLineRect.height-m_loadWndHLineRect.y);
			}
			
			// Each style is rescaled in place through ScaledStyle, so the change affects every
			// user of these skin assets.
			slc.ScaledStyle(guiLoadDisk.button, 8);
			slc.ScaledStyle(guiLoadDisk.label, 26);
			slc.ScaledStyle(guiLoadCloud.button, 8);
			slc.ScaledStyle(guiLoadCloud.label, 26);
			slc.ScaledStyle(guiSkinName.box, 8);
			slc.ScaledStyle(guiSkinName.label, 20);
			slc.ScaledStyle(guiSkinName.button, 8);
			slc.ScaledStyle(guiTopBox.label, 26);
			slc.ScaledStyle(guiBlueButton.button, 20);
			slc.ScaledStyle(guiBlueButtonSmall.button, 16);
			
			slc.ScaledStyle(guiProgressBar.box, 8);
			slc.ScaledStyle(guiProgressBarProgress.box, 8);
			slc.ScaledStyle(guiProgressLabel.label, 20);
			slc.ScaledStyle(guiKeyInfo.label, 20);
			slc.ScaledStyle(Label12.label, 42);
			slc.ScaledStyle(guiProp.button, 13);

			slc.ScaledStyle(popupWndPart1Skin.button, 15);
			slc.ScaledStyle(popupWndPart1Skin.label, 20);
			slc.ScaledStyle(guiSkinEditKey.button, 29);
			slc.ScaledStyle(guiSkinEditKey.label, 29);
			slc.ScaledStyle(guiRedError.label, 20);
			// The browser's select and cancel buttons use the popup's button style.
			fileBrowser.cancelStyle = popupWndPart1Skin.button;
			fileBrowser.selectStyle = popupWndPart1Skin.button;
		}

        /// <summary>
        /// Returns false on Android, in the Windows editor and player, in the OSX player, or in the
        /// projector's load state. On any other platform only the cloud button is offered.
        /// </summary>
        private bool ShowOnlyCloudBtn()
        {
            if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.OSXPlayer
            || presentation.state == presentation.PROJECTOR_LOAD_PRESENT_STATE)
            return false;

            return true;
        }

        /// <summary>
        /// Called from every OnGUI; the null checks mean each style is built only once, on the
        /// first call.
        /// </summary>
        private void InitStyles() {
            Texture2D tex;

            if (m_iPadBtnStyle == null) {
                tex = Resources.Load<Texture2D>("common/img/b_loadCloud_new");
                m_iPadBtnStyle = GlobalManager.CreateButtonStyle(tex, new RectOffset(0,0,0,0));
                m_iPadBtnStyle.active.background = GlobalManager.MakeTex(2, 2, new Color32(87, 205, 255, 255));
            }


            if (m_iPadBtnLabelStyle == null) {
                m_iPadBtnLabelStyle = GlobalManager.CreateLabelStyle(Resources.Load<Font>("common/font/HelveticaNeueCyr-Light"), 28, new Color32(0xff, 0xff, 0xff, 0xff), TextAnchor.MiddleLeft, slc);
            }

            if (m_demoBtnLabelStyle == null) {
                m_demoBtnLabelStyle = GlobalManager.CreateLabelStyle(Resources.Load<Font>("common/font/HelveticaNeueCyr-Light"), 28, new Color32(0x46, 0xAF, 0xED, 0xff), TextAnchor.MiddleLeft, slc);
            }
        }

        /// <summary>
        /// Entered from the choice buttons or, for the teacher, from the scene name; OnGUI returns
        /// state to START_STATE once the popup is no longer shown.
        /// </summary>
        public void GoToDropBox() {
            state = LOAD_URL_STATE;
            cloudLoadWnd.Show();
        }

        /// <summary>
        /// While this state lasts, OnGUI draws the disk browser and Update advances it.
        /// </summary>
        public void GoToFindFile() {
            state = LOAD_DISC_STATE;
        }

        private void LoadByCloudURL() {
        }

        /// <summary>
        /// Draws the choice of source on the non-teacher side only; clicks are ignored while the
        /// browser or the popup is already open.
        /// </summary>
        private void DrawLoadBuutons() {
            LoadByCloudURL();

            if (presentation.IsTeacher())
                return;

            if (state == START_STATE || state == LOAD_DISC_STATE || state == LOAD_URL_STATE) {
                GUI.Label(rectLabel1, Translate.Instance.T("To proceed with the upload presentation."), Label12.label);

                // Placed near the bottom of the screen and centred horizontally; in the cloud-only
                // layout it moves under the cloud button instead.
                Rect loadDemoBtnVisibleRect = new Rect(0, slc.GetScaleY(ANCHOR.BOTTOM, 590), slc.GetScaleW(300, true), slc.GetScaleH(100, true));
                loadDemoBtnVisibleRect.x = Screen.width/2 - loadDemoBtnVisibleRect.width/2;

                if (ShowOnlyCloudBtn()) {
                    // Only cloud loading screen.
                    if (GUI.Button(rectiPadCloudBtn, string.Empty, m_iPadBtnStyle)) {
                        if (state != LOAD_DISC_STATE && state != LOAD_URL_STATE)
                            GoToDropBox();
                    }

                    GUI.DrawTexture(rectiPadHelpCloudImg, m_copyLinkHelpTex);
                    // The label starts 30% into the button and covers the rest of its width.
                    Rect rectCloudLabel = new Rect(
                        rectiPadCloudBtn.x + rectiPadCloudBtn.width * 0.3f,
                        rectiPadCloudBtn.y + rectiPadCloudBtn.height * 0.05f,
                        rectiPadCloudBtn.width * 0.7f,
                        rectiPadCloudBtn.height
                        );
                    GUI.Label(rectCloudLabel, Translate.Instance.T("Load from cloud"), m_iPadBtnLabelStyle);

                    loadDemoBtnVisibleRect.x = rectiPadCloudBtn.x + rectiPadCloudBtn.width/2 - loadDemoBtnVisibleRect.width/2;
                    loadDemoBtnVisibleRect.y = slc.GetScaleY(ANCHOR.BOTTOM, 518);
                }
                else {
					if (GUI.Button (rectLoadDiskBtn, string.Empty, guiLoadDisk.button)) {
						if (state != LOAD_DISC_STATE && state != LOAD_URL_STATE)
							GoToFindFile ();
					}
					if (GUI.Button (rectLoadCloudBtn, string.Empty, guiLoadCloud.button)) {
						if (state != LOAD_DISC_STATE && state != LOAD_URL_STATE) {
							GoToDropBox ();
						}
					}
                    GUI.Label(rectLoadDiskLabel, Translate.Instance.T("Loading from") + "\n" + Translate.Instance.T("the disk"), guiLoadDisk.label);
                    GUI.Label(rectLoadCloudLabel, Translate.Instance.T("Loading from") + "\n" + Translate.Instance.T("the cloud"), guiLoadCloud.label);
                }

                if (presentation.IsTeacher()) {
                    if (m_loadDemoBtn.DrawButton(loadDemoBtnVisibleRect, m_loadDemoTex))
                        {
                            GlobalManager.DemoPPTNow = true;
                            Application.LoadLevel("teacherKeySkipToPPT");
                        }

                    Rect loadDemoBtnLabelRect = new Rect(loadDemoBtnVisibleRect);
                    loadDemoBtnLabelRect.x = loadDemoBtnLabelRect.x + loadDemoBtnLabelRect.width * 0.33f;
                    loadDemoBtnLabelRect.width *= 0.66f;
                    GUI.Label(loadDemoBtnLabelRect, Translate.Instance.T("Load demo"), m_demoBtnLabelStyle);
                }
            }
        }

		/// <summary>
		/// Draws only in the projector's load state or the teacher's start state; the error popup
		/// and the window manager are drawn in any state.
		/// </summary>
		void OnGUI()
		{

            InitStyles();
			if (presentation.state == presentation.PROJECTOR_LOAD_PRESENT_STATE || presentation.state == presentation.TEACHER_START_STATE)
			{
				GUI.skin.settings.cursorColor = Color.gray;
				DrawLoadBuutons();
				
				if (state == LOADING_STATE)
				{
					// Cancel tells the session to stop, and for a disk upload it also resets the
					// outgoing queue and reconnects the participant. It then drops the preview
					// loader and the ID, and the teacher goes to the teacher key scene.
					if (GUI.Button(rectStopBtn, Translate.Instance.T("Cancel"), guiBlueButton.button))
					{
						m_participator.GetTestsSession().SendTerminateLoadPresentation();
						if (bLoadFromDisc)
						{
							MessagesQueue.GetInstance().ResetUpload();
							m_participator.Disconnect();
							m_participator.ExternalReconnect();
						}
						m_previewLoader = null;
						PresentationIdGenerator.Instance.ResetPresentationID();
						
						state = START_STATE;
						sMsgNameInfo = string.Empty;
						
						if (presentation.IsTeacher())
						{
							Application.LoadLevel("teacherKey");
						}
					}
					GUI.Label(rectLabel2, Translate.Instance.T("Please wait while loading."), Label12.label);
					GUI.Box(rectProgressBar, string.Empty, guiProgressBar.box);
					// Keeps a 10 px stub visible while progress is still near 0.
					if (rectProgressBarProgress.width < 10)
						rectProgressBarProgress.width = 10;
					GUI.Box(rectProgressBarProgress, string.Empty, guiProgressBarProgress.box);
					GUI.Label(rectProgressLabel, timeStr, guiProgressLabel.label);
					rectNameBox.x = rectProgressBar.x;
					GUI.Box(rectNameBox, string.Empty, guiSkinName.box);
					GUI.Label(rectNameLabel, sMsgNameInfo, guiSkinName.label);
					GUI.Label(rectKeyInfo, KeyInfoStr, guiKeyInfo.label);
				}
				
				if (state == LOAD_DISC_STATE)
				{
					// Draws the dark full-screen box first, then the modal window with id 870,
					// whose content comes from LoadFromDiskWindow.
					GUI.depth = -100;
					GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty); //let's add dark-filter
					GUI.depth = 100;
					
					GUI.Window(870, m_loadDiskBackRect, LoadFromDiskWindow, string.Empty, popupWndPart1Skin.window);
				}
				else if (state == LOAD_URL_STATE)
				{
					// The link window closed by its close icon: back to the choice.
					if (!cloudLoadWnd.IsShow()) state = START_STATE;
				}
			}
			
			// Runs every frame, outside the states above too, so an error raised elsewhere still
			// opens the popup.
			ShowErrorIfNeed();
			CWindowManager.GetInstance().OnGUI();
		}
		
		/// <summary>
		/// Draws the browser inside the disk window. draw returns true once the user has chosen or
		/// cancelled, and a null outputFile means cancel.
		/// </summary>
		public void LoadFromDiskWindow (int windowID)
		{
			if (presentation.IsProjector())
			{
				GUI.Label(m_loadDiskTopRect, Translate.Instance.T("Upload"), popupWndPart1Skin.label);
				GUI.Box(m_loadWndHLineRect, string.Empty, popupWndPart1Skin.box);
				if (GUI.Button(m_loadDiskExitRect, string.Empty, guiCloseRed.button))
				{
					state = START_STATE;
				}
			}
			else
			{
				GUI.Box(m_loadDiskTopRect, string.Empty, guiFonLoad.box);
				GUI.Box(m_loadWndHLineRect, string.Empty, popupWndPart1Skin.box);
				GUI.Box(m_loadWndVLineRect, string.Empty, popupWndPart1Skin.box);
			}
			
			fileBrowser.setGUIRect (slc, m_loadDiskContentRect, m_loadDiskLoadBtnRect, m_loadDiskCancelBtnRect);
			if (fileBrowser.draw(slc))
			{
				if (fileBrowser.outputFile == null)
				{
					//cancel
					sMsgNameInfo = string.Empty;
					state = START_STATE;
					if (presentation.IsTeacher())
					{
						Application.LoadLevel("teacherKey");
					}
				}
				else
				{
					sMsgNameInfo = fileBrowser.outputFile.Name;
					// A name longer than 38 characters keeps its first 15 and last 20 characters
					// around "...", which gives exactly 38.
					if (sMsgNameInfo.Length > 38)
						sMsgNameInfo = sMsgNameInfo.Substring(0, 15) + "..." + sMsgNameInfo.Substring(sMsgNameInfo.Length - 20, 20);
					
					// Works out the size in tenths of a MB. For example, 512000 bytes give about
					// 4.9, which is under 10, so it shows as 500 KB; 3670016 bytes give 35, which
					// becomes 3.5 MB.
					float fsizeMb = (float)fileBrowser.outputFile.Length/1024f/102.4f;
					if (fsizeMb < 10)
					{
						fsizeMb = Mathf.Round(fileBrowser.outputFile.Length/1024f);
						sMsgNameInfo = sMsgNameInfo + " (" +  fsizeMb.ToString() + " KB)";
					}
					else
					{
						fsizeMb = Mathf.Round(fsizeMb);
						fsizeMb = fsizeMb/10f;
						sMsgNameInfo = sMsgNameInfo + " (" +  fsizeMb.ToString() + " MB)";
					}
					
					FileStartLoading(START_LOAD_DISC_STATE, fileBrowser.outputFile.FullName);
				}
			}
		}

		/// <summary>
		/// Starts an upload of either kind: it clears the error and progress, records the path, and
		/// for a disk file first checks that the file opens for reading.
		/// </summary>
		void FileStartLoading(int aLoadingType, string aFilePath)
		{
			presentation.errorCode = 0;
			progress = 0;
			
			m_currentFilePath = aFilePath;
			if (aLoadingType == START_LOAD_URL_STATE)
			{
				bLoadFromDisc = false;
			}
			else
			{
				bLoadFromDisc = true;
				if (!CheckFileBeforeSend(aFilePath))
				{
					presentation.errorCode = presentation.errorUploadFromDiscCode;
				}
			}
			
			// The teacher reconnects the uploader and uploads only from onUploaderLoginSuccess;
			// other roles upload at once.
			if (presentation.errorCode == 0)
			{
				state = LOADING_STATE;
				// Each upload has its own ID, so a result of an earlier, cancelled one is told apart.
				PresentationIdGenerator.Instance.GetUnicPresentationID();
				if (presentation.IsTeacher())
				{
					m_participator = Participator.Instance;
					m_resLoader.evOnFileUploaded = new System.EventHandler(OnFileUploaded);
					Assets.Student.Login.ConnectUploader();
				}
				else
				{
					UploadCurrentFile();
				}
			}
			else
			{
				// The error code stays set, so ShowErrorIfNeed opens the popup on the next OnGUI.
				presentation.presentationName = string.Empty;
				state = LOADING_STATE_ERR;
			}
		}
		
		/// <summary>
		/// Each successful uploader login uploads whatever m_currentFilePath and bLoadFromDisc hold
		/// at that moment.
		/// </summary>
		void onUploaderLoginSuccess(object sender, EventArgs e)
		{
			Debug.Log("onUploaderLoginSuccess");
			UploadCurrentFile();
		}
		/// <summary>
		/// Runs the disconnect window through the main-thread queue rather than calling it
		/// directly.
		/// </summary>
		void onUploaderLoginFailed(object sender, EventArgs e)
		{
			// A login error comes on the socket thread; the window's scene loads on the main one.
			DoOnMainThread.ExecuteOnMainThread.Enqueue(presentation.ShowDisconnectWindow);
		}

		/// <summary>
		/// Disk paths go through the resource loader, and links go through the session's
		/// UploadFileByUrl.
		/// </summary>
		void UploadCurrentFile()
		{
			if (bLoadFromDisc)
			{
				m_resLoader.UploadFile(m_currentFilePath);
            }
			else
			{
				m_participator.GetTestsSession().UploadFileByUrl(m_currentFilePath);
			}
		}

		/// <summary>
		/// Only checks that the file can be opened for reading; any exception, such as a missing
		/// file or no access, is logged and gives false.
		/// </summary>
		bool CheckFileBeforeSend(string aFileName)
		{
			try
			{
				FileStream fs = File.Open (aFileName, FileMode.Open, FileAccess.Read);
				fs.Close ();
			}
			catch (Exception ex)
			{
				Debug.Log ("UploadFile eror exc = " + ex);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// sender must be a FileUploadedIn. A successful result is taken when its ID matches the
		/// current one or when no ID is held; the fields are then set, and Update finishes the work
		/// on its next run.
		/// </summary>
		public void OnFileUploaded(object sender, EventArgs e)
		{
			FileUploadedIn info = (FileUploadedIn)sender;
			Debug.Log ("loadPresentation::OnFileUploaded path==" + info.GetPath());
			if (info.GetErrorCode() == 0)
			{
				if (info.PresentationID == PresentationIdGenerator.Instance.GetCurrentPresentationID()
				    || !PresentationIdGenerator.Instance.IsHavePresentationID())
				{
					Debug.Log ("bLoaded::OnFileUploaded path==" + info.GetPath());
					presentation.curPresentPath = info.GetPath();
					presentation.presentationName = info.PresentationDisplayName;
					presentation.slideCount = (ushort)info.CountSlides;
					bMineLoaded = true;
				}
			}
			
			// Cleared on every result, successful or not, so a later Cancel no longer resets the
			// upload queue.
			bLoadFromDisc = false;
		}
		
		/// <summary>
		/// Opens the popup only when errorCode changes to a nonzero value, so one error shows once
		/// however many frames it stays set.
		/// </summary>
		void ShowErrorIfNeed()
		{
			if (currentLoadError != presentation.errorCode)
			{
				currentLoadError = presentation.errorCode;
				if (presentation.errorCode != 0)
				{
					errorWnd.SetParams(slc,
					                   string.Empty,
					                   GetErrorStr(),
					                   1,
					                   SetNoError);
					errorWnd.Show();
				}
			}
		}
		
		/// <summary>
		/// Confirm handler of the error popup: it tells the session to stop if a session exists,
		/// clears the error and the ID, and returns to the choice.
		/// </summary>
		public void SetNoError()
		{
			Debug.Log("SetNoError");
			if (m_participator.GetTestsSession() != null)
			{
				m_participator.GetTestsSession().SendTerminateLoadPresentation();
			}
			presentation.errorCode = 0;
			PresentationIdGenerator.Instance.ResetPresentationID();
			state = START_STATE;
		}
		
		/// <summary>
		/// Maps errorCode to a translated message; codes 1 and 2 share a text, as do 3 and 4, and
		/// any code not listed gets the private-link message.
		/// </summary>
		public string GetErrorStr()
		{
			string str = string.Empty;
			switch(presentation.errorCode)
			{
			case 1:
				str = Translate.Instance.T("Error convert file");
				break;
			case 2:
				str = Translate.Instance.T("Error convert file");
				break;
			case 3:
				str = Translate.Instance.T("Wrong url error");
				break;
			case 4:
				str = Translate.Instance.T("Wrong url error");
				break;
			case 5:
				str = Translate.Instance.T("Presentation is already loading");
				break;
			case 11:
				str = Translate.Instance.T("Error loading file");
				break;
			case 12:
				str = Translate.Instance.T("File not found");
				break;
			case presentation.EMPTY_PATH_ERROR:
				str = Translate.Instance.T("Empty path");
				break;
			default:
				str = Translate.Instance.T("Private link or wrong url error");
				break;
			}
			return str;
		}
	}
}
