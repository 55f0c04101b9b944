/*
 * Runs the teacher's presentation screen. Three SlideImage objects rotate between the previous,
 * current and next roles. A horizontal drag over the slide area moves them, and releasing the
 * touch loads the neighbouring slide. A thumbnail strip along the bottom lets the teacher jump to
 * any slide, and its preview images arrive as bytes through the loader callback and become
 * textures in Update. Each slide change is reported to the tests session as show and preload
 * commands. The class also starts, ends and aborts questions, and drives the question timer. Awake
 * must find the scene objects, and Start must scale the layout through GuiCorector before anything
 * is drawn.
 */
using System;
using System.Collections;
using System.Threading;
using AssemblyCSharp;
using Assets.Server;
using Assets.Teacher.scripts;
using Assets.common;
using UnityEngine;
using Assets.common.draw;
using System.Linq;


namespace Assets {
    /// <summary>
    /// Layout values are written for a 1024x768 design screen and are turned into real screen
    /// pixels by GuiCorector. The slide objects are positioned in world units, where one unit is
    /// one screen width of horizontal drag.
    /// </summary>
    public class PresentationScript : MonoBehaviour {
        private const int _INIT_SCREEN_WIDTH = 1024;
        private const int _INIT_SCREEN_HEIGHT = 768;
        private float _angle;

        private const int _SLIDE_SWITCHER_BOX_HEIGHT = 92;
        /// <summary>
        /// The strip sits at the bottom of the design screen, starting at 768 - 92 = 676.
        /// </summary>
        private const int _SLIDE_SWITCHER_BOX_Y = _INIT_SCREEN_HEIGHT - _SLIDE_SWITCHER_BOX_HEIGHT;
        private Rect _slideSwitcherBoxRect;
        private Rect _slidePreloaderRect;
        private const int _SLIDE_SWITCHER_SCROLL_VERT_GAP = 5;
        /// <summary>
        /// 676 + 5 = 681, leaving a 5 pixel margin above the thumbnails.
        /// </summary>
        private const int _SLIDE_SWITCHER_SCROLL_Y = _SLIDE_SWITCHER_BOX_Y + _SLIDE_SWITCHER_SCROLL_VERT_GAP;
        private Rect _slideSwitcherScrollRect;

        private Vector2 _slideSwitcherScrollViewPos = Vector2.zero;

        /// <summary>
        /// These sizes are static, so every instance shares them. Start sets them, GuiCorector
        /// scales them, and the first preview image can change the width again.
        /// </summary>
        private static int _slideSwitcherScrollViewSlideWidth;
        /// <summary>
        /// 92 - 2 * 5 = 82 design pixels for the thumbnail row.
        /// </summary>
        private const int _SLIDE_SWITCHER_SCROLL_VIEW_HEIGHT = _SLIDE_SWITCHER_BOX_HEIGHT - 2 * _SLIDE_SWITCHER_SCROLL_VERT_GAP;
        /// <summary>
        /// Static initializers run in textual order, and the slide width is still 0 at that point,
        /// so this is (1024 - 0) / 2 = 512. Later changes to the width do not change it.
        /// </summary>
        private static readonly int _slideSwitcherScrollViewEdgeHorGap = (_INIT_SCREEN_WIDTH - _slideSwitcherScrollViewSlideWidth) / 2;
        private static int _slideSwitcherScrollViewSlideHeight;
        private static int _slideSwitcherScrollViewSlideHorGap;
        private Rect _slideSwitcherScrollViewRect;

        /// <summary>
        /// Pixel size of the first preview image. While both are 0, the size is still unknown.
        /// </summary>
        private int _wPreview, _hPreview;

        /// <summary>
        /// Holds raw preview bytes keyed by slide number, waiting for Update to decode them. It is
        /// guarded by Monitor locks.
        /// </summary>
        private readonly Hashtable _slidePreviewData = new Hashtable();
        /// <summary>
        /// Holds decoded thumbnail textures keyed by slide number. Update writes it and
        /// GUIMainSlides reads it, each under a Monitor lock.
        /// </summary>
        private readonly Hashtable _slidePreviewTextures = new Hashtable();

        /// <summary>
        /// This is the design-space area where slide drags are accepted. GuiCorector rescales it
        /// and stretches it to the right screen edge.
        /// </summary>
        private Rect _slideScrollRect = new Rect(50, 35, 974, 641);

        //starters
        public GameObject stickersBoard;
        private GameObject _messages;

        private SlideLoaderTeacher _slideLoader;

        /// <summary>
        /// The three references swap roles on every slide step, and the loader is handed the new
        /// arrangement each time.
        /// </summary>
        private SlideImage _currSlide, _prevSlide, _nextSlide;
        private float _slideWidth;

        private GUISkin _guiSkinSlideBtn;
        private GUISkin _guiSkinSlide;
        private GUISkin _guiSkinSlideSelect;
        private GUISkin _guiSkinBlueBox;
        
        private Participator _participator;

        private bool _bLoadFirstSlide = false;

        private ScaleCoordinates2 _scl;

        private EventHandler _questionStarted;

        // for invisible texture preview
        private Texture2D _t2DEmpty;

        /// <summary>
        /// One scroll tracks the slide drag and the other tracks the thumbnail strip. Their X
        /// offsets are in screen pixels.
        /// </summary>
        private ScrollBase _slideSwitcherScroll, _slideScroll;

        private Rect _rectSlideLeft, _rectSlideRight;
        private GUISkin _skinSlideLeft, _skinSlideRight;
        /// <summary>
        /// These are static so that the static ShowSlideListMode can set them. They decide whether
        /// the left and right arrow buttons are drawn.
        /// </summary>
        private static bool _bSlideLeftVisible;
        private static bool _bSlideRightVisible;

        /// <summary>
        /// Groups every object that zooms and pans together, so the slides, drawings, pointer and
        /// stickers keep the same scale.
        /// </summary>
        private ScaleObjects _scaleObjects;

        /// <summary>
        /// Holds the drag offset at the moment of the last touch down, and TouchUp compares against
        /// it.
        /// </summary>
        private float _prevPressDelta;
        private void Awake()
        {
            // The start positions match the layout ScrollSlide keeps at zero drag: previous one
            // width to the left, current at 0, next one width to the right.
            _currSlide = GameObject.Find("SlideObject").GetComponent<SlideImage>();
            _currSlide.transform.position = new Vector3(0, 0, 0);
            _prevSlide = GameObject.Find("SlideObject2").GetComponent<SlideImage>();
            _prevSlide.transform.position = new Vector3(-1, 0, 0);
            _nextSlide = GameObject.Find("SlideObject3").GetComponent<SlideImage>();
            _nextSlide.transform.position = new Vector3(1, 0, 0);

            if (!stickersBoard) {
                stickersBoard = GameObject.Find("StickersBoard");
            }
            _messages = GameObject.Find("Messages");

            // Every object listed here is scaled by _scaleObjects.Update, and SetNullScale resets
            // it.
            _scaleObjects = new ScaleObjects();
            _scaleObjects.m_objectsList.Add(GameObject.Find("SlideObject").GetComponent<SlideImage>());
            _scaleObjects.m_objectsList.Add(GameObject.Find("SlideObject2").GetComponent<SlideImage>());
            _scaleObjects.m_objectsList.Add(GameObject.Find("SlideObject3").GetComponent<SlideImage>());
            _scaleObjects.m_objectsList.Add(GameObject.Find("studentForCheckDraw").GetComponent<ResultsDrawer>());

            _scaleObjects.m_objectsList.Add(GameObject.Find("teachDraw").GetComponent<TeachDrawer>());
            _scaleObjects.m_objectsList.Add(GameObject.Find("touchForCheckDraw").GetComponent<TouchDrawer>());

            _scaleObjects.m_objectsList.Add(GameObject.Find("touchDraw").GetComponent<TouchDrawerTeacher>());
            _scaleObjects.m_objectsList.Add(GameObject.Find("touchDraw").GetComponent<TouchPointerTeacher>());
            _scaleObjects.m_objectsList.Add(GameObject.Find("slideForAll").GetComponent<SlideForAll>());
            _scaleObjects.m_objectsList.Add(stickersBoard.GetComponent<StickersManager>().canvas);
            _scaleObjects.m_objectsList.Add(stickersBoard.GetComponent<StickersManager>().sticker);
            //scale in all objects
        }
        // Use this for initialization
        private void Start ()
        {
            _participator = Participator.Instance;

            // The top panel scene provides TopMainCamera, which CanBeScroll and CheckInfoIsVisible
            // look up. Until it exists, dragging is refused.
            Application.LoadLevelAdditive("topPanelScene");
            PreloaderCenter.visible = false;
            _scl = ScaleCoordinates2.Instance;

            _guiSkinSlideBtn = Resources.Load<GUISkin>("Teacher/skins/GUISkinSlideBtn");
            _guiSkinSlide = Resources.Load<GUISkin>("Teacher/skins/GUISkinSlide");
            _guiSkinSlideSelect = Resources.Load<GUISkin>("Teacher/skins/GUISkinSlideSelect");
            _guiSkinBlueBox = Resources.Load<GUISkin>("Teacher/skins/GUISkinBlueBox");
            _skinSlideLeft = Resources.Load<GUISkin>("Teacher/skins/GUISkinSlideLeft");
            _skinSlideRight = Resources.Load<GUISkin>("Teacher/skins/GUISkinSlideRight");

            _bSlideLeftVisible = false;
            _bSlideRightVisible = true;

            _slideSwitcherBoxRect = new Rect(0, _SLIDE_SWITCHER_BOX_Y, _INIT_SCREEN_WIDTH, _SLIDE_SWITCHER_BOX_HEIGHT);

            _slidePreloaderRect = new Rect(450, 275, 200, 200);
            _slideSwitcherScrollRect = new Rect(0, _SLIDE_SWITCHER_SCROLL_Y, _INIT_SCREEN_WIDTH, 137);

            _slideSwitcherScrollViewSlideHeight = _SLIDE_SWITCHER_SCROLL_VIEW_HEIGHT;
            // 82 * (1024 / 768) truncates to 109 design pixels, which keeps the thumbnails at the
            // 4:3 design aspect until a real preview arrives.
            _slideSwitcherScrollViewSlideWidth = (int)(_slideSwitcherScrollViewSlideHeight * ((double) _INIT_SCREEN_WIDTH / _INIT_SCREEN_HEIGHT));
            _slideSwitcherScrollViewSlideHorGap = _SLIDE_SWITCHER_SCROLL_VERT_GAP;
            
            _rectSlideLeft = new Rect(2 * 31, 0, 37, 242);
            _rectSlideRight = new Rect(976, 0, 37, 242);

            // GuiCorector has to run after _scl and the skins are set, because it uses both. It
            // also has to run before the next line, which reads the scaled arrow height.
            GuiCorector();

            // Converts the draw area's top edge into GUI coordinates, which count Y from the top,
            // then adds half the free height so the arrows are centred vertically on it.
            float y = Screen.height - (DrawSizeShared.Instance.GetScreenHeight() + DrawSizeShared.Instance.GetScreenY()) + (DrawSizeShared.Instance.GetScreenHeight() - _rectSlideLeft.height) / 2;
            _rectSlideLeft.y = y;
            _rectSlideRight.y = y;

            // The slide can be dragged one screen width in either direction. TouchDown and TouchUp
            // decide on release whether the slide changes.
            _slideScroll = new ScrollBase(_slideScrollRect)
            {
                maxScrollX = Screen.width,
                minScrollX = -Screen.width,
                touchUp = TouchUp,
                touchDown = TouchDown
            };
            _slideSwitcherScroll = new ScrollBase(_slideSwitcherBoxRect);
            
            _slideWidth = Screen.width;

            // When the trial is over, no loader is created. ScrollSlide and GUIPreloaders then
            // return early because _slideLoader is null.
            if (!presentation.bTrialOver)
            {
                var loader = SlideManager.Instance.GetLoader();
                // The loader SlideManager already holds is reused, unless it is the first-preview
                // loader. In that case, or when none exists, a fresh teacher loader is created.
                if (loader is SlideLoaderFirstPreview)
                {
                    _slideLoader = null;
                }
                else
                {
                    _slideLoader = (SlideLoaderTeacher)loader;
                }
                if (_slideLoader == null)
                {
                    _slideLoader = new SlideLoaderTeacher();
                }

                // Students are told to show slide 1 first. The loader then gets the slide objects
                // and the preview callback before Init, because LoadAndSetSlide relies on both.
                var slidePath = presentation.GetSlidePath(1);
                _participator.GetTestsSession().SendShowSlide(slidePath);

                _slideLoader.SetSlideObjects(_currSlide, _prevSlide, _nextSlide);
                _slideLoader.evOnGetPreviewFile = OnGetPreviewFile;
                _slideLoader.Init();
                _slideLoader.LoadAndSetSlide(1);
                OpenBoardStickers();
                Messages();
            }

            // The delegate is kept in a field so that OnDestroy unsubscribes the same instance it
            // subscribed.
            _questionStarted = OnQuestionStarted;
            QuestionStateHandler.Instance.Subscribe(_questionStarted, null);
            CTimer.GetInstance().TimerCompleted = OnQuestionTimeOver;

            // This 1x1 texture is the background for thumbnails whose preview has not been decoded
            // yet.
            _t2DEmpty = new Texture2D(1, 1);

            _wPreview = 0;
            _hPreview = 0;
        }

        private void OnDestroy()
        {
            QuestionStateHandler.Instance.Unsubscribe(_questionStarted, null);
        }

        /// <summary>
        /// The sender is the incoming question-started command. The question id and time limit come
        /// from it, and the timer restarts before the state becomes the teacher question state.
        /// </summary>
        private static void OnQuestionStarted(object sender, EventArgs e)
        {
            PreloaderCenter.visible = false;
            QuestionStartedIn cmd = (QuestionStartedIn)sender;
            presentation.questionID = cmd.GetQuestionID();
            CTimer.GetInstance().SetTimeLimit(cmd.GetTimeout());
            CTimer.GetInstance().RestartTimer();
            presentation.state = presentation.TEACHER_QUESTION_STATE;
        }

        /// <summary>
        /// The question's time is over: it ends for the students, who send their answers, and the
        /// teacher goes on to check them.
        /// </summary>
        private void OnQuestionTimeOver(CTimer aTimer)
        {
            // Sends the end command for the current question id before changing the state.
            EndQuestion();
            presentation.state = presentation.TEACHER_QUESTION_END_STATE;
        }

        // Update is called once per frame
        private void Update()
        {
            // Order matters. The drag scroll updates first, zoom and pan come next, and
            // ScrollSlide then places the three slides from that frame's drag.
            _slideScroll.Update();
            // Zoom and pan are taken before ScrollSlide, which places the slides at normal size.
            if (!presentationLeftPanel.bActPen && !presentationLeftPanel.bActPointer)
                _scaleObjects.Update();
            ScrollSlide();

            QuestionStateHandler.Instance.Update();
            CTimer.GetInstance().Update();
            KeyClosedHandler.Instance.Update();
            _participator.Update();
            BinaryStateManager.Instance.Update();

            PreviewSlideManager.Instance.Update();
            SlideManager.Instance.Update();

            // The locks are taken in the same order as elsewhere: data first, then textures.
            // OnGetPreviewFile holds only the data lock and GUIMainSlides holds only the texture
            // lock.
            Monitor.Enter(_slidePreviewData);
            Monitor.Enter(_slidePreviewTextures);
            try
            {
                IDictionaryEnumerator e = _slidePreviewData.GetEnumerator();
                while (e.MoveNext())
                {
                    // LoadImage replaces the 1x1 placeholder size with the decoded image's own
                    // size.
                    var texture = new Texture2D(1, 1);
                    texture.LoadImage((byte[])e.Value);

                    // The key is unboxed as ushort, so it must have been stored as a ushort. If a
                    // slide already has a texture, the newer bytes are decoded but dropped.
                    var slideImgNum = (ushort)e.Key;
                    if (!_slidePreviewTextures.Contains(slideImgNum))
                    {
                        _slidePreviewTextures.Add(slideImgNum, texture);
                    }
                }
                // Clearing the pending bytes after the pass means each preview is decoded only
                // once.
                _slidePreviewData.Clear();
            }
            finally
            {
                Monitor.Exit(_slidePreviewData);
                Monitor.Exit(_slidePreviewTextures);
            }

            // The thumbnail strip only reacts to drags in the start state, which is the same state
            // in which GUIMainSlides draws it.
            if (presentation.state == presentation.TEACHER_START_STATE)
            {
                _slideSwitcherScroll.Update();
            }

            if(_bLoadFirstSlide)
            {
                _bLoadFirstSlide = false;
                GameObject.Find("touchDraw").GetComponent<TouchDrawerTeacher>().SetEnabled(true);
            }
        }

        /// <summary>
        /// Dragging is refused when the top camera is missing, when the tour is visible, when any
        /// left-panel tool is active, when the state is not the start state, or when the slide is
        /// zoomed.
        /// </summary>
        private bool CanBeScroll()
        {
            GameObject mainCamera = GameObject.Find("TopMainCamera");
            if(mainCamera == null)
            {
                return false;
            }
            presentationTopPanel tourComp = mainCamera.GetComponent<presentationTopPanel>();
            if(tourComp != null && tourComp.TourIsVisible())
            {
                return false;
            }
            if (presentationLeftPanel.bActPointer 
                || presentationLeftPanel.bActPen 
                || presentationLeftPanel.bActHelp
                || presentationLeftPanel.bActMoney 
                || presentationLeftPanel.bActQuestion 
                || presentationLeftPanel.bActRating
                || presentation.state != presentation.TEACHER_START_STATE
                || !_scaleObjects.IsNormalSize())
            {
                return false;
            }
            return true;
        }

        private void ScrollSlide()
        {
            if (_slideLoader == null) return;

            // A zero-size rectangle at (-1, -1) cannot catch a touch, so while dragging is refused
            // no new drag can begin.
            _slideScroll.SetActiveRect(CanBeScroll() ? _slideScrollRect : new Rect(-1, -1, 0, 0));
            deltaDrag = _slideScroll.GetScrollX();

            // This is the drag as a fraction of screen width. For example, -512 px on a 1024 px
            // screen gives -0.5: current at -0.5, next at 0.5, previous at -1.5.
            float hp = deltaDrag / Screen.width;
            ushort curSlideNum = presentation.GetSlideNumber();
            // A negative drag moves toward the next slide, so on the last slide it snaps back to
            // 0. A positive drag on the first slide snaps back the same way.
            if (curSlideNum >= presentation.slideCount && hp < 0)
            {
                deltaDrag = 0;
                _slideScroll.GoToX(0);
            }
            if (curSlideNum <= 1 && hp > 0)
            {
                deltaDrag = 0;
                _slideScroll.GoToX(0);
            }

            if (_scaleObjects.IsNormalSize())
            {
                _nextSlide.enabled = true;
                _prevSlide.enabled = true;
                // While the loader's slide number lags behind the presentation's, the three slides
                // sit at y 2 instead of 0. GUIPreloaders draws the preloader over the area in the
                // same case.
                if (_slideLoader.GetSlideNumber() != presentation.GetSlideNumber())
                {
                    _prevSlide.transform.position = new Vector3(hp - 1, 2);
                    _currSlide.transform.position = new Vector3(hp, 2);
                    _nextSlide.transform.position = new Vector3(hp + 1, 2);
                }
                else
                {
                    //prev
                    _prevSlide.transform.position = (curSlideNum > 1) ? new Vector3(hp - 1, 0) : new Vector3(deltaDrag - 2, 0);
                    //cur
                    _currSlide.transform.position = new Vector3(hp, 0);
                    //next
                    _nextSlide.transform.position = (curSlideNum < presentation.slideCount) ? new Vector3(hp + 1, 0) : new Vector3(hp - 2, 0);
                }
            }
            else
            {
                // When zoomed, swipes are ignored and the slide stays where the zoom put it; its
                // neighbours, which the zoom puts there too, are kept off screen.
                deltaDrag = 0;
                _prevSlide.transform.position = new Vector3(-2, 0);
                _nextSlide.transform.position = new Vector3(2, 0);
            }
        }

        /// <summary>
        /// This is the current horizontal drag in screen pixels. ScrollSlide sets it each frame,
        /// and the touch callbacks read it.
        /// </summary>
        public float deltaDrag = 0;

        private void TouchDown()
        {
            _prevPressDelta = deltaDrag;
        }

        /// <summary>
        /// Any change between press and release, however small, switches the slide. Shifting the
        /// scroll by one width keeps the new current slide where it was on screen before it eases
        /// back to 0. For example, release at -300 on 1024 px: the jump goes to 724, and hp 0.707
        /// matches the old next slide's place.
        /// </summary>
        private void TouchUp()
        {
            if (_prevPressDelta > deltaDrag)
            {
                LoadNextSlide();
                _slideScroll.GoToXInstant(deltaDrag + _slideWidth);
                ScrollToCurrSlide();
            }
            else if (_prevPressDelta < deltaDrag)
            {
                LoadPrevSlide();
                _slideScroll.GoToXInstant(deltaDrag - _slideWidth);
                ScrollToCurrSlide();
            }
            if (!_slideScroll.draggedNow)
            {
                _slideScroll.GoToX(0);
            }
        }

        /// <summary>
        /// Finds the current thumbnail's X in the strip. If it lies past the last full slot on the
        /// right, the strip scrolls so that thumbnail ends at the right edge. If it lies left of 0,
        /// the strip scrolls so it starts at the left edge.
        /// </summary>
        private void ScrollToCurrSlide()
        {
            ushort currSlide = presentation.GetSlideNumber();
            // For example, with width 109 and gap 5, slide 10 at scroll 0 sits at 5 + 9 * 114 =
            // 1031. That is past 1024 - 114 = 910, so the target is 1024 - (2.5 + 1140) = -118.5.
            float slideX = _slideSwitcherScroll.GetScrollX() + _slideSwitcherScrollViewSlideHorGap +
                (currSlide - 1) * (_slideSwitcherScrollViewSlideWidth + _slideSwitcherScrollViewSlideHorGap);
            Debug.Log(slideX);
            float t1 = Screen.width - (_slideSwitcherScrollViewSlideWidth + _slideSwitcherScrollViewSlideHorGap);
            float t2 = Screen.width - (0.5f * _slideSwitcherScrollViewSlideHorGap + currSlide *
                (_slideSwitcherScrollViewSlideWidth + _slideSwitcherScrollViewSlideHorGap));

            if (slideX > Screen.width - (_slideSwitcherScrollViewSlideWidth + _slideSwitcherScrollViewSlideHorGap))
            {
                Debug.Log("t1 = " + t1);
                Debug.Log("t2 = " + t2);
                _slideSwitcherScroll.GoToX(Screen.width - (0.5f * _slideSwitcherScrollViewSlideHorGap + currSlide *
                    (_slideSwitcherScrollViewSlideWidth + _slideSwitcherScrollViewSlideHorGap)));
            }
            else if (slideX < 0)
            {
                _slideSwitcherScroll.GoToX(-(0.5f * _slideSwitcherScrollViewSlideHorGap + (currSlide - 1) *
                    (_slideSwitcherScrollViewSlideWidth + _slideSwitcherScrollViewSlideHorGap)));
            }
        }

        /// <summary>
        /// This is static so that other scripts can show or hide the arrows. The last-slide test
        /// comes first, so with a single slide only the left arrow is shown.
        /// </summary>
        public static void ShowSlideListMode(bool aVisible)
        {
            if (aVisible)
            {
                ushort curSlideNum = presentation.GetSlideNumber();
                if (curSlideNum == presentation.slideCount)
                {
                    _bSlideLeftVisible = true;
                    _bSlideRightVisible = false;
                }
                else if (curSlideNum == 1)
                {
                    _bSlideLeftVisible = false;
                    _bSlideRightVisible = true;
                }
                else
                {
                    _bSlideLeftVisible = true;
                    _bSlideRightVisible = true;
                }
            }
            else
            {
                _bSlideLeftVisible = false;
                _bSlideRightVisible = false;
            }
        }

        /// <summary>
        /// Sends the path of the given slide number, and callers pass the slide they have just
        /// shown.
        /// </summary>
        private void SendPreloadSlide(ushort aSlideNum)
        {
            _participator.GetTestsSession().SendPreloadSlide(
                    presentation.GetSlidePath(aSlideNum));
        }

        private void OnShowSlide()
        {
            // Clears the left panel's state on every slide change. The lookup needs a "Main
            // Camera" object in the scene.
            var panel = GameObject.Find("Main Camera").GetComponent<presentationLeftPanel>();
            if (panel != null)
            {
                panel.Clear();
            }
        }

        /// <summary>
        /// Returns false, without side effects, on the last slide. Otherwise the roles rotate: next
        /// becomes current, the old previous is reused as the new next, and the old current becomes
        /// previous. This happens before the loader loads, so it fills the right objects.
        /// </summary>
        private bool LoadNextSlide()
        {
            Debug.Log("LoadNextSlide");
            bool bResult = false;
            ushort nextSlideNum = (ushort)(presentation.GetSlideNumber() + 1);
            if (nextSlideNum <= presentation.slideCount)
            {
                TextureBuilder.Instance.IcnreaseWaitInterval();

                SlideImage tmpSlide = _currSlide;
                _currSlide = _nextSlide;
                _nextSlide = _prevSlide;
                _prevSlide = tmpSlide;

                _slideLoader.SetSlideObjects(_currSlide, _prevSlide, _nextSlide);
                _slideLoader.LoadAndSetSlide(nextSlideNum);

                _participator.GetTestsSession().SendShowSlide(
                        presentation.GetSlidePath(nextSlideNum));
                OnShowSlide();
                SendPreloadSlide(nextSlideNum);
                
                // The arrows are hidden while the pen or pointer tool is active.
                ShowSlideListMode(!(presentationLeftPanel.bActPen
                                                        || presentationLeftPanel.bActPointer));
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Mirrors LoadNextSlide. It returns false on slide 1, and otherwise previous becomes
        /// current, next becomes previous, and current becomes next.
        /// </summary>
        private bool LoadPrevSlide()
        {
            Debug.Log("LoadPrevSlide");
            bool bResult = false;
            ushort prevSlideNum = (ushort)(presentation.GetSlideNumber() - 1);
            if (prevSlideNum > 0)
            {
                TextureBuilder.Instance.IcnreaseWaitInterval();

                SlideImage tmpSlide = _currSlide;
                _currSlide = _prevSlide;
                _prevSlide = _nextSlide;
                _nextSlide = tmpSlide;
                
                _slideLoader.SetSlideObjects(_currSlide, _prevSlide, _nextSlide);
                _slideLoader.LoadAndSetSlide(prevSlideNum);

                _participator.GetTestsSession().SendShowSlide(
                        presentation.GetSlidePath(prevSlideNum));
                OnShowSlide();
                SendPreloadSlide(prevSlideNum);

                ShowSlideListMode(!(presentationLeftPanel.bActPen
                                                        || presentationLeftPanel.bActPointer));
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Converts the design-space layout into screen pixels through ScaleCoordinates2. Sizes,
        /// gaps and rectangles are scaled, and the slide area starts at scaled 50 and runs to the
        /// right screen edge.
        /// </summary>
        private void GuiCorector()
        {
            _slideSwitcherScrollViewSlideHeight = _scl.GetScaleH(_slideSwitcherScrollViewSlideHeight, true);
            _slideSwitcherScrollViewSlideWidth = _scl.GetScaleW(_slideSwitcherScrollViewSlideWidth, true);
            _slideSwitcherScrollViewSlideHorGap = _scl.GetScaleX(ANCHOR.CENTER, _slideSwitcherScrollViewSlideHorGap);

            _scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref _slidePreloaderRect, true);
            _scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref _slideSwitcherBoxRect);
            _scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref _slideSwitcherScrollRect);
            _scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref _slideScrollRect);
            _slideScrollRect.x = _scl.GetScaleW(50, true);
            _slideScrollRect.width = Screen.width - _slideScrollRect.x;

            // The strip's content width is two edge gaps, plus one gap between each pair of
            // thumbnails, plus one width per slide. With 10 slides that is 1024 + 9 * gap + 10 *
            // width.
            int slideScrollViewWidth = 2 * _slideSwitcherScrollViewEdgeHorGap +
                            (presentation.slideCount - 1) * (_slideSwitcherScrollViewSlideHorGap) +
                            presentation.slideCount * _slideSwitcherScrollViewSlideWidth;
            _slideSwitcherScrollViewRect = new Rect(0, 0, slideScrollViewWidth, _SLIDE_SWITCHER_SCROLL_VIEW_HEIGHT);
            _scl.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref _slideSwitcherScrollViewRect);

            _scl.ScaledStyle(_guiSkinSlideSelect.button, 16);
            _scl.ScaledStyle(_guiSkinSlide.button, 16);

            _scl.GetScaleRect(ANCHOR.LEFT, ANCHOR.CENTER, ref _rectSlideLeft, true);
            // The left arrow's X is set to scaled 51 plus 11, overriding the X that the rectangle
            // scaling produced.
            _rectSlideLeft.x = _scl.GetScaleW(51, true) + _scl.GetScaleW(11, false);

            _scl.GetScaleRect(ANCHOR.RIGHT, ANCHOR.CENTER, ref _rectSlideRight, true);
        }

        /// <summary>
        /// Jumps to slide n after resetting the zoom. A step of one reuses LoadPrevSlide or
        /// LoadNextSlide. A step of two swaps the previous and next objects so that the one already
        /// holding c - 1 or c + 1 becomes the new neighbour. Every other case, including n equal to
        /// the current slide, falls through to a full jump.
        /// </summary>
        private void OnSlideChange(int n)
        {
            _scaleObjects.SetNullScale();

            ushort curSlideNum = _slideLoader.GetSlideNumber();
            bool actLoadedSlide = false;
            if (curSlideNum == n + 1) //if prev slide
            {
                actLoadedSlide = LoadPrevSlide();
            }
            else if (curSlideNum == n + 2)
            {
                // For example, with current 7 and n 5, the old previous object holds slide 6,
                // which is the new next slide, so only the roles swap.
                SlideImage tmpSlide = _nextSlide;
                _nextSlide = _prevSlide;
                _prevSlide = tmpSlide;

                _slideLoader.SetSlideObjects(_currSlide, _prevSlide, _nextSlide);
            }
            else if (curSlideNum > 0 && curSlideNum == n - 1)
            {
                actLoadedSlide = LoadNextSlide();
            }
            else if (curSlideNum > 0 && curSlideNum == n - 2)
            {
                SlideImage tmpSlide = _prevSlide;
                _prevSlide = _nextSlide;
                _nextSlide = tmpSlide;

                _slideLoader.SetSlideObjects(_currSlide, _prevSlide, _nextSlide);
            }

            // Only a successful one-step move skips this. The two-step cases and all others send
            // show and preload, then let the loader load n into the current object.
            if (!actLoadedSlide)//if no that slide
            {
                _participator.GetTestsSession().SendShowSlide(
                        presentation.GetSlidePath((ushort)n));
                OnShowSlide();
                SendPreloadSlide((ushort)n);
                _slideLoader.LoadAndSetSlide((ushort)n); //jump
            }
        }

        /// <summary>
        /// An info overlay replaces the slide GUI, and only the window manager is drawn. Otherwise
        /// windows are drawn last, so they appear above the slides and the strip.
        /// </summary>
        private void OnGUI()
        {
            if (CheckInfoIsVisible())
            {
                CWindowManager.GetInstance().OnGUI();
                return;
            }

            DrawSlideConfig();

            GUIPreloaders();

            GUIMainSlides();

            CWindowManager.GetInstance().OnGUI(); 
        }

        /// <summary>
        /// Reports whether the help, money, rating, stickers or messages panel is active, or
        /// whether the top panel's tour is visible.
        /// </summary>
        private bool CheckInfoIsVisible()
        {
            if (presentationLeftPanel.bActHelp
                || presentationLeftPanel.bActMoney
                || presentationLeftPanel.bActRating
                || presentationLeftPanel.bActStickers
                || presentationLeftPanel.bActShowMessages)
            {
                return true;
            }

            GameObject mainCamera = GameObject.Find("TopMainCamera");
            if (mainCamera != null)
            {
                presentationTopPanel tourComp = mainCamera.GetComponent<presentationTopPanel>();
                if (tourComp != null && tourComp.TourIsVisible())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The lowest scroll offset lets the last thumbnail reach the right edge, and it is 0 when
        /// the strip fits. For example, 10 slides of 109 with gap 5 on 1024 px gives 5 + 1140 -
        /// 1024 = 121, so the minimum is -121.
        /// </summary>
        private void DrawSlideConfig()
        {
            float scrollLimit = _slideSwitcherScrollViewSlideHorGap +
                presentation.slideCount * (_slideSwitcherScrollViewSlideWidth + _slideSwitcherScrollViewSlideHorGap) - Screen.width;
            if (scrollLimit < 0) scrollLimit = 0;
            _slideSwitcherScroll.minScrollX = -scrollLimit;

        }

        private void GUIPreloaders()
        {
            if (!presentationLeftPanel.eraseConfWndVisible
                && !presentationLeftPanel.bActHelp
                && !presentationLeftPanel.bActMoney
                && !presentationLeftPanel.bActQuestion
                && !presentationLeftPanel.bActRating
                && !presentationLeftPanel.bActStickers
                && !presentationLeftPanel.bActShowMessages
                && presentation.state == presentation.TEACHER_START_STATE
                && !ExitWnd.Instance.IsShow()
                && _slideLoader != null) //show preloader
            {
                // The preloader covers the slide while the loader is still on another slide
                // number, or while textures are still being built for the loaded slide.
                if (_slideLoader.GetSlideNumber() != presentation.GetSlideNumber())
                {
                    PreloaderCenter.DrawPreloaderSlide(_slideScrollRect);
                }
                else if (TextureBuilder.Instance.HasLoadingTextureFor(_slideLoader.GetSlideNumber()))
                {
                    PreloaderCenter.DrawPreloaderSlide(_slideScrollRect);
                }
            }

        }

        private void GUIMainSlides()
        {
            if (presentation.state == presentation.TEACHER_START_STATE)
            {
                // The texture lock is held for the whole strip so Update cannot add entries while
                // the loop reads them.
                Monitor.Enter(_slidePreviewTextures);
                try
                {
                    _angle -= 5;
                    // The angle drops 5 per frame and wraps to 360 once it reaches 0.
                    if (_angle <= 0) _angle = 360;

                    if (!presentationLeftPanel.bActMoney)
                    {
                        GUI.Box(_slideSwitcherBoxRect, string.Empty, _guiSkinBlueBox.box);
                    }

                    _slideSwitcherScrollViewPos = GUI.BeginScrollView(_slideSwitcherScrollRect, _slideSwitcherScrollViewPos, _slideSwitcherScrollViewRect);

                    for (ushort slideNum = 1; slideNum <= presentation.slideCount; slideNum++)
                    {
                        // Thumbnail positions come from the strip scroll's offset, not from the
                        // GUI scroll view position.
                        float slideX = _slideSwitcherScroll.GetScrollX() + _slideSwitcherScrollViewSlideHorGap +
                            (slideNum - 1) * (_slideSwitcherScrollViewSlideWidth + _slideSwitcherScrollViewSlideHorGap);
                        var b = new Rect(slideX, 0, _slideSwitcherScrollViewSlideWidth, _slideSwitcherScrollViewSlideHeight);

                        // Thumbnails entirely off screen are skipped.
                        if (b.x + b.width < 0 || b.x > Screen.width)
                        {
                            continue;
                        }

                        bool invisibleTextureActed = false;
                        Texture2D t2D;
                        if (_slidePreviewTextures.ContainsKey(slideNum))
                        {
                            t2D = (Texture2D)_slidePreviewTextures[slideNum];
                        }
                        else
                        {
                            t2D = _t2DEmpty;
                            invisibleTextureActed = true;
                        }

                        // One shared button style is reused for every thumbnail, so its
                        // backgrounds are reassigned each loop before the button is drawn.
                        _guiSkinSlideBtn.button.normal.background = t2D;
                        _guiSkinSlideBtn.button.hover.background = t2D;
                        _guiSkinSlideBtn.button.active.background = t2D;
                        _guiSkinSlideBtn.button.onNormal.background = t2D;
                        _guiSkinSlideBtn.button.onHover.background = t2D;
                        _guiSkinSlideBtn.button.onActive.background = t2D;

                        if (GUI.Button(b, string.Empty, _guiSkinSlideBtn.button))
                        {
                            // A click that arrives while the strip is still moving after a drag is
                            // ignored.
                            if (!_slideSwitcherScroll.moving)
                            {
                                OnSlideChange(slideNum);
                            }
                        }

                        if (invisibleTextureActed)
                        {
                            // A spinner half the thumbnail height is centred on a thumbnail that
                            // has no preview yet.
                            PreloaderCenter.DrawPreloader(new Rect(b.width / 2 - b.height / 4 + b.x, b.y + b.height / 4, b.height / 2, b.height / 2));
                        }

                        //draw cur slide with borders
                        GUISkin curSkins;
                        if (slideNum == presentation.GetSlideNumber())
                        {
                            curSkins = _guiSkinSlideSelect;
                            // The current slide's thumbnail gets the highlighted skin, and its
                            // texture is passed to RatingsBase.
                            RatingsBase.t2d = t2D;
                        }
                        else
                        {
                            curSkins = _guiSkinSlide;
                        }

                        // The number badge is a square of height / 3.1 at the thumbnail's top
                        // left, for example 82 / 3.1 truncated to 26.
                        var slideBnt = new Rect(b.x, 0, (int)(b.height / 3.1), (int)(b.height / 3.1));
                        GUI.Button(slideBnt, "" + slideNum, curSkins.button);
                    }

                    GUI.EndScrollView();
                }
                finally
                {
                    Monitor.Exit(_slidePreviewTextures);
                }
            }

            // The arrow buttons are drawn in any state, depending only on the visibility flags.
            if (_bSlideLeftVisible) //Left
            {
                if (GUI.Button(_rectSlideLeft, string.Empty, _skinSlideLeft.box)) //prev image
                {
                    LoadPrevSlide();
                    ScrollToCurrSlide();
                }
            }
            if (_bSlideRightVisible) //Right
            {
                if (GUI.Button(_rectSlideRight, string.Empty, _skinSlideRight.box)) //next image
                {
                    LoadNextSlide();
                    ScrollToCurrSlide();
                }
            }

        }

        /// <summary>
        /// The sender is the file command carrying one preview image, and the slide number is taken
        /// from its file name.
        /// </summary>
        private void OnGetPreviewFile(object sender, EventArgs e)
        {
            GetFileIn cmd = (GetFileIn)sender;

            Debug.Log("PresentationScript OnGetPreviewFile curfilename==" + cmd.GetFileName());
            byte[] imgData = cmd.GetFileData();

            var slideNum = presentation.GetSlideNumberFromPath(cmd.GetFileName());

            Monitor.Enter(_slidePreviewData);
            try
            {
                // Only the first preview fixes the thumbnail aspect. For example, a 1600x1200
                // image gives ceil(82 * 1600 / 1200) = 110, which is then scaled to the screen.
                if (_wPreview == 0 && _hPreview == 0)
                {
                    Debug.Log("init size preview");
                    SlideImage.GetJPGTextureSize(imgData, out _wPreview, out _hPreview);
                    _slideSwitcherScrollViewSlideWidth = Mathf.CeilToInt(
                        _SLIDE_SWITCHER_SCROLL_VIEW_HEIGHT * _wPreview / (float)_hPreview);
                    _slideSwitcherScrollViewSlideWidth = _scl.GetScaleW(_slideSwitcherScrollViewSlideWidth, true);
                }

                // Hashtable.Add throws if this slide number is still pending, which happens when a
                // second preview for it arrives before Update drains the table.
                _slidePreviewData.Add(slideNum, imgData);
            }
            finally
            {
                Monitor.Exit(_slidePreviewData);
            }
        }

        /// <summary>
        /// The question id is increased locally before the start command is sent, and any
        /// remembered aborted id is cleared.
        /// </summary>
        public void StartQuestion(int aTime, string aQuestion, int studentAnswerMode)
        {
            string slidePath = presentation.currentSlidePath;
            presentation.questionID++;
            presentation.question = aQuestion;

            presentation.lastAbortedQuestionID = 0;
            _participator.GetTestsSession()
                .SendStartQuestion(slidePath, aQuestion, presentation.questionID, aTime, true, studentAnswerMode);
        }

        /// <summary>
        /// The abort is sent for the current id, which is then remembered as aborted and rolled
        /// back, so the next StartQuestion reuses the same number. That question's answers are
        /// removed only when the results object exists.
        /// </summary>
        public void TerminateQuestion()
        {
            _participator.GetTestsSession().SendAbortQuestion(presentation.questionID);
            CTimer.GetInstance().StopTimer();
            presentation.lastAbortedQuestionID = presentation.questionID;
            presentation.questionID--;

            if (GameObject.Find("studentForCheckDraw") == null)
            {
                return;
            }

            ResultsHandler handler = GameObject.Find("studentForCheckDraw").GetComponent<ResultsHandler>();
            handler.DeleteAnswerContainer(presentation.lastAbortedQuestionID);
        }
        /// <summary>
        /// Sends the end command for the current question id, and OnQuestionTimeOver calls it when
        /// the timer completes.
        /// </summary>
        public void EndQuestion()
        {
            _participator.GetTestsSession().SendEndQuestion(presentation.questionID);
        }

        /// <summary>
        /// Sticker events are wired only when the board is active. Each assignment replaces
        /// whatever handler the participator held before.
        /// </summary>
        public void OpenBoardStickers()
        {
            if (!stickersBoard.activeSelf)
            {
                return;
            }

            _participator.evOnStickerEdit = new EventHandler(stickersBoard.GetComponent<StickersManager>().OnStickerEdit);
            _participator.evOnStickerUpdate = new EventHandler(stickersBoard.GetComponent<StickersManager>().OnStickerUpdate);
            _participator.evOnStickerDelete = new EventHandler(stickersBoard.GetComponent<StickersManager>().OnStickerDelete);
        }

        /// <summary>
        /// Routes messages that students send to the teacher into the Messages component, replacing
        /// any earlier handler.
        /// </summary>
        public void Messages()
        {
            _participator.evOnSendMessageToTeacher = new EventHandler(_messages.GetComponent<Messages>().OnSendMessageToTeacher);
            
        }

      
    }
}
