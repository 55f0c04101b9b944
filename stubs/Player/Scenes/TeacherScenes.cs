// Stands in for the teacher's scene files: "teacherKey", "loadPresentation", "loadPresentationFindFile",
// "presentationScene", and the additive "topPanelScene" and "TeacherRating", built from the scripts in src/ with the
// objects, names and editor fields they look up.
using Assets.common;
using Assets.Server;
using Assets.Teacher.scripts;
using SDKBOX.iap;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using static Player.Kit;

namespace Player
{
	public static class TeacherScenes
	{
		public const string TeacherKey = "teacherKey";

		public static void Register()
		{
			Engine.RegisterScene(TeacherKey, BuildTeacherKey);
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
	}
}
