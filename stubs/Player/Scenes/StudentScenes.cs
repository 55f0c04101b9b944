// Stands in for the student's scene files: "login", "DrawTouch" and the additive "StudentRating", built from the
// scripts in src/ with the objects, names and editor fields they look up.
using Assets;
using Assets.common;
using Assets.Server;
using Assets.Student;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Host;
using UnityEngine.UI;
using static Player.Kit;

namespace Player
{
	public static class StudentScenes
	{
		public const string Login = "login";
		public const string DrawTouch = "DrawTouch";
		public const string StudentRating = "StudentRating";

		public static void Register()
		{
			Engine.RegisterScene(Login, BuildLogin);
			Engine.RegisterScene(DrawTouch, BuildDrawTouch);
			Engine.RegisterScene(StudentRating, BuildStudentRating);
		}

		/// <summary>The student's first screen: the lesson key, the name and Login; help; the proxy form; the notice line.</summary>
		static void BuildLogin()
		{
			GameObject camera = Obj("Main Camera");
			LoginController login = camera.AddComponent<LoginController>();
			IpController ip = camera.AddComponent<IpController>();
			MainThread();

			GameObject canvas = Obj("Canvas");
			Text("Title", canvas, "Enter the lesson key and your name", 262, 150, 500, 40, 26);
			InputFieldController key = Controller(Input("KeyField", canvas, "Key", InputField.ContentType.IntegerNumber, 4, 362, 260, 300, 50));
			InputFieldController name = Controller(Input("NameField", canvas, "Name", InputField.ContentType.Standard, 0, 362, 350, 300, 50));
			Button("Login", canvas, "Login", 412, 440, 200, 60, login.OnLogin);

			GameObject helpObject = Obj("Help");
			Help help = helpObject.AddComponent<Help>();
			Field(help, "_onBtnBack", new UnityEvent());
			HelpScreenController helpScreen = helpObject.AddComponent<HelpScreenController>();
			Button("HelpButton", canvas, "?", 954, 20, 50, 50, helpScreen.OnBtnHelp);
			GameObject helpPanel = Obj("HelpScreen", canvas, false).At(212, 100, 600, 500);
			helpPanel.AddComponent<Image>();
			Button("Examples", helpPanel, "Examples", 362, 200, 300, 60, helpScreen.OnHelpVideoShow);
			Button("Site", helpPanel, "Site", 362, 280, 300, 60, helpScreen.OnGoToSite);
			Button("AppStore", helpPanel, "App Store", 362, 360, 300, 60, helpScreen.OnGoToStore);
			helpScreen.objHelpScreen = helpPanel;
			helpScreen.btnBack = Button("Back", helpPanel, "Back", 362, 440, 300, 60, helpScreen.OnBtnHelp);

			VersionController version = camera.AddComponent<VersionController>();
			version.objVersion = Text("Version", canvas, string.Empty, 874, 730, 140, 30, 14);

			// The proxy form, shown at the start when Windows has a proxy on (ProxyConnectController reads the registry).
			ProxyConnectController proxy = camera.AddComponent<ProxyConnectController>();
			proxy.objProxy = Obj("ProxyForm", canvas, false).At(212, 100, 600, 500);
			proxy.objProxy.AddComponent<Image>();
			Text("ProxyTitle", proxy.objProxy, "Log in to the proxy server", 262, 150, 500, 40, 26);
			proxy.ifctrLogin = Controller(Input("ProxyLogin", proxy.objProxy, "Login", InputField.ContentType.Standard, 0, 362, 260, 300, 50));
			proxy.ifctrPassword = Controller(Input("ProxyPassword", proxy.objProxy, "Password", InputField.ContentType.Password, 0, 362, 350, 300, 50));
			Button("ProxyConnect", proxy.objProxy, "Connect", 412, 440, 200, 60, proxy.OnProxyLogin);

			KeyboardController keyboard = Keyboard(canvas);
			key.keyBoard = name.keyBoard = proxy.ifctrLogin.keyBoard = proxy.ifctrPassword.keyBoard = keyboard.gameObject;

			login.ifctrKey = key;
			login.ifctrName = name;
			login.notify = Notify(canvas);
			login.objLoading = Loading();
			login.keyboardController = keyboard;
			login.ipController = ip;
			login.proxyConnectController = proxy;
			proxy.notify = login.notify;
			proxy.objLoading = login.objLoading;
			proxy.ipController = ip;
		}

		/// <summary>The student's lesson screen: the slide and the layers drawn over it (GUITextures in the order the
		/// engine draws them, insets in the student's 800x480 layout), the pen column and popups (DrawTouch's OnGUI),
		/// the stickers board, the message to the teacher, and the question timer.</summary>
		static void BuildDrawTouch()
		{
			GameObject camera = Obj("Main Camera");
			Assets.Student.DrawTouch screen = camera.AddComponent<Assets.Student.DrawTouch>();
			camera.AddComponent<questionTimerStudent>().guiSkinTime = Skin("Student/skins/GUISkinTime");
			MainThread();
			Obj("Preloader").AddComponent<PreloaderCenter>();

			GuiTexture("StudentSlideFon", "Student/img/slide_fon", new Rect(0, 0, 800, 480), 0);
			GuiTexture("SlideObject", null, default, 1).gameObject.AddComponent<SlideImage>();
			GuiTexture("RemoteStudentsDraw", null, default, 2);
			GameObject remote = GuiTexture("RemoteDrawObject", null, default, 3).gameObject;
			remote.AddComponent<Assets.Teacher.scripts.ResultsDrawer>();
			remote.AddComponent<RemoteDrawHandler>();
			GuiTexture("RemoteTeachDraw", null, default, 4).gameObject.AddComponent<Assets.common.draw.TeachDrawer>();
			GuiTexture("touchDraw", null, default, 5).gameObject.AddComponent<TouchDrawerStudent>();
			GuiTexture("verticalLine", "Student/img/verticalLine", new Rect(0, 0, 2, 480), 6);
			Obj("RemoteTouchPointer").AddComponent<Assets.Proektor.TouchPointerProjector>().guiSkinCursor = Skin("common/skins/GUISkinCursor");

			screen.stickersBoard = CommonScenes.StickersBoard(false).gameObject;

			GameObject feedback = Obj("Feedback");
			FeedBack message = feedback.AddComponent<FeedBack>();
			message.canvas = Obj("FeedbackCanvas", feedback, false).At(112, 200, 800, 300);
			message.canvas.AddComponent<Image>();
			Text("FeedbackTitle", message.canvas, "A message to the teacher", 162, 220, 700, 40, 24);
			message.textField = Input("FeedbackText", message.canvas, "Message", InputField.ContentType.Standard, 0, 162, 290, 700, 100);
			Button("SendMessage", message.canvas, "Send", 412, 420, 200, 60, message.SendMessageToTeacher);
			screen.feedback = feedback;
		}

		/// <summary>Loaded on top of "DrawTouch": the ratings the teacher shows (StudentRatings draws them in OnGUI).</summary>
		static void BuildStudentRating()
		{
			Obj("StudentRating").AddComponent<StudentRatings>().ProgressBar = Tex("common/img/progress_bar");
		}

		/// <summary>The key and name fields' controller: the frame's tints for default, editing and a wrong value.</summary>
		internal static InputFieldController Controller(InputField field)
		{
			InputFieldController c = field.gameObject.AddComponent<InputFieldController>();
			c.inputField = field;
			c.clrDefault = Color.white;
			c.clrEdit = new Color(1f, 0.95f, 0.8f, 1f);
			c.clrWrong = new Color(1f, 0.6f, 0.6f, 1f);
			// A tap on the field opens the on-screen keyboard (an EventTrigger set in the editor).
			EventTrigger.Entry tap = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
			tap.callback.AddListener(_ => c.OnPress());
			field.gameObject.AddComponent<EventTrigger>().triggers.Add(tap);
			return c;
		}

		/// <summary>The on-screen keyboard (shown by InputFieldController.OnPress), hidden at first: the digits row, the
		/// letter block "Chars" (hidden for number fields) with its "Eng" rows and the "Rus" rows over them, and the
		/// bottom row. Each key's OnClick passes its caption to OnKey.</summary>
		internal static KeyboardController Keyboard(GameObject canvas)
		{
			GameObject board = Obj("Keyboard", canvas, false).At(0, 508, 1024, 260);
			board.AddComponent<Image>();
			KeyboardController keyboard = board.AddComponent<KeyboardController>();
			Keys(keyboard, Obj("Digits", board), 514, "1234567890");
			GameObject chars = Obj("Chars", board);
			Keys(keyboard, Obj("Eng", chars), 566, "qwertyuiop", "asdfghjkl", "zxcvbnm");
			Keys(keyboard, Obj("Rus", chars), 566, "йцукенгшщзхъ", "фывапролджэ", "ячсмитьбю");
			Button("Shift", chars, "Shift", 8, 670, 110, 46, keyboard.OnShift);
			Button("Lang", chars, "Lang", 906, 670, 110, 46, keyboard.OnLang);
			Button("ToDigits", chars, "123", 8, 722, 110, 40, keyboard.OnDigits);
			Button("ToChars", board, "ABC", 124, 722, 110, 40, keyboard.OnChar);
			Button("Space", board, "Space", 240, 722, 420, 40, keyboard.OnSpace);
			Button("Delete", board, "Del", 666, 722, 110, 40, keyboard.OnDelete);
			Button("Enter", board, "Enter", 782, 722, 120, 40, keyboard.OnEnter);
			Button("Close", board, "Close", 908, 722, 108, 40, keyboard.OnClose);
			return keyboard;
		}

		/// <summary>Rows of keys under parent (one object a row, as KeyboardController.ChangeCase walks them); the third
		/// row starts right of Shift.</summary>
		static void Keys(KeyboardController keyboard, GameObject parent, float top, params string[] rows)
		{
			for (int r = 0; r < rows.Length; r++)
			{
				GameObject row = Obj("Row" + r, parent);
				for (int i = 0; i < rows[r].Length; i++)
				{
					string key = rows[r].Substring(i, 1);
					Button b = Button("Key" + key, row, key, (r == 2 ? 124 : 8 + 14 * r) + 84 * i, top + 52 * r, 80, 46);
					Text caption = b.gameObject.GetComponentInChildren<Text>(true);
					b.onClick.AddListener(() => keyboard.OnKey(caption));
				}
			}
		}

		/// <summary>The notice line at the bottom of the screen (App.Component.Notify hides itself at Start).</summary>
		internal static App.Component.Notify Notify(GameObject canvas)
		{
			GameObject go = Obj("Notify", canvas).At(212, 640, 600, 50);
			App.Component.Notify notify = go.AddComponent<App.Component.Notify>();
			notify.canvasGroup = go.AddComponent<CanvasGroup>();
			notify.background = Image("NotifyBackground", go, "common/img/notify_bg", 212, 640, 600, 50);
			notify.imgIcon = Image("NotifyIcon", go, "common/img/notify_icon", 222, 650, 30, 30);
			notify.message = Text("NotifyMessage", go, string.Empty, 262, 650, 540, 30);
			return notify;
		}

		/// <summary>The "Loading..." overlay shown while the login is on its way: a PreloaderCenter, hidden at first.</summary>
		internal static GameObject Loading()
		{
			GameObject go = Obj("Loading", null, false);
			go.AddComponent<PreloaderCenter>();
			return go;
		}
	}
}
