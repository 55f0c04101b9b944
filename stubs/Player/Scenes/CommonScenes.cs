// Stands in for the scene files every role loads: the additive "disconnectWindowScene", and the parts the student's and
// the teacher's screens share (the stickers board and its sticker dialog).
using Assets.common;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using static Player.Kit;

namespace Player
{
	public static class CommonScenes
	{
		public const string DisconnectWindow = "disconnectWindowScene";

		public static void Register()
		{
			Engine.RegisterScene(DisconnectWindow, BuildDisconnectWindow);
		}

		/// <summary>Loaded on top of the running scene when the link drops: the "Connecting." popup (drawn by the
		/// running scene's window manager).</summary>
		static void BuildDisconnectWindow()
		{
			Obj("DisconnectWindow").AddComponent<DisconnectWindow>();
		}
	
		/// <summary>"StickersBoard" (StickersManager) with its child "Canvas" (hidden until the board is opened), the
		/// sticker template, and "Managers" (ModalWindow + ModalPanel, the sticker dialog). The teacher's board has
		/// the quiz buttons; a student's the Create button.</summary>
		internal static StickersManager StickersBoard(bool teacher)
		{
			GameObject managers = Obj("Managers");
			ModalPanel panel = managers.AddComponent<ModalPanel>();
			ModalWindow dialog = managers.AddComponent<ModalWindow>();
			GameObject board = Obj("StickersBoard");
			StickersManager stickers = board.AddComponent<StickersManager>();
			dialog.modalPanel = panel;
			dialog.stickersManager = stickers;
			stickers.modalWindow = dialog;

			GameObject canvas = Obj("Canvas", board, false).At(80, 48, 944, 720);
			stickers.canvas = canvas;
			stickers.backGroundStickerObj = Image("StickerBackground", canvas, null, 80, 48, 944, 720).gameObject;
			stickers.StickerBackGroundSprite = Sprite("common/img/stickers_background");
			stickers.signboard = Image("Signboard", canvas, "common/img/signboard", 80, 48, 944, 40).gameObject;
			stickers.allStickers = Obj("AllStickers", canvas).At(80, 48, 944, 720);
			stickers.placeHolderObj = Text("PlaceHolder", canvas, "Write your answer on a sticker", 312, 360, 400, 40).gameObject;
			stickers.placeHolderObj.SetActive(false);
			stickers.bottomStickerQuizPanel = Obj("BottomStickerQuizPanel", canvas, false).At(80, 700, 944, 68);
			stickers.topStickerQuizPanel = Obj("TopStickerQuizPanel", canvas, false).At(80, 48, 944, 60);
			stickers.createStickerButton = Button("CreateSticker", canvas, "New sticker", 844, 700, 170, 50, dialog.CreateSaveDeleteCancel).gameObject;
			// Not inside the bottom quiz panel: the quiz on the slide shows Check without the panels.
			stickers.seeResultsButton = Button("SeeResults", canvas, "Check", 612, 706, 180, 50, stickers.CheckResult).gameObject;
			stickers.showLeaderboardButton = Button("ShowLeaderboard", canvas, "Leaderboard", 812, 706, 180, 50, stickers.ShowLeaderboard).gameObject;
			stickers.seeResultsButton.SetActive(false);
			stickers.showLeaderboardButton.SetActive(false);
			if (teacher)
			{
				canvas.AddComponent<CanvasStickersActivate>().stickersManager = stickers;
				Button("StickerQuiz", canvas, "Sticker quiz", 100, 700, 170, 50, stickers.ActivateModeSelect);
				Button("SlideStickerQuiz", canvas, "Quiz on the slide", 290, 700, 170, 50, stickers.StartSlideStickerTest);
				DeleteAllStickers deleteAll = Obj("DeleteAll", canvas).AddComponent<DeleteAllStickers>();
				deleteAll.stickersManager = stickers;
				Button("DeleteAllStickers", canvas, "Delete all", 480, 700, 170, 50, deleteAll.OnClick);
			}

			GameObject sticker = Engine.CreatePrefab("Sticker").At(0, 0, 150, 150);
			sticker.AddComponent<Image>();
			sticker.AddComponent<Rigidbody2D>();
			sticker.AddComponent<BoxCollider2D>();
			sticker.AddComponent<BaseSticker>();
			// A tap on a sticker opens it in the sticker dialog: the OnClick set in the editor, with the sticker itself.
			UnityEventTools.AddObjectPersistentListener<GameObject>(sticker.AddComponent<Button>().onClick, dialog.SaveDeleteCancel, sticker);
			Obj("Text", sticker).At(0, 0, 150, 110).AddComponent<Text>();
			Obj("Text", Obj("Dialog", sticker).At(0, 110, 150, 40)).At(0, 110, 150, 40).AddComponent<Text>();
			stickers.sticker = sticker;

			GameObject dialogPanel = Obj("StickerDialog", Obj("DialogCanvas"), false).At(262, 184, 500, 400);
			panel.modalPanelObject = dialogPanel;
			panel.textEditor = Input("StickerText", dialogPanel, "Sticker", InputField.ContentType.Standard, 0, 287, 240, 450, 180);
			panel.authorNameText = Text("StickerAuthor", dialogPanel, string.Empty, 287, 430, 450, 30);
			panel.colorButton = Button("StickerColor", dialogPanel, "Colour", 287, 480, 100, 50);
			panel.saveButton = Button("StickerSave", dialogPanel, "Save", 397, 480, 110, 50);
			panel.deleteButton = Button("StickerDelete", dialogPanel, "Delete", 517, 480, 110, 50);
			panel.cancelButton = Button("StickerCancel", dialogPanel, "Cancel", 637, 480, 100, 50);
			return stickers;
		}
	}
}
