// Stands in for the projector's scene files: "proectorKey" (a new lesson or a lesson's key), the projector's screen
// "proectorScene" and its upload screen "proectorLoad" (loaded on top while the lesson has no presentation), built from
// the scripts in src/ with the objects, names and editor fields they look up.
using Assets.common;
using Assets.common.draw;
using Assets.Proektor;
using Assets.Server;
using Assets.Teacher.scripts;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using static Player.Kit;

namespace Player
{
	public static class ProjectorScenes
	{
		public const string ProectorKey = "proectorKey";
		public const string ProectorScene = "proectorScene";
		public const string ProectorLoad = "proectorLoad";

		public static void Register()
		{
			Engine.RegisterScene(ProectorKey, BuildKey);
			Engine.RegisterScene(ProectorScene, BuildScreen);
			Engine.RegisterScene(ProectorLoad, BuildLoad);
		}

		/// <summary>The projector's first screen: Proektor's pin window (join a lesson, or a new one).</summary>
		static void BuildKey()
		{
			GameObject camera = Obj("Main Camera");
			camera.AddComponent<Proektor>().ipController = camera.AddComponent<IpController>();
			MainThread();
			Obj("Preloader").AddComponent<PreloaderCenter>();
		}

		/// <summary>The projector's screen: "Main Camera" (Proektor, the ratings, RemoteDraw), the slide and the layers
		/// drawn over it (GUITextures, the whole screen under the top panel), the teacher's pointer, the stickers board
		/// (shown, not written on: no Create button) and the students' messages.</summary>
		static void BuildScreen()
		{
			GameObject camera = Obj("Main Camera");
			Proektor screen = camera.AddComponent<Proektor>();
			camera.AddComponent<RatingsProektor>().ProgressBar = Tex("common/img/progress_bar");
			camera.AddComponent<RemoteDraw>();
			MainThread();
			Obj("Preloader").AddComponent<PreloaderCenter>();

			GuiTexture("SlideObject", null, default, 1).gameObject.AddComponent<SlideImage>();
			GuiTexture("RemoteStudentsDraw", null, default, 2).gameObject.AddComponent<ResultsDrawer>();
			GuiTexture("RemoteDrawObject", null, default, 3).gameObject.AddComponent<ResultsDrawer>();
			GuiTexture("RemoteTeachDraw", null, default, 4).gameObject.AddComponent<TeachDrawer>();
			Obj("RemoteTouchPointer").AddComponent<TouchPointerProjector>().guiSkinCursor = Skin("common/skins/GUISkinCursor");

			StickersManager stickers = CommonScenes.StickersBoard(false);
			stickers.createStickerButton.SetActive(false);
			stickers.createStickerButton = null;
			screen.stickersBoard = stickers.gameObject;

			GameObject canvas = Obj("MessagesCanvas");
			Messages messages = Obj("Messages").AddComponent<Messages>();
			GameObject one = Obj("OneMessage", canvas, false).At(60, 660, 904, 60);
			// The ticker shows the message the teacher's ticker shows (IN 39): it is off in the scene, so it does not cycle.
			OneMessageController oneMessage = one.AddComponent<OneMessageController>();
			oneMessage.enabled = false;
			Field(oneMessage, "_messages", messages);
			Field(oneMessage, "_txtTime", Text("OneMessageTime", one, string.Empty, 60, 670, 80, 40));
			Field(oneMessage, "_txtAuthor", Text("OneMessageAuthor", one, string.Empty, 150, 670, 150, 40));
			Field(oneMessage, "_txtText", Text("OneMessageText", one, string.Empty, 310, 670, 650, 40));
			Animator animator = one.AddComponent<Animator>();
			animator.events["action"] = oneMessage.ApplyNewMessage;
			Field(oneMessage, "_animator", animator);

			GameObject all = Obj("BackgroundAllMessages", canvas, false).At(60, 60, 904, 580);
			all.AddComponent<Image>();
			GameObject row = Obj("Message", Obj("MessagesContent", all).At(70, 70, 860, 560), false).At(70, 70, 860, 40);
			GameObject left = Obj("PnlLeft", row);
			Text("Time", left, string.Empty, 70, 70, 80, 40);
			Text("Author", left, string.Empty, 160, 70, 150, 40);
			Text("Text", Obj("PnlRight", row), string.Empty, 320, 70, 600, 40);
			screen.messagesScrollBar = Obj("MessagesScrollbar", all).At(940, 70, 24, 560).AddComponent<Scrollbar>();
			messages.oneMessage = one;
			messages.backgroundaAllMessages = all;
			messages.message = row;
			screen.messages = messages;
		}

		/// <summary>Loaded on top of "proectorScene": the upload screen, with its own camera (loadPresent switches it
		/// off at state 102) and the skins the editor gave it.</summary>
		static void BuildLoad()
		{
			GameObject camera = Obj("Main Camera Load");
			camera.AddComponent<Camera>();
			camera.AddComponent<AudioListener>();
			Skins(camera.AddComponent<loadPresent>(), "Proektor/skins/load/");
		}
	}
}
