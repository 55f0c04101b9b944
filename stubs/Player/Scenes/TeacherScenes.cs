// Stands in for the teacher's scene files: "teacherKey", "loadPresentation", "loadPresentationFindFile",
// "presentationScene", and the additive "topPanelScene" and "TeacherRating", built from the scripts in src/ with the
// objects, names and editor fields they look up.
using Assets;
using Assets.common;
using Assets.common.draw;
using Assets.Server;
using Assets.Teacher.scripts;
using SDKBOX.iap;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Host;
using UnityEngine.UI;
using static Player.Kit;

namespace Player
{
	public static class TeacherScenes
	{
		public const string TeacherKey = "teacherKey";
		public const string LoadPresentation = "loadPresentation";
		public const string LoadPresentationFindFile = "loadPresentationFindFile";
		public const string PresentationScene = "presentationScene";
		public const string TopPanel = "topPanelScene";
		public const string TeacherRating = "TeacherRating";

		public static void Register()
		{
			Engine.RegisterScene(TeacherKey, BuildTeacherKey);
			Engine.RegisterScene(LoadPresentation, BuildLoadPresentation);
			Engine.RegisterScene(LoadPresentationFindFile, BuildLoadPresentation);
			Engine.RegisterScene(PresentationScene, BuildPresentation);
			Engine.RegisterScene(TopPanel, BuildTopPanel);
			Engine.RegisterScene(TeacherRating, BuildTeacherRating);
		}

		/// <summary>The teacher's first screen: a lesson key to join, the demo and the presentation sources, the IMGUI top
		/// bar (Join, "+"), and the tariff panel the trial check opens.</summary>
		static void BuildTeacherKey()
		{
			GameObject camera = Obj("Main Camera");
			LoginControllerTeacher login = camera.AddComponent<LoginControllerTeacher>();
			IpController ip = camera.AddComponent<IpController>();
			PurchaseHandler store = Obj("PurchaseHandler").AddComponent<PurchaseHandler>();
			Obj("TopMainCamera").AddComponent<presentationTopPanel>();
			MainThread();

			GameObject canvas = Obj("Canvas");
			Text("Title", canvas, "Join a lesson by its key, or start one", 262, 120, 500, 40, 26);
			InputFieldController key = StudentScenes.Controller(Input("KeyField", canvas, "Key", InputField.ContentType.IntegerNumber, 4, 362, 230, 300, 50));
			Button("Login", canvas, "Login", 412, 300, 200, 60, login.OnLogin);
			Button("Demo", canvas, "Demo presentation", 362, 400, 300, 50, login.OnDemo);
			Button("Dropbox", canvas, "From Dropbox", 362, 460, 300, 50, login.OnDropBox);
			Button("FileSystem", canvas, "From a file", 362, 520, 300, 50, login.OnFileSystem);
			Button("Website", canvas, "Website", 362, 580, 300, 50, login.OnWebsite);
			camera.AddComponent<VersionController>().objVersion = Text("Version", canvas, string.Empty, 874, 730, 140, 30, 14);

			KeyboardController keyboard = StudentScenes.Keyboard(canvas);
			key.keyBoard = keyboard.gameObject;

			login.ifctrKey = key;
			login.notify = StudentScenes.Notify(canvas);
			login.objLoading = StudentScenes.Loading();
			login.pnlTariff = Tariffs(canvas, store);
			login.keyboardController = keyboard;
			login.ipController = ip;
		}

		/// <summary>The tariff panel (hidden until the trial check refuses): one button per tariff, which the store's
		/// PurchaseHandler lists, and the description with Subscribe.</summary>
		static GameObject Tariffs(GameObject canvas, PurchaseHandler store)
		{
			GameObject panel = Obj("TariffPanel", canvas, false).At(162, 60, 700, 560);
			panel.AddComponent<Image>();
			Text("TariffTitle", panel, "Choose a tariff", 262, 80, 500, 40, 26);
			store.ProductButtons.Add(new PurchaseHandler.ProductButton
			{
				btn = Button("Monthly", panel, "Monthly", 212, 150, 280, 60).gameObject, tariff = TariffHelper.Tariff.Monthly
			});
			store.ProductButtons.Add(new PurchaseHandler.ProductButton
			{
				btn = Button("Yearly", panel, "Yearly", 532, 150, 280, 60).gameObject, tariff = TariffHelper.Tariff.Yearly
			});
			GameObject description = Obj("TariffDescription", panel, false).At(212, 240, 600, 340);
			description.AddComponent<Image>();
			PnlTariffs tariffs = panel.AddComponent<PnlTariffs>();
			Field(tariffs, "_pnlDescription", description);
			Field(tariffs, "_txtDescription", Text("DescriptionText", description, string.Empty, 232, 260, 560, 200));
			Field(tariffs, "_btnSubscribe", Button("Subscribe", description, "Subscribe", 412, 490, 200, 60));
			return panel;
		}
	
		/// <summary>Both upload screens (the scene name tells loadPresent which dialog to open first: a cloud link or a
		/// file); loadPresent draws them in OnGUI with the skins the editor gave it, and loads the top bar.</summary>
		static void BuildLoadPresentation()
		{
			GameObject camera = Obj("Main Camera");
			Skins(camera.AddComponent<loadPresent>(), "Teacher/skins/load/");
			MainThread();
			Obj("Preloader").AddComponent<PreloaderCenter>();
		}

		/// <summary>Loaded on top of the teacher's screens: the IMGUI top bar on "TopMainCamera".</summary>
		static void BuildTopPanel()
		{
			Obj("TopMainCamera").AddComponent<presentationTopPanel>();
		}

		/// <summary>Loaded on top of "presentationScene": the ratings ("Main CameraRating") and the quiz reports dialog
		/// ("QuizzesTotals" with its CSender).</summary>
		static void BuildTeacherRating()
		{
			Obj("Main CameraRating").AddComponent<Ratings>().ProgressBar = Tex("common/img/progress_bar");
			GameObject totals = Obj("QuizzesTotals");
			QuizzesListController reports = totals.AddComponent<QuizzesListController>();
			totals.AddComponent<CSender>();

			GameObject window = Obj("QuizTotalsListWindow", totals, false).At(212, 84, 600, 600);
			window.AddComponent<Image>();
			reports.m_quizTotalsListWindow = window;
			reports.m_headerText = Text("QuizTotalsHeader", window, string.Empty, 232, 94, 400, 40, 24).gameObject;
			reports.m_keyTextField = Text("QuizTotalsKey", window, string.Empty, 652, 94, 140, 40, 24).gameObject;
			GameObject list = Obj("QuizTotalsList", window).At(232, 144, 560, 440);
			reports.m_shareOrSaveButton = Button("ShareOrSave", window, "Save", 232, 604, 270, 60, reports.ShareOrSaveSelectedListItems).gameObject;
			reports.m_shareOrSaveImage = Image("ShareOrSaveImage", reports.m_shareOrSaveButton, "Teacher/img/b_save", 240, 614, 40, 40).gameObject;
			reports.m_closeButton = Button("CloseReports", window, "Close dialog", 522, 604, 270, 60, reports.CloseQuizTotalsListWindow).gameObject;

			GameObject item = Engine.CreatePrefab("LectureListItem");
			QuizInfoContainer row = item.AddComponent<QuizInfoContainer>();
			row.shareToggle = Obj("ShareToggle", item).AddComponent<Toggle>();
			row.lectureDateBegin = Obj("LectureDateBegin", item).AddComponent<Text>();
			// A tick picks the report for saving: the toggle's On Value Changed set in the editor, with the row itself.
			UnityEventTools.AddObjectPersistentListener<QuizInfoContainer>(row.shareToggle.onValueChanged, reports.SelectListItem, row);
			Field(reports, "m_quizzesListItem", Engine.CreatePrefab("QuizzesListItem"));
			Field(reports, "m_lectureListItem", item);
			Field(reports, "m_itemsList", list.transform);
		}

		/// <summary>The teacher's lesson screen: "Main Camera" (PresentationScript, presentationLeftPanel), the three
		/// slides and the layers drawn over them (GUITextures, insets in the 1024x768 layout), the question bar, the
		/// stickers board, the students' messages (ticker and list), help, the clock and the reminder.</summary>
		static void BuildPresentation()
		{
			GameObject camera = Obj("Main Camera");
			PresentationScript screen = camera.AddComponent<PresentationScript>();
			presentationLeftPanel left = camera.AddComponent<presentationLeftPanel>();
			Skins(left, "Teacher/skins/leftPanel/");
			MainThread();
			Obj("Preloader").AddComponent<PreloaderCenter>();

			GuiTexture("TeacherSlideFon", "Teacher/img/slide_fon", new Rect(52, 80, 972, 640), 0);
			GuiTexture("bottomFon", "Teacher/img/bottom_fon", new Rect(0, 0, 1024, 84), 0);
			GuiTexture("SlideObject", null, default, 1).gameObject.AddComponent<SlideImage>();
			GuiTexture("SlideObject2", null, default, 1).gameObject.AddComponent<SlideImage>();
			GuiTexture("SlideObject3", null, default, 1).gameObject.AddComponent<SlideImage>();
			GameObject answers = GuiTexture("studentForCheckDraw", null, default, 2).gameObject;
			answers.AddComponent<ResultsDrawer>();
			ResultsHandler results = answers.AddComponent<ResultsHandler>();
			results.guiSkinQuestionsStart = Skin("Teacher/skins/GUISkinQuestionsStart");
			results.guiSkinQuestionsShowResultsRu = Skin("Teacher/skins/GUISkinQuestionsShowResultsRu");
			results.guiSkinQuestionsShowResultsEn = Skin("Teacher/skins/GUISkinQuestionsShowResultsEn");
			GuiTexture("teachDraw", null, default, 3).gameObject.AddComponent<TeachDrawer>();
			GuiTexture("touchForCheckDraw", null, default, 4).gameObject.AddComponent<TouchDrawer>();
			GameObject ink = GuiTexture("touchDraw", null, default, 5).gameObject;
			ink.AddComponent<TouchDrawerTeacher>();
			ink.AddComponent<TouchPointerTeacher>().guiSkinCursor = Skin("common/skins/GUISkinCursor");
			GuiTexture("verticalLine", "Teacher/img/verticalLine", new Rect(0, 80, 2, 640), 6);
			GuiTexture("horizontalLine", "Teacher/img/horizontalLine", new Rect(0, 84, 1024, 2), 6);
			Obj("slideForAll").AddComponent<SlideForAll>();

			questionPanel questions = Obj("questionPanel").AddComponent<questionPanel>();
			questions.guiSkinBtn11 = Skin("Teacher/skins/GUISkinBtn11");
			questions.guiSkinBtn12 = Skin("Teacher/skins/GUISkinBtn12");
			Obj("Clock").AddComponent<Clock>().GuiSkinClock = Skin("Teacher/skins/GUISkinClock");
			Obj("ReminderMessage").AddComponent<ReminderMessage>().GuiSkinMessBox = Skin("Teacher/skins/GUISkinMessBox");
			HelpStartScreen helpStart = Obj("HelpStartScreen").AddComponent<HelpStartScreen>();
			var back = new UnityEvent();
			back.AddListener(helpStart.HideHelpMoving);
			Field(Obj("Help").AddComponent<Help>(), "_onBtnBack", back);

			StickersManager stickers = CommonScenes.StickersBoard(true);
			screen.stickersBoard = stickers.gameObject;
			left.stickersManager = stickers.gameObject;
			Messages(left);
		}

		/// <summary>The students' messages: "Messages" (the list's data and its row template), the ticker panel
		/// "PnlMessages" with its OneMessageController, and the full list "BackgroundAllMessages".</summary>
		static void Messages(presentationLeftPanel left)
		{
			GameObject canvas = Obj("MessagesCanvas");
			Messages messages = Obj("Messages").AddComponent<Messages>();

			GameObject ticker = Obj("PnlMessages", canvas, false).At(60, 620, 954, 60);
			ticker.AddComponent<MessagesActivator>();
			GameObject one = Obj("OneMessage", ticker).At(60, 620, 800, 60);
			OneMessageController oneMessage = one.AddComponent<OneMessageController>();
			Field(oneMessage, "_messages", messages);
			Field(oneMessage, "_txtTime", Text("OneMessageTime", one, string.Empty, 60, 630, 80, 40));
			Field(oneMessage, "_txtAuthor", Text("OneMessageAuthor", one, string.Empty, 150, 630, 150, 40));
			Field(oneMessage, "_txtText", Text("OneMessageText", one, string.Empty, 310, 630, 550, 40));
			Animator animator = one.AddComponent<Animator>();
			// The ticker's clip for the trigger "action" calls ApplyNewMessage (an animation event set in the editor).
			animator.events["action"] = oneMessage.ApplyNewMessage;
			Field(oneMessage, "_animator", animator);

			GameObject all = Obj("BackgroundAllMessages", canvas, false).At(60, 60, 954, 550);
			all.AddComponent<Image>();
			all.AddComponent<MessagesAllActivator>();
			GameObject content = Obj("MessagesContent", all).At(70, 70, 900, 530);
			GameObject row = Obj("Message", content, false);
			Text("Time", Obj("PnlLeft", row), string.Empty, 0, 0, 0, 0);
			Text("Author", row.transform.Find("PnlLeft").gameObject, string.Empty, 0, 0, 0, 0);
			Text("Text", Obj("PnlRight", row), string.Empty, 0, 0, 0, 0);
			GameObject bar = Obj("MessagesScrollbar", all).At(980, 70, 24, 530);
			MessageScrollHandler scroll = bar.AddComponent<MessageScrollHandler>();
			scroll.messageScrollBar = bar.AddComponent<Scrollbar>();
			scroll.messageScrollBar.onValueChanged.AddListener(_ => scroll.OnScroll());

			Button showAll = Button("ShowAllMessages", ticker, "All messages", 874, 625, 130, 50);
			ShowAllMessages toggle = showAll.gameObject.AddComponent<ShowAllMessages>();
			toggle.bgAllMessage = all;
			toggle.imgActive = Sprite("Teacher/img/b_messages_act");
			toggle.imgSimple = Sprite("Teacher/img/b_messages");
			showAll.onClick.AddListener(toggle.OnClick);

			messages.oneMessage = one;
			messages.backgroundaAllMessages = all;
			messages.message = row;
			left.pnlMessages = ticker;
			left.bgAllMessage = all;
			left.messages = messages;
		}
	}
}
