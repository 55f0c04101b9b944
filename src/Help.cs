/*
 * Plays a scripted, self-advancing help animation with Unity's immediate-mode GUI: a teacher with
 * a tablet, four students with phones and a projector, plus icons, hands, a key and answer marks
 * that move between them. PrepareForShow runs Init, which loads the textures, sets rects in design
 * coordinates, scales them to the screen and then makes the first call to TweenStepFinished. That
 * method works as a step counter. Each step swaps textures or label text, rebuilds the
 * _drawingOrderFunc list of draw callbacks, and then starts either a tween whose completion calls
 * it again or a WaitSeconds coroutine that does. OnGUI runs that list in order while isVisible is
 * true, Update advances the tween updater, and the tweens are handed the same RectRef objects that
 * the draw methods read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.common;
using Assets.common.draw;
using Assets.Teacher.scripts;
using UnityEngine;
using UnityEngine.Events;

namespace Assets
{
    /// <summary>
    /// Класс для вкладки справки
    /// </summary>
    public class Help : MonoBehaviour
    {
        /// <summary>
        /// Событие клика на кнопку назад
        /// </summary>
        [SerializeField]
        private UnityEvent _onBtnBack;

        /// <summary>
        /// Ссылка на твинмашину
        /// </summary>
        private CTweenUpdater _tweenUpdater;
        /// <summary>
        /// Текущий шаг справки
        /// </summary>
        private int _currentHelpStep;
        /// <summary>
        /// Текущий этап справки (с ответами)
        /// </summary>
        private int _currentStage = 1;
        /// <summary>
        /// Ссылка на телефон ученика
        /// </summary>
        private Texture2D _studentPhoneTex;
        /// <summary>
        /// Ссылка на проектор
        /// </summary>
        private Texture2D _projectorTex;
        /// <summary>
        /// Лицо ученика 1
        /// </summary>
        private Texture2D _studentFace1Tex;
        /// <summary>
        /// Лицо ученика 2
        /// </summary>
        private Texture2D _studentFace2Tex;
        /// <summary>
        /// Лицо ученика 3
        /// </summary>
        private Texture2D _studentFace3Tex;
        /// <summary>
        /// Лицо ученика 4
        /// </summary>
        private Texture2D _studentFace4Tex;
        /// <summary>
        /// Лицо учителя
        /// </summary>
        private Texture2D _teacherFaceTex;
        /// <summary>
        /// Телефон учителя
        /// </summary>
        private Texture2D _teacherPhoneTex;
        /// <summary>
        /// Кнопка возврата к презентации
        /// </summary>
        private Texture2D _backToPresentationTex;
        /// <summary>
        /// Иконочка учителя
        /// </summary>
        private Texture2D _iconTeacherTex;
        /// <summary>
        /// Иконочка ученика
        /// </summary>
        private Texture2D _iconStudentTex;
        /// <summary>
        /// Иконочка проектора
        /// </summary>
        private Texture2D _iconProjectorTex;
        /// <summary>
        /// Рука
        /// </summary>
        private Texture2D _handTex;
        /// <summary>
        /// Иконка с текущим файлом на телефоне учителя
        /// </summary>
        private Texture2D _pptIconTex;
        /// <summary>
        /// Иконка ответа 1 ученика
        /// </summary>
        private Texture2D _answerIcon1Tex;
        /// <summary>
        /// Иконка ответа 2 ученика
        /// </summary>
        private Texture2D _answerIcon2Tex;
        /// <summary>
        /// Иконка ответа 3 ученика
        /// </summary>
        private Texture2D _answerIcon3Tex;
        /// <summary>
        /// Иконка ответа 4 ученика
        /// </summary>
        private Texture2D _answerIcon4Tex;
        /// <summary>
        /// Этапы
        /// </summary>
        private Texture2D _stepTex;
        /// <summary>
        /// Текстура для подсветки выбранной цели на телефоне
        /// </summary>
        private Texture2D _selectedZoneTex;
        /// <summary>
        /// Первая начальная заглушка для экрана телефона
        /// </summary>
        private Texture2D _studentInit1Tex;
        /// <summary>
        /// Вторая начальная заглушка для экрана телефона
        /// </summary>
        private Texture2D _studentInit2Tex;
        /// <summary>
        /// Третья начальная заглушка для экрана телефона
        /// </summary>
        private Texture2D _studentInit3Tex;
        /// <summary>
        /// Четвертая начальная заглушка для экрана телефона
        /// </summary>
        private Texture2D _studentInit4Tex;
        /// <summary>
        /// Текстура ключа
        /// </summary>
        private Texture2D _keyTex;

        /// <summary>
        /// Дельта учителя
        /// </summary>
        private const int _TEACHER_DELTA = 6;
        /// <summary>
        /// Дельта ученика
        /// </summary>
        private const int _STUDENT_DELTA = 4;

        // GUI ELEMENTS Original Coordinates
        // Координаты из дизайнов
        /// <summary>
        /// Фон Ученик1
        /// </summary>
        private RectRef _studentGroup1Rect;
        /// <summary>
        /// Фон Ученик2
        /// </summary>
        private RectRef _studentGroup2Rect;
        /// <summary>
        /// Фон Ученик3
        /// </summary>
        private RectRef _studentGroup3Rect;
        /// <summary>
        /// Фон Ученик4
        /// </summary>
        private RectRef _studentGroup4Rect;
        /// <summary>
        /// Фон Учителя
        /// </summary>
        private RectRef _teacherGroupRect;
        /// <summary>
        /// Фон проектора
        /// </summary>
        private RectRef _projectorRect;
        /// <summary>
        /// Фон лица ученика
        /// </summary>
        private RectRef _studentFaceInsideGroupRect;
        /// <summary>
        /// Фон телефона ученика
        /// </summary>
        private RectRef _studentPhoneInsideGroupRect;
        /// <summary>
        /// Фон телефона ученика для экрана
        /// </summary>
        private RectRef _studentScreenPhoneInsideGroupRect;
        /// <summary>
        /// Фон  руки внутри ученика
        /// </summary>
        private RectRef _studentHandInsideGroupRect;
        /// <summary>
        /// Фон лица учителя
        /// </summary>
        private RectRef _teacherFaceInsideGroupRect;
        /// <summary>
        /// Фон телефона учителя
        /// </summary>
        private RectRef _teacherPhoneInsideGroupRect;
        /// <summary>
        /// Фон руки внутри учителя
        /// </summary>
        private RectRef _teacherHandInsideGroupRect;
        /// <summary>
        /// Фон кнопки назад
        /// </summary>
        private RectRef _backToPresentationBtnRect;
        /// <summary>
        /// Фон заголовка
        /// </summary>
        private RectRef _labelRect;
        /// <summary>
        /// Фон группы учителя для заглатия
        /// </summary>
        private RectRef _teacherGroupFullScreenRect;
        /// <summary>
        /// Фон группы ученика для заглатия
        /// </summary>
        private RectRef _studentGroupFullScreenRect;
        /// <summary>
        /// Фон двигающейся группы
        /// </summary>
        private RectRef _backMovingGroupRect;
        /// <summary>
        /// Фон всего экрана игры
        /// </summary>
        private RectRef _fullScreenRect;
        /// <summary>
        /// Сдвиг группы учителя при показе презы
        /// </summary>
        private int _xShiftTeacherGroupFullScreenForPpt;
        /// <summary>
        /// Сдвиг с учетом размеров экрана прожектора
        /// (ниже середины экрана)
        /// </summary>
        private int _centerProjectorShift;
        /// <summary>
        /// Фон иконки учителя
        /// </summary>
        private RectRef _iconTeacherRect;
        /// <summary>
        /// Фон иконки ученика 1
        /// </summary>
        private RectRef _iconStudent1Rect;
        /// <summary>
        /// Фон иконки ученика 2
        /// </summary>
        private RectRef _iconStudent2Rect;
        /// <summary>
        /// Фон иконки ученика 3
        /// </summary>
        private RectRef _iconStudent3Rect;
        /// <summary>
        /// Фон иконки ученика 4
        /// </summary>
        private RectRef _iconStudent4Rect;
        /// <summary>
        /// Фон иконки проектора
        /// </summary>
        private RectRef _iconProjectorRect;
        /// <summary>
        /// Фон большого значка руки
        /// </summary>
        private RectRef _curentBigHandRect;
        /// <summary>
        /// Позиция начального сдвига
        /// </summary>
        private int _step2TeacherGroupShift;
        /// <summary>
        /// Позиция начального сдвига проектора
        /// </summary>
        private int _step2ProjectorShift;
        /// <summary>
        /// Позиция экрана для иконки ppt
        /// </summary>
        private RectRef _pptIconRect;
        /// <summary>
        /// Позиция иконки ответа
        /// </summary>
        private RectRef _answerIconRect;
        /// <summary>
        /// Позиция шагов
        /// </summary>
        private RectRef _stepHeaderRect;
        /// <summary>
        /// Позиция ключика
        /// </summary>
        private RectRef _keyRect;
        /// <summary>
        /// Позиция ключика
        /// </summary>
        private RectRef _keyEndRect;

        /// <summary>
        /// Ссылка на SC
        /// </summary>
        private ScaleCoordinates2 _slcr;
        /// <summary>
        /// Стиль бэка
        /// </summary>
        private GUIStyle _backgroundBoxStyle;
        /// <summary>
        /// Стиль кнопки бека
        /// </summary>
        private GUIStyle _backBtnStyle;
        /// <summary>
        /// Стиль текстового лейбла
        /// </summary>
        private GUIStyle _labelTextStyle;
        /// <summary>
        /// Шрифт текстового лейбла
        /// </summary>
        private Font _topLabelsFont;
        /// <summary>
        /// Контейнер для текстуры учителя
        /// </summary>
        private TextureContainer _textureContainerTeacher;
        /// <summary>
        /// Контейнер для текстуры ученика 1
        /// </summary>
        private TextureContainer _textureContainerStudent1;
        /// <summary>
        /// Контейнер для текстуры ученика 2
        /// </summary>
        private TextureContainer _textureContainerStudent2;
        /// <summary>
        /// Контейнер для текстуры ученика 3
        /// </summary>
        private TextureContainer _textureContainerStudent3;
        /// <summary>
        /// Контейнер для текстуры ученика 4
        /// </summary>
        private TextureContainer _textureContainerStudent4;
        /// <summary>
        /// Контейнер для иконки с ответом ученика 1
        /// </summary>
        private TextureContainer _textureContainerStudent1A;
        /// <summary>
        /// Контейнер для иконки с ответом ученика 2
        /// </summary>
        private TextureContainer _textureContainerStudent2A;
        /// <summary>
        /// Контейнер для иконки с ответом ученика 3
        /// </summary>
        private TextureContainer _textureContainerStudent3A;
        /// <summary>
        /// Контейнер для иконки с ответом ученика 4
        /// </summary>
        private TextureContainer _textureContainerStudent4A;
        /// <summary>
        /// Последняя анимация группы
        /// </summary>
        private TweenGroupMover _lastTweenGroup;
        /// <summary>
        /// Последняя анимация руки
        /// </summary>
        private TweenGroupMover _lastTweenHand;

        // CONTROLLERS
        // UI
        /// <summary>
        /// Текущий текст в лейбле
        /// </summary>
        private string _currentLabelText;

        /// <summary>
        /// Количество ответивших
        /// </summary>
        private int _showAnswers;
        /// <summary>
        /// Если истина, то рисуем линии при движении групп
        /// </summary>
        private bool _showLines;
        /// <summary>
        /// Если истина, то показываем выбранную зону в телефоне
        /// </summary>
        private bool _showSelectedZone;
        /// <summary>
        /// Если истина, то делаем телефон учителя прозрачным
        /// </summary>
        private bool _showAlphaTeacher;
        /// <summary>
        /// Видемость справки
        /// </summary>
        public bool isVisible;

        /// <summary>
        /// Если истина, то рисуем начальные экраны телефонов
        /// </summary>
        private bool _initStudentScreens = true;

        /// <summary>
        /// Список со ссылками на загрузку интерфейса
        /// </summary>
        private readonly List<Action> _drawingOrderFunc = new List<Action>();

        /// <summary>
        /// Конструктор
        /// </summary>
        public Help() {
        }

        /// <summary>
        /// Очистка тестур при уходе со страницы
        /// </summary>
        public void ClearOnClose() {
            // _studentPhoneTex serves as the marker for whether textures are loaded: it is set in
            // Init and nulled here, so a second close, or a close before any show, returns without
            // calling UnloadUnusedAssets again.
            if (_studentPhoneTex == null) {
                return;
            }

            // Only the references are dropped here. Every draw method reads these fields, so after
            // this the help must go through PrepareForShow (Init) again before it is made visible.
            _studentPhoneTex = null;
            _projectorTex = null;
            _studentFace1Tex = null;
            _studentFace2Tex = null;
            _studentFace3Tex = null;
            _studentFace4Tex = null;
            _teacherFaceTex = null;
            _teacherPhoneTex = null;
            _iconTeacherTex = null;
            _iconStudentTex = null;
            _iconProjectorTex = null;
            _backToPresentationTex = null;
            _handTex = null;
            _pptIconTex = null;
            _answerIcon1Tex = null;
            _answerIcon2Tex = null;
            _answerIcon3Tex = null;
            _answerIcon4Tex = null;
            _stepTex = null;
            _selectedZoneTex = null;
            _keyTex = null;

            // Resources.UnloadUnusedAssets frees loaded assets that nothing references any more,
            // so the textures nulled above can actually leave memory.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Первичная инициализация компонентов и переменных
        /// </summary>
        private void Init() {
            // Everything from here is rebuilt on every show, so a reopened help starts again with
            // fresh rects, no running tweens and no waits of the last show.
            StopAllCoroutines();
            // The shared screen scaler is fetched on every show, before GuiCorrector and
            // InitStyles use it.
            _slcr = ScaleCoordinates2.Instance;

            // A new updater and new containers replace the previous show's objects, so tweens
            // still held by the old updater no longer reach the rects of this show.
            _tweenUpdater = new CTweenUpdater();
            _textureContainerTeacher = new TextureContainer();
            _textureContainerStudent1 = new TextureContainer();
            _textureContainerStudent2 = new TextureContainer();
            _textureContainerStudent3 = new TextureContainer();
            _textureContainerStudent4 = new TextureContainer();
            _textureContainerStudent1A = new TextureContainer();
            _textureContainerStudent2A = new TextureContainer();
            _textureContainerStudent3A = new TextureContainer();
            _textureContainerStudent4A = new TextureContainer();

            // These are the first-state images of the phone, projector and tablet. Later steps of
            // TweenStepFinished swap the same fields to other images, and the draw methods simply
            // draw whatever texture the field holds at that moment.
            _studentPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/phone_clear");
            _projectorTex = Resources.Load<Texture2D>("Teacher/img/help/projector_clear");
            _studentFace1Tex = Resources.Load<Texture2D>("Teacher/img/help/student1");
            _studentFace2Tex = Resources.Load<Texture2D>("Teacher/img/help/student2");
            _studentFace3Tex = Resources.Load<Texture2D>("Teacher/img/help/student3");
            _studentFace4Tex = Resources.Load<Texture2D>("Teacher/img/help/student4");
            _teacherFaceTex = Resources.Load<Texture2D>("Teacher/img/help/teacher");
            _teacherPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/tablet_clear");
            _iconTeacherTex = Resources.Load<Texture2D>("Teacher/img/help/icon_teacher");
            _iconStudentTex = Resources.Load<Texture2D>("Teacher/img/help/icon_student");
            _iconProjectorTex = Resources.Load<Texture2D>("Teacher/img/help/icon_projector");
            _backToPresentationTex = Resources.Load<Texture2D>("Teacher/img/help/b_back");
            _handTex = Resources.Load<Texture2D>("Teacher/img/help/hand");
            _pptIconTex = Resources.Load<Texture2D>("Teacher/img/help/ppt_icon");
            _answerIcon1Tex = Resources.Load<Texture2D>("Teacher/img/help/check_red");
            _answerIcon2Tex = Resources.Load<Texture2D>("Teacher/img/help/check_purple");
            _answerIcon3Tex = Resources.Load<Texture2D>("Teacher/img/help/check_blue");
            _answerIcon4Tex = Resources.Load<Texture2D>("Teacher/img/help/check_orange");
            _stepTex = Resources.Load<Texture2D>("Teacher/img/help/steps1");
            _selectedZoneTex = Resources.Load<Texture2D>("Teacher/img/help/stroke");
            _keyTex = Resources.Load<Texture2D>("Teacher/img/help/key");
            _topLabelsFont = Resources.Load<Font>("common/font/HelveticaNeueLight");

            // These are solid 2×2 colour textures drawn over each student's phone screen while
            // _initStudentScreens is true. Step 4 turns that flag off.
            _studentInit1Tex = GlobalManager.MakeTex(2, 2, new Color32(91, 220, 85, 255));
            _studentInit2Tex = GlobalManager.MakeTex(2, 2, new Color32(22, 176, 241, 255));
            _studentInit3Tex = GlobalManager.MakeTex(2, 2, new Color32(255, 98, 50, 255));
            _studentInit4Tex = GlobalManager.MakeTex(2, 2, new Color32(186, 100, 250, 255));
            // This is a key, not display text: DrawTopElements passes it through
            // Translate.Instance.T on every draw, and the steps replace it as the story moves on.
            _currentLabelText = "Launch application";


            // The rects are new objects on each show. Steps 21 and later shift some of them in
            // place (for example _teacherGroupRect.rect.y), and rebuilding them here undoes those
            // shifts.
            _studentGroup1Rect = new RectRef();
            _studentGroup2Rect = new RectRef();
            _studentGroup3Rect = new RectRef();
            _studentGroup4Rect = new RectRef();
            _teacherGroupRect = new RectRef();
            _projectorRect = new RectRef();
            _studentFaceInsideGroupRect = new RectRef();
            _studentPhoneInsideGroupRect = new RectRef();
            _studentHandInsideGroupRect = new RectRef();
            _teacherFaceInsideGroupRect = new RectRef();
            _teacherPhoneInsideGroupRect = new RectRef();
            _teacherHandInsideGroupRect = new RectRef();
            _backToPresentationBtnRect = new RectRef();
            _labelRect = new RectRef();

            _iconTeacherRect = new RectRef();
            _iconStudent1Rect = new RectRef();
            _iconStudent2Rect = new RectRef();
            _iconStudent3Rect = new RectRef();
            _iconStudent4Rect = new RectRef();
            _iconProjectorRect = new RectRef();
            _teacherGroupFullScreenRect = new RectRef();
            _fullScreenRect = new RectRef();
            _curentBigHandRect = new RectRef();
            _studentGroupFullScreenRect = new RectRef();
            _pptIconRect = new RectRef();
            _answerIconRect = new RectRef();
            _stepHeaderRect = new RectRef();

            _studentScreenPhoneInsideGroupRect = new RectRef();
            _keyRect = new RectRef();
            _keyEndRect = new RectRef();

            _tweenUpdater.StopAllTweens();

            // All step state goes back to the start: step counter 0, so the next TweenStepFinished
            // call builds the starting draw order; no answers shown; stage 1, so no step header;
            // initial phone screens on.
            _currentHelpStep = 0;
            _showAnswers = 0;
            _currentStage = 1;
            _showLines = false;
            _lastTweenHand = null;
            _showSelectedZone = false;
            _initStudentScreens = true;
            _showAlphaTeacher = false;

            // These are design coordinates, turned into screen coordinates by GuiCorrector. The
            // four student groups share group 1's y, width and height and differ only in x (32,
            // 280, 550, 800).
            _studentGroup1Rect.rect = new Rect( 32, 566, 180, 170);
            _studentGroup2Rect.rect = new Rect( 280, _studentGroup1Rect.rect.y, _studentGroup1Rect.rect.width, _studentGroup1Rect.rect.height );
            _studentGroup3Rect.rect = new Rect( 550, _studentGroup1Rect.rect.y, _studentGroup1Rect.rect.width, _studentGroup1Rect.rect.height );
            _studentGroup4Rect.rect = new Rect( 800, _studentGroup1Rect.rect.y, _studentGroup1Rect.rect.width, _studentGroup1Rect.rect.height );
            _teacherGroupRect.rect = new Rect (90, 30, 334, 354);
            // This is the projector area in design units. Step 2 centres the projector icon in it,
            // and step 21 moves it down.
            _projectorRect.rect = new Rect(598, 100, 505.78f, 514.456f);

            // Вычисляем нужные положения элементов согласно макетам
            _studentFaceInsideGroupRect.rect = new Rect( 2, 2, 68, 68 );
            // The phone sits under the face with a 4-unit gap: y = 2 + 68 + 4 = 74 in design units
            // of the student group.
            _studentPhoneInsideGroupRect.rect = new Rect( _studentFaceInsideGroupRect.rect.x, _studentFaceInsideGroupRect.rect.y + _studentFaceInsideGroupRect.rect.height + 4, 191.16f, 196.55501f );
            // The hand is placed 48 units below the phone top (74 + 48 = 122) and 70 units from
            // the group's left edge, so it overlaps the phone.
            _studentHandInsideGroupRect.rect = new Rect(70, _studentPhoneInsideGroupRect.rect.y + 48, 188.328f, 192);

            // The initial coloured screen is inset into the phone image, 10 units below its top (y
            // = 84) and 22 units from the left.
            _studentScreenPhoneInsideGroupRect.rect = new Rect( 22f, _studentPhoneInsideGroupRect.rect.y + 10, 144, 76 );

            _teacherFaceInsideGroupRect.rect = new Rect( 8, 2, 94, 94 );
            // The teacher's tablet follows the same rule as the student phone, with a 6-unit gap:
            // y = 2 + 94 + 6 = 102.
            _teacherPhoneInsideGroupRect.rect = new Rect( 2, _teacherFaceInsideGroupRect.rect.y + _teacherFaceInsideGroupRect.rect.height + 6, 332,328 );
            // The teacher's hand starts 178 units below the tablet top, at y = 280 in
            // teacher-group units.
            _teacherHandInsideGroupRect.rect = new Rect( 80, _teacherPhoneInsideGroupRect.rect.y + 178, 188.328f, 192);

            // The back button is anchored LEFT/TOP in GuiCorrector, so it stays in the top-left
            // corner whatever the screen aspect.
            _backToPresentationBtnRect.rect = new Rect(0, 0, 73, 73);
            _labelRect.rect = new Rect(0, 0, 1024, 70);

            // These are the target rects used when a teacher or student group is enlarged by
            // ScaleGroupMove. They are scaled with a CENTER/CENTER anchor.
            _teacherGroupFullScreenRect.rect = new Rect( 236, 80 , 548,590);
            _studentGroupFullScreenRect.rect = new Rect( 274, 201, 476, 366);
            // This rect is already in real screen pixels and is not passed to GuiCorrector.
            // ScaleGroupMove tweens the background box up to it, so the coloured backdrop grows to
            // cover the whole screen.
            _fullScreenRect.rect = new Rect (0, 0, Screen.width, Screen.height);

            // The icons form one row in design units. The teacher icon is at x 386, the student
            // icon 14 units to its right (386 + 76 + 14 = 476), and the projector icon 28 units
            // further on (386 + 152 + 28 = 566).
            _iconTeacherRect.rect = new Rect( 386, 430,  76, 76 );
            _iconStudent1Rect.rect = new Rect( _iconTeacherRect.rect.x + _iconTeacherRect.rect.width + 14, _iconTeacherRect.rect.y, _iconTeacherRect.rect.width, _iconTeacherRect.rect.height );
            // Rect is a struct, so these assignments copy the values. All four student icons start
            // stacked in one spot, and they split apart only when step 2 tweens each one to its
            // own student.
            _iconStudent2Rect.rect = _iconStudent1Rect.rect;
            _iconStudent3Rect.rect = _iconStudent1Rect.rect;
            _iconStudent4Rect.rect = _iconStudent1Rect.rect;
            _iconProjectorRect.rect = new Rect( _iconTeacherRect.rect.x + _iconTeacherRect.rect.width * 2 + 28, _iconTeacherRect.rect.y, _iconTeacherRect.rect.width, _iconTeacherRect.rect.height );

            // The large hand used for presses on an enlarged group. Before step 16, BigHandPress
            // passes this rect to GetPressBigHand.
            _curentBigHandRect.rect = new Rect(668f, 449, 302.67f, 312);
            _pptIconRect.rect = new Rect(748f, 96, 166f,160);
            _answerIconRect.rect = new Rect( 0, 0, 34, 28 );
            _stepHeaderRect.rect = new Rect( 285, 74, 465, 43 );
            _keyRect.rect = new Rect( 180, 225, 160, 75 );
            _keyEndRect.rect = new Rect( 880, 465, 90, 42 );

            // These shifts are in design units. GuiCorrector converts them to pixels along the
            // axis each one is used on, so they must be set before it runs.
            _centerProjectorShift = 74;
            _step2TeacherGroupShift = 80;
            _step2ProjectorShift = 50;
            _xShiftTeacherGroupFullScreenForPpt = 111;
            // GuiCorrector must come after all design rects and shifts are set and before the
            // first step, because the steps read the scaled values.
            GuiCorrector();

            // This starts the chain. With _currentHelpStep at 0, TweenStepFinished builds the
            // starting draw order, moves to step 1 and schedules step 2.
            TweenStepFinished(null);
        }

        /// <summary>
        /// Корректирует координаты на рабочем интерфейсе
        /// Использует scaleCoordinates для определения координат
        /// </summary>
        private void GuiCorrector() {
            // The design sizes of the student and teacher groups are saved before those rects are
            // scaled. The inner scalers below need both the old size and the new one.
            int scW = (int)_studentGroup1Rect.rect.width;
            int scH = (int)_studentGroup1Rect.rect.height;
            int scW1 = (int)_teacherGroupRect.rect.width;
            int scH1 = (int)_teacherGroupRect.rect.height;
            // Each group is anchored by where it sits: students to the bottom edge, teacher and
            // projector to the top, and the icons and full-screen targets to the centre.
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.BOTTOM, ref _studentGroup1Rect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.BOTTOM, ref _studentGroup2Rect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.BOTTOM, ref _studentGroup3Rect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.BOTTOM, ref _studentGroup4Rect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.TOP, ref _teacherGroupRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.TOP, ref _projectorRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.LEFT, ANCHOR.TOP, ref _backToPresentationBtnRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.CENTER, ref _iconTeacherRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.CENTER, ref _iconStudent1Rect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.CENTER, ref _iconStudent2Rect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.CENTER, ref _iconStudent3Rect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.CENTER, ref _iconStudent4Rect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.CENTER, ref _iconProjectorRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.CENTER, ref _teacherGroupFullScreenRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.CENTER, ref _studentGroupFullScreenRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.TOP, ref _labelRect.rect );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.BOTTOM, ref _curentBigHandRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.TOP, ref _pptIconRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.CENTER, ref _answerIconRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.TOP, ref _stepHeaderRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.TOP, ref _keyRect.rect, true );
            _slcr.GetScaleRect( ANCHOR.CENTER, ANCHOR.TOP, ref _keyEndRect.rect, true );

            // Vertical shifts scale as y values and the horizontal shift as an x value, so they
            // match the rects they are later added to or assigned into.
            _centerProjectorShift = _slcr.GetScaleY( ANCHOR.TOP, _centerProjectorShift );
            _step2TeacherGroupShift = _slcr.GetScaleY( ANCHOR.TOP, _step2TeacherGroupShift );
            _step2ProjectorShift =  _slcr.GetScaleY( ANCHOR.TOP, _step2ProjectorShift );
            _xShiftTeacherGroupFullScreenForPpt = _slcr.GetScaleX( ANCHOR.CENTER, _xShiftTeacherGroupFullScreenForPpt );

            // The inner student rects are scaled by the group's own change in size, from its
            // design size to its scaled size. That keeps face, phone, screen and hand in
            // proportion inside the group.
            ScaleCoordinates sc = new ScaleCoordinates(scW, scH, (int)_studentGroup1Rect.rect.width, (int)_studentGroup1Rect.rect.height);
            sc.GetScaleRect( ANCHOR.LEFT, ANCHOR.TOP, ref _studentFaceInsideGroupRect.rect, true );
            sc.GetScaleRect( ANCHOR.LEFT, ANCHOR.BOTTOM, ref _studentPhoneInsideGroupRect.rect, true );
            sc.GetScaleRect( ANCHOR.LEFT, ANCHOR.BOTTOM, ref _studentScreenPhoneInsideGroupRect.rect, true );
            sc.GetScaleRect( ANCHOR.LEFT, ANCHOR.BOTTOM, ref _studentHandInsideGroupRect.rect, true );

            // The same scaling is done for the teacher group: the face is anchored top-left and
            // the tablet and hand bottom-left inside it.
            ScaleCoordinates sc1 = new ScaleCoordinates(scW1, scH1, (int)_teacherGroupRect.rect.width, (int)_teacherGroupRect.rect.height);
            sc1.GetScaleRect( ANCHOR.LEFT, ANCHOR.TOP, ref _teacherFaceInsideGroupRect.rect, true );
            sc1.GetScaleRect( ANCHOR.LEFT, ANCHOR.BOTTOM, ref _teacherPhoneInsideGroupRect.rect, true );
            sc1.GetScaleRect( ANCHOR.LEFT, ANCHOR.BOTTOM, ref _teacherHandInsideGroupRect.rect, true );
        }

        /// <summary>
        /// Нарисовать иконка с текущим pptx
        /// </summary>
        private void DrawPptIcon() {
            GUI.DrawTexture( _pptIconRect.rect, _pptIconTex );
        }

        /// <summary>
        /// Рисует большой значок руки
        /// </summary>
        private void DrawBigHand() {
            GUI.DrawTexture(_curentBigHandRect.rect, _handTex);
        }

        /// <summary>
        /// Нарисовать ученика 1 без рук
        /// </summary>
        private void DrawStudent1() {
            // Each wrapper fixes one student's number, face and group rect. The number picks that
            // student's phone container, initial screen colour and answer icon inside DrawUser.
            DrawStudent( 1, _studentFace1Tex, _studentGroup1Rect );
        }

        /// <summary>
        /// Нарисовать ученика 2 без рук
        /// </summary>
        private void DrawStudent2() {
            DrawStudent( 2, _studentFace2Tex, _studentGroup2Rect );
        }

        /// <summary>
        /// Нарисовать ученика 3 без рук
        /// </summary>
        private void DrawStudent3() {
            DrawStudent( 3, _studentFace3Tex, _studentGroup3Rect );
        }

        /// <summary>
        /// Нарисовать ученика 4 без рук
        /// </summary>
        private void DrawStudent4() {
            DrawStudent( 4, _studentFace4Tex, _studentGroup4Rect);
        }

        /// <summary>
        /// Нарисовать ученика 1 с рукой
        /// </summary>
        private void DrawStudent1Hand() {
            // All four hand variants pass the same _studentHandInsideGroupRect, so a tween on that
            // rect (step 28) moves the hand of every student drawn with a hand.
            DrawStudent(1, _studentFace1Tex, _studentGroup1Rect, _studentHandInsideGroupRect);
        }

        /// <summary>
        /// Нарисовать ученика 2 с рукой
        /// </summary>
        private void DrawStudent2Hand() {
            DrawStudent(2, _studentFace2Tex, _studentGroup2Rect, _studentHandInsideGroupRect);
        }

        /// <summary>
        /// Нарисовать ученика 3 с рукой
        /// </summary>
        private void DrawStudent3Hand() {
            DrawStudent(3, _studentFace3Tex, _studentGroup3Rect, _studentHandInsideGroupRect);
        }

        /// <summary>
        /// Нарисовать ученика 4 с рукой
        /// </summary>
        private void DrawStudent4Hand() {
            DrawStudent(4, _studentFace4Tex, _studentGroup4Rect, _studentHandInsideGroupRect);
        }

        /// <summary>
        /// Нарисовать ученика "Полностью" (с рукой, если она передана)
        /// </summary>
        /// <param name="aStudentNum">Номер ученика</param>
        /// <param name="aTexture">Лицо</param>
        /// <param name="aRect">Группа</param>
        /// <param name="aHand">Рука</param>
        private void DrawStudent(uint aStudentNum, Texture2D aTexture, RectRef aRect, RectRef aHand = null) {
            // Students use the 4-unit face-to-phone gap and pass their number, which is never 0,
            // so DrawUser takes the student branches.
            DrawUser(aTexture, _studentPhoneTex, _studentFaceInsideGroupRect, _studentPhoneInsideGroupRect, aRect, _STUDENT_DELTA, aHand, aStudentNum);
        }

        /// <summary>
        /// Нарисовать учителя
        /// </summary>
        private void DrawTeacher() {
            // The teacher passes no student number, so aStudentNum keeps its default 0. That
            // selects the teacher container, the optional 50% alpha and the selected-zone overlay,
            // and it skips the answer icons.
            DrawUser(_teacherFaceTex, _teacherPhoneTex, _teacherFaceInsideGroupRect, _teacherPhoneInsideGroupRect, _teacherGroupRect, _TEACHER_DELTA);
        }

        /// <summary>
        /// Нарисовать учителя с рукой
        /// </summary>
        private void DrawTeacherHand() {
            DrawUser(_teacherFaceTex, _teacherPhoneTex, _teacherFaceInsideGroupRect, _teacherPhoneInsideGroupRect, _teacherGroupRect, _TEACHER_DELTA, _teacherHandInsideGroupRect);
        }

        /// <summary>
        /// Универсальный метод отрисовки пользователя с учетом размеров телефона и лица
        /// </summary>
        /// <param name="aFaceTexture">Лицо</param>
        /// <param name="aPhoneTexture">Телефон</param>
        /// <param name="aFaceRect">Положение лица</param>
        /// <param name="aPhoneRect">Положение телефона</param>
        /// <param name="aGroupRect">Положение группы</param>
        /// <param name="aDelta">Внутренний отступ</param>
        /// <param name="aHandRect">Положение руки (может быть null)</param>
        /// <param name="aStudentNum">Номер ученика (для определения прозрачности)</param>
        private void DrawUser(Texture2D aFaceTexture, Texture2D aPhoneTexture, RectRef aFaceRect, RectRef aPhoneRect, RectRef aGroupRect, int aDelta, RectRef aHandRect = null, uint aStudentNum = 0 ) {
            // Everything up to EndGroup is drawn in coordinates local to the group rect and
            // clipped to it.
            GUI.BeginGroup( aGroupRect.rect );

            // Local copies are scaled by the group's scale vector, so the shared inner RectRefs,
            // which all four students use, are never changed by drawing.
            Rect faceRect = aFaceRect.rect;
            ScaleRect( ref faceRect, aGroupRect.scale );
            Rect phoneRect = aPhoneRect.rect;
            ScaleRect( ref phoneRect, aGroupRect.scale );
            // The phone's y is recomputed from the scaled face, so the gap stays aDelta pixels
            // whatever the scale. For example, with a 68-pixel face at y 2 and delta 4, the phone
            // starts at 74.
            phoneRect.y = faceRect.y + faceRect.height + aDelta;

            // The face is drawn first, so the phone and overlays drawn after it appear on top.
            GUI.DrawTexture( faceRect, aFaceTexture );
            // For the teacher, the tablet goes through the teacher container, at half alpha while
            // _showAlphaTeacher is set.
            if ( aStudentNum == 0 ) {
                if ( _showAlphaTeacher ) {
                    _textureContainerTeacher.DrawTexture( phoneRect, aPhoneTexture, 0.5f );
                } else {
                    _textureContainerTeacher.DrawTexture( phoneRect, aPhoneTexture );
                }
            }

            // Each student has its own container. While the initial screens are on, the coloured
            // rectangle is drawn over the phone at the inset screen rect.
            if ( aStudentNum == 1 ) {
                _textureContainerStudent1.DrawTexture( phoneRect, aPhoneTexture );
                if ( _initStudentScreens ) {
                    GUI.DrawTexture( _studentScreenPhoneInsideGroupRect.rect, _studentInit1Tex );
                }
            }
            if ( aStudentNum == 2 ) {
                _textureContainerStudent2.DrawTexture( phoneRect, aPhoneTexture );
                if ( _initStudentScreens ) {
                    GUI.DrawTexture( _studentScreenPhoneInsideGroupRect.rect, _studentInit2Tex );
                }
            }
            if ( aStudentNum == 3 ) {
                _textureContainerStudent3.DrawTexture( phoneRect, aPhoneTexture );
                if ( _initStudentScreens ) {
                    GUI.DrawTexture( _studentScreenPhoneInsideGroupRect.rect, _studentInit3Tex );
                }
            }
            if ( aStudentNum == 4 ) {
                _textureContainerStudent4.DrawTexture( phoneRect, aPhoneTexture );
                if ( _initStudentScreens ) {
                    GUI.DrawTexture( _studentScreenPhoneInsideGroupRect.rect, _studentInit4Tex );
                }
            }

            // Answer marks appear for students numbered 1 up to _showAnswers. For example,
            // _showAnswers = 2 draws marks for students 1 and 2 only, and 0 hides them all. The !=
            // 0 test keeps the teacher out.
            if ( _showAnswers >= aStudentNum && aStudentNum != 0 ) {
                // The mark's position comes from the group rect, the scaled phone rect and the
                // student number, so each student's mark can be placed differently.
                RectRef ansRect = aGroupRect.GetLocalRectForAnswerImg( _answerIconRect, phoneRect, aStudentNum );
                if ( aStudentNum == 1 ) {
                    _textureContainerStudent1A.DrawTexture(  ansRect.rect, _answerIcon1Tex);
                }
                if ( aStudentNum == 2 ) {
                    _textureContainerStudent2A.DrawTexture(  ansRect.rect, _answerIcon2Tex);
                }
                if ( aStudentNum == 3 ) {
                    _textureContainerStudent3A.DrawTexture(  ansRect.rect, _answerIcon3Tex);
                }
                    if ( aStudentNum == 4 ) {
                    _textureContainerStudent4A.DrawTexture(  ansRect.rect, _answerIcon4Tex);
                }
            }

            // The highlight over the chosen target is drawn only on the teacher's tablet, after
            // step 41 turns it on.
            if ( _showSelectedZone && aStudentNum == 0 ) {
                RectRef selRect = aGroupRect.GetLocalRectForSelectedZone( phoneRect );
                GUI.DrawTexture( selRect.rect, _selectedZoneTex );
            }

            // The group is closed before the hand is drawn, so the hand is not clipped to the
            // group rect.
            GUI.EndGroup();

            // handRect starts equal to the group rect, so both subtractions are zero and the
            // group's height and width double. A 180×170 group gives a 360×340 area for the hand,
            // which reaches past the group's right and bottom edges.
            Rect handRect = aGroupRect.rect;
            handRect.height += aGroupRect.rect.height - ( handRect.y - aGroupRect.rect.y );
            handRect.width += aGroupRect.rect.width - (handRect.x - aGroupRect.rect.x);
            GUI.BeginGroup( handRect );
            // Without a hand rect, an empty group is opened and closed and nothing is drawn.
            if ( aHandRect != null ) {
                Rect bigHandRect = aHandRect.rect;
                ScaleRect( ref bigHandRect, aGroupRect.scale );
                // Unlike the face and phone, the hand's position is also multiplied by the group
                // scale, so it follows the group as the group is enlarged by a tween.
                bigHandRect.y = bigHandRect.y * aGroupRect.scale.y;
                bigHandRect.x = bigHandRect.x * aGroupRect.scale.x;
                GUI.DrawTexture( bigHandRect, _handTex );
            }
            GUI.EndGroup();
        }

        /// <summary>
        /// Нарисовать значение перемещяющийся группы
        /// </summary>
        private void DrawBackMovingGroupRect() {
            // InitStyles is called from the draw methods because GUI.skin can only be read inside
            // OnGUI, which is where this list runs.
            InitStyles();

            // _backMovingGroupRect stays null until the first ScaleGroupMove, so earlier draw
            // orders that include this method draw nothing for it.
            if( _backMovingGroupRect != null)
                GUI.Box(_backMovingGroupRect.rect, string.Empty, _backgroundBoxStyle );
        }

        /// <summary>
        /// Нарисовать линии перемещающейся группы
        /// </summary>
        private void DrawBackMovingGroupLines() {
            InitStyles();

            // The outline is only drawn after a group has started to move.
            if( _backMovingGroupRect == null)
                return;

            // The four 1-pixel lines trace the top, bottom, left and right edges of the box that
            // grows behind the moving group.
            Color32 lineColor = new Color32(55, 55, 55, 255);
            Vector2 p1 = new Vector2(_backMovingGroupRect.rect.x, _backMovingGroupRect.rect.y);
            Vector2 p2 = new Vector2(_backMovingGroupRect.rect.x + _backMovingGroupRect.rect.width, _backMovingGroupRect.rect.y );
            Drawing.DrawLine( p1, p2,  lineColor, 1f  );

            p1 = new Vector2(_backMovingGroupRect.rect.x, _backMovingGroupRect.rect.y + _backMovingGroupRect.rect.height );
            p2 = new Vector2(_backMovingGroupRect.rect.x + _backMovingGroupRect.rect.width, _backMovingGroupRect.rect.y + _backMovingGroupRect.rect.height );
            Drawing.DrawLine( p1, p2,  lineColor, 1f  );

            p1 = new Vector2( _backMovingGroupRect.rect.x, _backMovingGroupRect.rect.y );
            p2 = new Vector2( _backMovingGroupRect.rect.x, _backMovingGroupRect.rect.y + _backMovingGroupRect.rect.height );
            Drawing.DrawLine( p1, p2, lineColor, 1f  );

            p1 = new Vector2(_backMovingGroupRect.rect.x + _backMovingGroupRect.rect.width, _backMovingGroupRect.rect.y );
            p2 = new Vector2(_backMovingGroupRect.rect.x + _backMovingGroupRect.rect.width, _backMovingGroupRect.rect.y + _backMovingGroupRect.rect.height );
            Drawing.DrawLine( p1, p2,  lineColor, 1f );
        }

        /// <summary>
        /// Нарисовать все иконки
        /// </summary>
        private void DrawIcons() {
            // The icons are drawn at their current rects. Steps 1 and 2 use them: at step 1 they
            // sit in the central row, and during step 2 they are tweened over the users.
            GUI.DrawTexture(_iconTeacherRect.rect, _iconTeacherTex);
            GUI.DrawTexture(_iconProjectorRect.rect, _iconProjectorTex);
            GUI.DrawTexture(_iconStudent1Rect.rect, _iconStudentTex);
            GUI.DrawTexture(_iconStudent2Rect.rect, _iconStudentTex);
            GUI.DrawTexture(_iconStudent3Rect.rect, _iconStudentTex);
            GUI.DrawTexture(_iconStudent4Rect.rect, _iconStudentTex);
        }

        /// <summary>
        /// Нарисовать проектор
        /// </summary>
        private void DrawProjector(){
            GUI.DrawTexture(_projectorRect.rect, _projectorTex);
        }

        /// <summary>
        /// Нарисовать фоновые элементы
        /// </summary>
        private void DrawBackgroundElements() {
            InitStyles();
            // A full-screen box in the backdrop colour is drawn first in every draw order, which
            // clears the previous frame's picture behind everything else.
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, _backgroundBoxStyle);
        }

        /// <summary>
        /// Нарисовать элементы, верхние
        /// </summary>
        private void DrawTopElements() {
            InitStyles();
            // The step header image appears only in stage 2, which step 21 enters. Steps 26, 35,
            // 43 and 46 swap its texture.
            if (_currentStage == 2) {
                GUI.DrawTexture( _stepHeaderRect.rect, _stepTex );
            }

            // isVisible is set false before the event runs, so OnGUI and Update stop this help's
            // drawing and tween updates from the next call, whatever the event's handlers do.
            if( GUI.Button(_backToPresentationBtnRect.rect,_backToPresentationTex, _backBtnStyle) ) {
                isVisible=false;
                _onBtnBack.Invoke();
            }
			// The label text is looked up again on every GUI pass, so changing _currentLabelText
			// in a step is enough to change the caption.
			GUI.Label(_labelRect.rect, Translate.Instance.T(_currentLabelText) , _labelTextStyle);
            // DrawTopElements is always last in the draw orders, so the moving-group outline is
            // drawn above every user.
            if ( _showLines ) {
                DrawBackMovingGroupLines();
            }
        }

        /// <summary>
        /// Нарисовать ключ
        /// </summary>
        private void DrawKey() {
            GUI.DrawTexture( _keyRect.rect, _keyTex );
        }

        /// <summary>
        /// Метод вызывающийся фалкжином для отрисовки
        /// </summary>
        private void OnGUI() {
            // While hidden, nothing is drawn. Coroutines started by the steps still run and
            // advance steps, because they depend on the component being active, not on isVisible.
            if ( !isVisible ) {
                return;
            }
            // The list order is the painting order, and later callbacks draw over earlier ones.
            // Each CreateDrawingOrder method clears and refills the list to change what is visible
            // and what overlaps what.
            foreach ( var function in _drawingOrderFunc ) {
                function(  );
            }


        }

        /// <summary>
        /// Уничтожение
        /// </summary>
        private void OnDestroy() {
            // _tweenUpdater is null if the help was never shown, since only Init creates it.
            if ( _tweenUpdater != null ) {
                _tweenUpdater.StopAllTweens();
            }
            // Frees any textures this component loaded that no longer have references.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Метод, который срабатывает при завершении твина
        /// Меняет рисовальщик на следующий шаг
        /// </summary>
        /// <param name="aTween">Твин, который отработал</param>
        protected void TweenStepFinished( CTween aTween ) {
            // Logs the time and the step number before it is incremented, so each entry names the
            // step that has just ended.
            Debug.Log("Time.time = " + Time.time + " _currentHelpStep = " + _currentHelpStep );
            // Only the very first call, from Init, builds the starting draw order. Step 1 replaces
            // it in the same call.
            if ( _currentHelpStep == 0 ) {
                CreateDrawingOrderStart();
            }
            // The outline is turned off at every step. The steps that move a group (ScaleGroupMove
            // or PlayTweensBack) turn it back on themselves.
            _showLines = false;
            // Each call moves exactly one step. To keep the chain going, a step has to end with a
            // tween carrying this method as its callback or with a WaitSeconds coroutine. Step 47
            // does neither, so the sequence stops there on its last picture.
            _currentHelpStep++;
            if ( _currentHelpStep == 1 ) {
                CreateDrawingOrderIcons();
                StartCoroutine(WaitSeconds(2f));
            } else if ( _currentHelpStep == 2 ) {
                // Each icon gets a target centred on its user. The teacher and student targets
                // take the phone's inner rect into account, and the projector target uses the
                // projector area.
                RectRef tIconRectPosition = _teacherGroupRect.GetRectInCenter( _iconTeacherRect, _teacherPhoneInsideGroupRect, RectRef.TEACHER_RECT );
                RectRef pIconRectPosition = _projectorRect.GetRectInCenter( _iconProjectorRect, RectRef.PROJECTOR_RECT );
                // In GUI coordinates y grows downward, so subtracting the scaled shift lifts the
                // projector icon above the computed centre.
                pIconRectPosition.rect.y -= _centerProjectorShift;
                RectRef s1IconRectPosition = _studentGroup1Rect.GetRectInCenter( _iconStudent1Rect, _studentPhoneInsideGroupRect, RectRef.STUDENT_RECT );
                RectRef s2IconRectPosition = _studentGroup2Rect.GetRectInCenter( _iconStudent2Rect, _studentPhoneInsideGroupRect, RectRef.STUDENT_RECT );
                RectRef s3IconRectPosition = _studentGroup3Rect.GetRectInCenter( _iconStudent3Rect, _studentPhoneInsideGroupRect, RectRef.STUDENT_RECT );
                RectRef s4IconRectPosition = _studentGroup4Rect.GetRectInCenter( _iconStudent4Rect, _studentPhoneInsideGroupRect, RectRef.STUDENT_RECT );
                // All six tweens last 2 seconds, and only the teacher icon's tween carries the
                // callback, so the step advances once rather than six times.
                CreateTween( _iconTeacherRect, tIconRectPosition, 2f, TweenStepFinished );
                CreateTween( _iconProjectorRect, pIconRectPosition, 2f );
                CreateTween( _iconStudent1Rect, s1IconRectPosition, 2f );
                CreateTween( _iconStudent2Rect, s2IconRectPosition, 2f );
                CreateTween( _iconStudent3Rect, s3IconRectPosition, 2f );
                CreateTween( _iconStudent4Rect, s4IconRectPosition, 2f );
            } else if ( _currentHelpStep == 3 ) {
                // A pause with the icons resting on their users.
                StartCoroutine(WaitSeconds(1f));
            } else if ( _currentHelpStep == 4 ) {
                // The coloured initial screens are switched off, and phone, projector and tablet
                // swap to their next images.
                _initStudentScreens = false;
                _studentPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/phone_enter");
                _projectorTex = Resources.Load<Texture2D>("Teacher/img/help/projector_enter");
                _teacherPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/tablet_enter");
                // The old clear images no longer have references after the swap, so they can be
                // released here.
                Resources.UnloadUnusedAssets();
                // The start order has no icons, so the icons disappear at the same moment the
                // screens change.
                CreateDrawingOrderStart();
                StartCoroutine(WaitSeconds(1f));
            } else if ( _currentHelpStep == 5 ) {
                // The enlarged teacher position is a copy of the full-screen target with x
                // replaced by the scaled shift. The value is used as an absolute x, not added, and
                // the shared target rect is left unchanged for step 22.
                RectRef newPos = _teacherGroupFullScreenRect.Copy();
                newPos.rect.x = _xShiftTeacherGroupFullScreenForPpt;
                ScaleGroupMove( _teacherGroupRect, newPos );
                // This draw order adds the growing backdrop box under the teacher.
                // ScaleGroupMove's group tween will call this method again when it finishes.
                CreateDrawingOrderMovingTeacherGroup();
            } else if ( _currentHelpStep == 6 ) {
                CreateDrawingOrderStopMovingTeacherGroup();
                // The enlarged teacher is drawn as at rest, with the presentation icon on top.
                _currentLabelText = "Upload the presentation";
                CreateDrawingOrderPpt();
                StartCoroutine(WaitSeconds(1f));
            } else if ( _currentHelpStep == 7 ) {
                // The order switches to the teacher with a hand, and the hand is tweened to the
                // spot GetLocalRectForLoadPresent computes from the tablet and hand rects.
                CreateDrawingOrderPptWithBigHand();
                RectRef newHandPos = _teacherGroupRect.GetLocalRectForLoadPresent( _teacherPhoneInsideGroupRect, _teacherHandInsideGroupRect );
                CreateTween(_teacherHandInsideGroupRect, newHandPos, 1f, TweenStepFinished);
            } else if ( _currentHelpStep == 8 ) {
                // The press swaps the hand image for 1 second while the 2-second wait runs
                // alongside it. The wait is what advances the step.
                StartCoroutine(HandPressAsync());
                StartCoroutine(WaitSeconds(2f));
            } else if ( _currentHelpStep == 9 ) {
                // The presentation icon slides from its top-right spot to the centre of the
                // teacher group over 1 second, and its tween advances the step.
                RectRef iconRect = _teacherGroupRect.GetRectInCenter( _pptIconRect,  RectRef.TEACHER_RECT );
                CreateTween(_pptIconRect, iconRect, 1f, TweenStepFinished );
            } else if ( _currentHelpStep == 10 ) {
                // The draw order drops the hand and the presentation icon, keeping the
                // moving-group box. The wait of 0.01 seconds moves on almost at once.
                CreateDrawingOrderMovingTeacherGroup();
                StartCoroutine(WaitSeconds(0.01f));
            } else if ( _currentHelpStep == 11 ) {
                // The tablet shows its next image while the teacher is still enlarged.
                _teacherPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/tablet_key");
                Resources.UnloadUnusedAssets();
                StartCoroutine(WaitSeconds(2f));
            } else if ( _currentHelpStep == 12 ) {
                _showLines = true;
                // Replays backward the pair of tweens ScaleGroupMove built at step 5, so the
                // teacher and the backdrop box shrink back to where they were.
                _lastTweenGroup.PlayTweensBack(_tweenUpdater);
            } else if ( _currentHelpStep == 13 ) {
                _currentLabelText = "Enter the pin";
                CreateDrawingOrderKeyMoving();
                // The key flies from its start rect to its end rect over 1.5 seconds. The key is
                // drawn on top of the teacher until step 14 rebuilds the order without it.
                CreateTween(_keyRect,_keyEndRect, 1.5F, TweenStepFinished );
            } else if ( _currentHelpStep == 14 ) {
                CreateDrawingOrderStopMovingTeacherGroup();
                _projectorTex = Resources.Load<Texture2D>("Teacher/img/help/projector_key");
                StartCoroutine(WaitSeconds(1.5f));
            } else if ( _currentHelpStep == 15 ) {
                // Student 1 is enlarged. The moving-student order draws that student after the box
                // and the other users, so the student covers them.
                ScaleGroupMove( _studentGroup1Rect, _studentGroupFullScreenRect );
                CreateDrawingOrderMovingStudentGroup();
            } else if ( _currentHelpStep == 16 ) {
                CreateDrawingOrderHandStudentBig();
                // Positions the big hand from student 1's group and phone rects, then presses it
                // after 1 second. Together that takes about 2 seconds, which the wait matches.
                StartCoroutine(HandPressAsync(_studentGroup1Rect, _studentPhoneInsideGroupRect, RectRef.STUDENT_RECT));
                StartCoroutine(WaitSeconds(2f));
            } else if ( _currentHelpStep == 17 ) {
                // The student's phone changes image, and the enlargement from step 15 is played
                // backward with the outline on.
                _studentPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/phone_key");
                CreateDrawingOrderMovingStudentGroup();
                _showLines = true;
                _lastTweenGroup.PlayTweensBack(_tweenUpdater);
            } else if ( _currentHelpStep == 18 ) {
                // This order matches the moving-student one. Student 1 is drawn last at its normal
                // size, over the leftover box.
                CreateDrawingOrderStopMovingStudentGroup();
                StartCoroutine(WaitSeconds(2f));
            } else if ( _currentHelpStep == 19 ) {
                // The tablet changes first; the phone and projector follow one step later.
                _teacherPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/tablet_presentation");
                Resources.UnloadUnusedAssets();
                StartCoroutine(WaitSeconds(1f));
            } else if ( _currentHelpStep == 20 ) {
                // The wait is started before the unload. Its coroutine pauses at once, so the
                // unload still runs in this call.
                _studentPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/phone_presentation");
                _projectorTex = Resources.Load<Texture2D>("Teacher/img/help/projector_presentation");
                CreateDrawingOrderStopMovingTeacherGroup();
                StartCoroutine(WaitSeconds(3f));
                Resources.UnloadUnusedAssets();
            } else if ( _currentHelpStep == 21 ) {
                // Stage 2 turns on the step header. The teacher, projector and teacher target
                // rects are moved down by their scaled shifts before step 22 enlarges the teacher
                // into the shifted target.
                _currentStage = 2;
                _currentLabelText = "Create a quiz";
                CreateDrawingOrderMovingTeacherHandGroup();
                _teacherGroupRect.rect.y += _step2TeacherGroupShift;
                _projectorRect.rect.y += _step2ProjectorShift;
                _teacherGroupFullScreenRect.rect.y += _step2TeacherGroupShift;
                StartCoroutine(WaitSeconds(1f));
            } else if ( _currentHelpStep == 22 ) {
                // A copy is passed, so the enlargement tween cannot change the shared full-screen
                // target that step 37 copies again.
                RectRef tNewPos = _teacherGroupFullScreenRect.Copy();
                ScaleGroupMove( _teacherGroupRect, tNewPos );
            } else if ( _currentHelpStep == 23 ) {
                // The teacher's hand moves to the position GetLocalRectForBeginQuiz computes, and
                // the hand tween advances the step.
                RectRef newHandPos = _teacherGroupRect.GetLocalRectForBeginQuiz( _teacherPhoneInsideGroupRect, _teacherHandInsideGroupRect );
                CreateTween(_teacherHandInsideGroupRect, newHandPos, 1f, TweenStepFinished );
            } else if ( _currentHelpStep == 24 ) {
                // The hand image is swapped to pressed for 1 second while a 1-second wait runs.
                StartCoroutine(HandPressAsync());
                StartCoroutine(WaitSeconds(1f));
            } else if ( _currentHelpStep == 25 ) {
                _teacherPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/tablet_timer");
                _showLines = true;
                // The tablet changes, and the step 22 enlargement plays back.
                _lastTweenGroup.PlayTweensBack(_tweenUpdater);
            } else if ( _currentHelpStep == 26 ) {
                // The header, caption, phone and projector change together, and the images they
                // replace are released.
                _stepTex = Resources.Load<Texture2D>("Teacher/img/help/steps2");
                _currentLabelText = "Quiz";
                _studentPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/phone_timer");
                _projectorTex = Resources.Load<Texture2D>("Teacher/img/help/projector_timer");
                Resources.UnloadUnusedAssets();
                StartCoroutine(WaitSeconds(1f));
            } else if ( _currentHelpStep == 27 ) {
                // In this order the teacher and students 2 to 4 are drawn with hands, and student
                // 1 comes after the box so it sits on top while it grows.
                CreateDrawingOrderMovingStudentHandGroup();
                ScaleGroupMove( _studentGroup1Rect, _studentGroupFullScreenRect );
            } else if ( _currentHelpStep == 28 ) {
                // The target for the shared student hand rect is computed from student 1's group.
                // HandInGroupMove keeps this tween for step 30.
                RectRef newHandPos = _studentGroup1Rect.GetLocalRectForAnswerHand( _studentPhoneInsideGroupRect, _studentHandInsideGroupRect, true );
                HandInGroupMove( _studentHandInsideGroupRect, newHandPos, 0.5f );
            } else if ( _currentHelpStep == 29 ) {
                // The wait of 0.5 seconds ends before the 1-second press does, so step 30 starts
                // while the hand still shows the pressed image.
                StartCoroutine( HandPressAsync() );
                StartCoroutine( WaitSeconds( 0.5f ) );
            } else if ( _currentHelpStep == 30 ) {
                 // Student 1's answer mark appears, and the step 28 hand movement is played
                 // backward.
                 _showAnswers = 1;
                 _lastTweenHand.PlayTweensBack(_tweenUpdater);
            } else if ( _currentHelpStep == 31 ) {
                _showLines = true;
                // Student 1's enlargement from step 27 is played backward.
                _lastTweenGroup.PlayTweensBack(_tweenUpdater);
            } else if ( _currentHelpStep == 32 ) {
                // The other students' answer marks appear one per step, 1, 1 and 0.5 seconds
                // apart, until _showAnswers reaches 4.
                _showAnswers = 2;
                StartCoroutine(WaitSeconds(1f));
            } else if ( _currentHelpStep == 33 ) {
                _showAnswers = 3;
                StartCoroutine(WaitSeconds(1f));
            } else if ( _currentHelpStep == 34 ) {
                _showAnswers = 4;
                StartCoroutine(WaitSeconds(0.5f));
            } else if ( _currentHelpStep == 35 ) {
                // The "Check" part of the story begins: the tablet, header and caption all change.
                _teacherPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/tablet_checks_btn");
                _stepTex = Resources.Load<Texture2D>("Teacher/img/help/steps3");
                Resources.UnloadUnusedAssets();
                _currentLabelText = "Check";
                StartCoroutine(WaitSeconds(1f));
            } else if ( _currentHelpStep == 36 ) {
                // The hand targets are computed from the teacher group as it is at each step, so
                // after step 37 enlarges the group, steps 38 to 40 get positions for the enlarged
                // teacher.
                List<RectRef> rectList = _teacherGroupRect.GetLocalAnimationPos( _teacherPhoneInsideGroupRect, _teacherHandInsideGroupRect );
                HandInGroupMove( _teacherHandInsideGroupRect, rectList[0], 1f );
            } else if ( _currentHelpStep == 37 ) {
                // The teacher is enlarged with every user drawn with a hand, and the teacher is
                // drawn last so it stays on top.
                CreateDrawingOrderMovingTeacherHandGroupWithStudent();
                RectRef newPos = _teacherGroupFullScreenRect.Copy();
                ScaleGroupMove( _teacherGroupRect, newPos );
            } else if ( _currentHelpStep == 38 ) {
                List<RectRef> rectList = _teacherGroupRect.GetLocalAnimationPos( _teacherPhoneInsideGroupRect, _teacherHandInsideGroupRect );
                // The hand moves through the second, third and then first computed positions, 0.5
                // seconds each. Each HandInGroupMove replaces _lastTweenHand.
                HandInGroupMove( _teacherHandInsideGroupRect, rectList[1], 0.5f );
            } else if ( _currentHelpStep == 39 ) {
                List<RectRef> rectList = _teacherGroupRect.GetLocalAnimationPos( _teacherPhoneInsideGroupRect, _teacherHandInsideGroupRect );
                HandInGroupMove( _teacherHandInsideGroupRect, rectList[2], 0.5f );
            } else if ( _currentHelpStep == 40 ) {
                List<RectRef> rectList = _teacherGroupRect.GetLocalAnimationPos( _teacherPhoneInsideGroupRect, _teacherHandInsideGroupRect );
                HandInGroupMove( _teacherHandInsideGroupRect, rectList[0], 0.5f );
            } else if ( _currentHelpStep == 41 ) {
                // The highlight is turned on. The hand's end rect is worked out on a copy passed
                // to GetPressBigHandLocal, so the live hand rect changes only through the tween.
                _showSelectedZone = true;
                RectRef rectBig = _teacherHandInsideGroupRect.Copy();
                _teacherPhoneInsideGroupRect.GetPressBigHandLocal( rectBig );
                HandInGroupMove( _teacherHandInsideGroupRect, rectBig, 1f );
            } else if ( _currentHelpStep == 42 ) {
                // Pressed image for 1 second, then 2 seconds to the next step.
                StartCoroutine(HandPressAsync());
                StartCoroutine(WaitSeconds(2f));
            } else if ( _currentHelpStep == 43 ) {
                // The header and caption move to "Results", and the step 37 enlargement plays
                // back.
                _stepTex = Resources.Load<Texture2D>("Teacher/img/help/steps4");
                _currentLabelText = "Results";
                _showLines = true;
                _lastTweenGroup.PlayTweensBack(_tweenUpdater);
            } else if ( _currentHelpStep == 44 ) {
                // The projector changes image, and the teacher goes back to being drawn with a
                // hand.
                _projectorTex = Resources.Load<Texture2D>("Teacher/img/help/projector_checks");
                CreateDrawingOrderMovingTeacherHandGroup();
                StartCoroutine(WaitSeconds(1f));
            } else if ( _currentHelpStep == 45 ) {
                StartCoroutine(HandPressAsync());
                StartCoroutine(WaitSeconds(2f));
            } else if ( _currentHelpStep == 46 ) {

                // The answer marks and the highlight are cleared, and every image moves to its
                // last state before the final wait ends the sequence at step 47.
                _showAnswers = 0;
                _showSelectedZone = false;
                _teacherPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/tablet_racing");
                _studentPhoneTex = Resources.Load<Texture2D>("Teacher/img/help/phone_racing");
                _projectorTex = Resources.Load<Texture2D>("Teacher/img/help/projector_racing");
                _stepTex = Resources.Load<Texture2D>("Teacher/img/help/steps5");
                _currentLabelText = "Rating";
                CreateDrawingOrderStopMovingTeacherGroup();
                Resources.UnloadUnusedAssets();
                StartCoroutine(WaitSeconds(2f));
            } else if( _currentHelpStep == 47 ) {
            }
        }

        /// <summary>
        /// Делает нажатие большой руки
        /// </summary>
        /// <param name="aGroupRect">ссылка на позицию родительской группы</param>
        /// <param name="aInsideGroupRect">ссылка на позицию группы внутри</param>
        /// <param name="aType">тип пользователя</param>
        /// <returns></returns>
        private IEnumerator HandPressAsync( RectRef aGroupRect, RectRef aInsideGroupRect, int aType ) {
            // The big hand is positioned first, then after 1 second shows the pressed image, and 1
            // second later the normal one.
            BigHandPress( aGroupRect, aInsideGroupRect, aType );
            yield return new WaitForSeconds(1f);
            // Swapping the field is enough to change the picture, because DrawBigHand and DrawUser
            // read _handTex on every draw.
            _handTex = Resources.Load<Texture2D>("Teacher/img/help/hand_press");
            yield return new WaitForSeconds(1f);
            _handTex = Resources.Load<Texture2D>("Teacher/img/help/hand");

        }

        /// <summary>
        /// Делает нажатие руки
        /// </summary>
        /// <returns></returns>
        private IEnumerator HandPressAsync() {
            // Only the image changes here. The hand rect is not moved, so the press appears in
            // place.
            _handTex = Resources.Load<Texture2D>("Teacher/img/help/hand_press");
            yield return new WaitForSeconds(1f);
            _handTex = Resources.Load<Texture2D>("Teacher/img/help/hand");

        }

        /// <summary>
        /// Метод для перехода на следующий шаг по времени
        /// </summary>
        /// <param name="aTime"></param>
        /// <returns></returns>
        private IEnumerator WaitSeconds( float aTime ) {
            // Moves the chain on by time instead of by a tween. Since Init calls
            // StopAllCoroutines, a wait left over from an earlier show cannot fire into a new one.
            yield return new WaitForSeconds(aTime);
            TweenStepFinished(null);
        }

        /// <summary>
        /// Создает твин
        /// </summary>
        /// <param name="aMovingPosition">Положение элемента в текущий момент</param>
        /// <param name="anEndPosition">Конечное положение</param>
        /// <param name="aTimeInSec">Время в секундах, необходимое для проигрывания</param>
        /// <param name="aCallBack">Действие, которое должно быть вызвано по завершению</param>
        /// <returns></returns>
        private CTween CreateTween( RectRef aMovingPosition, RectRef anEndPosition, float aTimeInSec,  Action<CTween> aCallBack = null) {
            // With no callback, the tween only moves the rect, and the step must be advanced by
            // another tween or a wait.
            CTween tween = new CTween { TweenCompleted = aCallBack };
            tween.SetTween( aMovingPosition, anEndPosition, aTimeInSec );
            // The updater advances added tweens in Update, and only while isVisible is true.
            _tweenUpdater.AddTween( tween );
            return tween;
        }


        /// <summary>
        /// Метод, который запускается перед увеличением счетчика кадров, при этом кадр не завершен
        /// Обновляет значения твинмашины
        /// </summary>
        private void Update() {
            // While hidden, the tweens are frozen in place.
            if ( !isVisible ) {
                return;
            }
            if ( _tweenUpdater != null ) {
                // Tween callbacks, and so step changes, are driven from here, outside OnGUI, so
                // the draw list is not rebuilt while OnGUI is going through it.
                _tweenUpdater.UpdateTweens();
            }
        }

        /// <summary>
        /// Метод инициализации в внешнем классе
        /// </summary>
        public void PrepareForShow() {
            // This must be called before isVisible is set, because Init loads the textures and
            // starts step 1.
            Init();
        }

        /// <summary>
        /// Создает порядок загрузки, базовый элементов
        /// Проектор и ученики
        /// </summary>
        private void CreateDrawingOrderBase() {
            // Clears the list, then adds the backdrop, the projector and all four students without
            // hands. The callers append the teacher and overlays on top.
            _drawingOrderFunc.Clear();
            _drawingOrderFunc.Add(DrawBackgroundElements);
            _drawingOrderFunc.Add(DrawProjector);
            _drawingOrderFunc.Add(DrawStudent1);
            _drawingOrderFunc.Add(DrawStudent2);
            _drawingOrderFunc.Add(DrawStudent3);
            _drawingOrderFunc.Add(DrawStudent4);
        }

        /// <summary>
        /// Создает порядок загрузки, базовый элементов
        /// Проектор без учеников
        /// </summary>
        private void CreateDrawingOrderBaseHand(  ) {
            // Same as the base order but without students, for the orders that draw students with
            // hands.
            _drawingOrderFunc.Clear();
            _drawingOrderFunc.Add(DrawBackgroundElements);
            _drawingOrderFunc.Add(DrawProjector);
        }

        /// <summary>
        /// Создает порядок загрузки, на самом старте
        /// </summary>
        private void CreateDrawingOrderStart() {
            // The teacher is drawn after the students and projector, so it overlaps them, and the
            // header and label come last.
            CreateDrawingOrderBase();
            _drawingOrderFunc.Add(DrawTeacher);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Создает порядок загрузки с иконками поверх пользователей
        /// </summary>
        private void CreateDrawingOrderIcons() {
            // The icons are added after the teacher so they stay visible while they move over any
            // user.
            CreateDrawingOrderBase();
            _drawingOrderFunc.Add(DrawTeacher);
            _drawingOrderFunc.Add(DrawIcons);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Создает порядок загрузки, с учетом движущейся группы учителя
        /// </summary>
        private void CreateDrawingOrderMovingTeacherGroup() {
            // The box goes in after the other users and before the teacher, so the growing
            // backdrop hides them but not the teacher.
            CreateDrawingOrderBase();
            _drawingOrderFunc.Add(DrawBackMovingGroupRect);
            _drawingOrderFunc.Add(DrawTeacher);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Создает порядок загрузки, с учетом движущейся руки учителя
        /// </summary>
        private void CreateDrawingOrderMovingTeacherHandGroup() {
            // Same as the moving-teacher order, but the teacher is drawn with the hand rect.
            CreateDrawingOrderBase();
            _drawingOrderFunc.Add(DrawBackMovingGroupRect);
            _drawingOrderFunc.Add(DrawTeacherHand);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Создает порядок загрузки, с учетом движущейся руки учителя, остальные пользователи с рукой
        /// </summary>
        private void CreateDrawingOrderMovingTeacherHandGroupWithStudent() {
            // The students are drawn with hands before the box, so the enlarged teacher with a
            // hand covers them.
            CreateDrawingOrderBaseHand();
            _drawingOrderFunc.Add(DrawStudent1Hand);
            _drawingOrderFunc.Add(DrawStudent2Hand);
            _drawingOrderFunc.Add(DrawStudent3Hand);
            _drawingOrderFunc.Add(DrawStudent4Hand);
            _drawingOrderFunc.Add(DrawBackMovingGroupRect);
            _drawingOrderFunc.Add(DrawTeacherHand);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Создает порядок загрузки, с учетом движущейся руки ученика, остальные пользователи с рукой
        /// </summary>
        private void CreateDrawingOrderMovingStudentHandGroup() {
            // Student 1 comes after the box and the others, so the enlarged student stays on top.
            // The teacher is drawn before the box.
            CreateDrawingOrderBaseHand();
            _drawingOrderFunc.Add(DrawTeacherHand);
            _drawingOrderFunc.Add(DrawStudent2Hand);
            _drawingOrderFunc.Add(DrawStudent3Hand);
            _drawingOrderFunc.Add(DrawStudent4Hand);
            _drawingOrderFunc.Add(DrawBackMovingGroupRect);
            _drawingOrderFunc.Add(DrawStudent1Hand);
            _drawingOrderFunc.Add(DrawTopElements);
        }


        /// <summary>
        /// Создает порядок загрузки, когда учитель останавливается в анимации
        /// </summary>
        private void CreateDrawingOrderStopMovingTeacherGroup() {
            // Same as the start order. The teacher rect stays wherever its tween left it.
            CreateDrawingOrderBase();
            _drawingOrderFunc.Add(DrawTeacher);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Создает порядок загрузки для анимации ключа
        /// </summary>
        private void CreateDrawingOrderKeyMoving() {
            // The key is added after the teacher so it flies above the teacher's tablet.
            CreateDrawingOrderBase();
            _drawingOrderFunc.Add(DrawTeacher);
            _drawingOrderFunc.Add(DrawKey);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Создает порядок загрузки для перемещающейся группу ученика
        /// </summary>
        private void CreateDrawingOrderMovingStudentGroup() {
            // Student 1 is drawn last, after the box, so it stays on top while it grows and
            // shrinks. Steps 15 and 17 use this order.
            _drawingOrderFunc.Clear();
            _drawingOrderFunc.Add(DrawBackgroundElements);
            _drawingOrderFunc.Add(DrawProjector);
            _drawingOrderFunc.Add(DrawStudent2);
            _drawingOrderFunc.Add(DrawStudent3);
            _drawingOrderFunc.Add(DrawStudent4);
            _drawingOrderFunc.Add(DrawTeacher);
            _drawingOrderFunc.Add(DrawBackMovingGroupRect);
            _drawingOrderFunc.Add(DrawStudent1);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Создает порядок загрузки, когда ученик останавливается в анимации
        /// </summary>
        private void CreateDrawingOrderStopMovingStudentGroup() {
            // Same content as the moving-student order. Step 18 uses it after the shrink.
            _drawingOrderFunc.Clear();
            _drawingOrderFunc.Add(DrawBackgroundElements);
            _drawingOrderFunc.Add(DrawProjector);
            _drawingOrderFunc.Add(DrawStudent2);
            _drawingOrderFunc.Add(DrawStudent3);
            _drawingOrderFunc.Add(DrawStudent4);
            _drawingOrderFunc.Add(DrawTeacher);
            _drawingOrderFunc.Add(DrawBackMovingGroupRect);
            _drawingOrderFunc.Add(DrawStudent1);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Создает порядок загрузки с рукой, а также большой
        /// </summary>
        private void CreateDrawingOrderPptWithBigHand() {
            // The teacher is drawn with a hand, and the presentation icon is on top of it.
            CreateDrawingOrderBase();
            _drawingOrderFunc.Add(DrawBackMovingGroupRect);
            _drawingOrderFunc.Add(DrawTeacherHand);
            _drawingOrderFunc.Add(DrawPptIcon);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Создает порядок загрузки с иконкой
        /// </summary>
        private void CreateDrawingOrderPpt() {
            // Same as above but the teacher has no hand; step 6 uses it.
            CreateDrawingOrderBase();
            _drawingOrderFunc.Add(DrawBackMovingGroupRect);
            _drawingOrderFunc.Add(DrawTeacher);
            _drawingOrderFunc.Add(DrawPptIcon);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Рисует ученика с большой рукой
        /// </summary>
        private void CreateDrawingOrderHandStudentBig() {
            // The big hand is added after student 1 so it appears above the enlarged student.
            _drawingOrderFunc.Clear();
            _drawingOrderFunc.Add(DrawBackgroundElements);
            _drawingOrderFunc.Add(DrawProjector);
            _drawingOrderFunc.Add(DrawStudent2);
            _drawingOrderFunc.Add(DrawStudent3);
            _drawingOrderFunc.Add(DrawStudent4);
            _drawingOrderFunc.Add(DrawTeacher);
            _drawingOrderFunc.Add(DrawBackMovingGroupRect);
            _drawingOrderFunc.Add(DrawStudent1);
            _drawingOrderFunc.Add(DrawBigHand);
            _drawingOrderFunc.Add(DrawTopElements);
        }

        /// <summary>
        /// Создает твины для увеличения пользователя и занятия всего (кроме телефона) экрана
        /// </summary>
        /// <param name="aMovingRect">Двигающиеся элемент</param>
        /// <param name="aFullRect">Конечное состояние элемента</param>
        private void ScaleGroupMove( RectRef aMovingRect, RectRef aFullRect ) {
            // The outline is shown during the enlargement. TweenStepFinished clears it at the next
            // step.
            _showLines = true;
            // The box starts as a copy of the group's current rect and grows to the whole screen,
            // so it looks as if it expands out of the group.
            _backMovingGroupRect = aMovingRect.Copy();
            // Only the group tween carries the callback. Both tweens last 1 second, so the step
            // advances once.
            CTween tween = CreateTween( aMovingRect, aFullRect, 1f, TweenStepFinished );
            CTween tweenBack = CreateTween( _backMovingGroupRect, _fullScreenRect, 1f );
            // The pair is kept so that a later step can play both tweens backward. Each call
            // replaces the previous pair.
            _lastTweenGroup = new TweenGroupMover( tween, tweenBack );
        }

        /// <summary>
        /// Создает твины для перемещения руки в группе пользователя
        /// </summary>
        /// <param name="aMovingRect">Двигающаяся рука</param>
        /// <param name="anEndRect">Конечная позиция</param>
        /// <param name="aTime">Время</param>
        private void HandInGroupMove(  RectRef aMovingRect, RectRef anEndRect, float aTime  ) {
            // The hand tween advances the step and is kept in _lastTweenHand for a backward replay
            // (step 30).
            CTween tween = CreateTween( aMovingRect, anEndRect, aTime, TweenStepFinished );
            _lastTweenHand = new TweenGroupMover( tween );
        }

        /// <summary>
        /// Вычисляет позицию большой руки для нажатия
        /// </summary>
        /// <param name="aRectIn">позиция родителя</param>
        /// <param name="aRectPhoneIn">позиция телефона</param>
        /// <param name="aType">тип пользователя</param>
        private void BigHandPress( RectRef aRectIn, RectRef aRectPhoneIn, int aType ) {
            // Passes the user's group rect, its phone rect, the big hand rect and the user type to
            // GetPressBigHand. Step 16 passes student 1's group and the student type.
            aRectPhoneIn.GetPressBigHand( aRectIn, _curentBigHandRect, aType );
        }

        /// <summary>
        /// Масштабирует rect по существующей карте scale
        /// </summary>
        /// <param name="aRectToScale">Ссылка на rect</param>
        /// <param name="aScale">Карта scale</param>
        private void ScaleRect( ref Rect aRectToScale, Vector2 aScale ) {
            // Only the size is scaled. Callers either set the position themselves (phone y in
            // DrawUser) or scale it separately (the hand).
            aRectToScale.width *= aScale.x;
            aRectToScale.height *= aScale.y;
        }

        /// <summary>
        /// Инициализация стилей
        /// </summary>
        private void InitStyles() {
            // Each style is built once, on the first draw that needs it, and then kept across
            // shows. Creation has to happen inside OnGUI, because GUI.skin is only available
            // there.
            if ( _backgroundBoxStyle == null ) {
                _backgroundBoxStyle = new GUIStyle( GUI.skin.box )
                {
                    normal =
                    {
                        background = GlobalManager.MakeTex(2,2,new Color32(255,209, 1,255))
                    }
                };
            }
            // Only the normal state has a background, the button image. Every other state is null,
            // so hover, press and focus do not change how the button looks.
            if ( _backBtnStyle == null ) {
                _backBtnStyle = new GUIStyle( GUI.skin.button )
                {
                    normal =
                    {
                        background = _backToPresentationTex
                    },
                    hover =
                    {
                        background = null
                    },
                    active =
                    {
                        background = null
                    },
                    focused =
                    {
                        background = null
                    },
                    onNormal =
                    {
                        background = null
                    },
                    onActive =
                    {
                        background = null
                    },
                    onHover =
                    {
                        background = null
                    },
                    onFocused =
                    {
                        background = null
                    }
                };
            }

            // A fully transparent 2×2 background keeps the label from drawing the skin's label
            // background over the scene.
            if ( _labelTextStyle == null ) {
                _labelTextStyle = new GUIStyle(GUI.skin.label)
                {
                    normal = { background = GlobalManager.MakeTex(2, 2, new Color32(0, 0, 0, 0)) },
                    font = _topLabelsFont,
                    fontStyle = FontStyle.Normal,
                    alignment = TextAnchor.UpperCenter
                };
                // Dark grey text, centred at the top of the label rect.
                _labelTextStyle.normal.textColor = new Color32(51, 51, 51, 255);

                // Base size 56 goes through the shared scaler, so the caption's font size follows
                // the screen scale like the rects do.
                _slcr.ScaledStyle( _labelTextStyle, 56 );

            }
        }
    }
}
