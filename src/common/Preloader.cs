/*
 * Draws a spinning loading indicator with Unity's immediate-mode GUI: a texture rotated about its
 * center over a translucent dark backdrop, optionally with a caption under it. Preloader works out
 * a scaled, square draw rect once in its constructor and keeps an angle that callers advance step
 * by step. Its drawing methods build their styles on first use and rotate the GUI matrix only
 * around the texture draw. PreloaderCenter creates a Preloader in Start, advances it every 0.05 s
 * and draws it in OnGUI while the static visible flag is set. Its static helpers need some Start
 * to have run first.
 */
using System;
using Assets.Teacher.scripts;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.common {
    public class Preloader {
        //Создание ПРЕлоадера
        public Preloader(Texture2D aTexture) {
            m_guiTextur  = aTexture;
            // The scaler chosen here is used for every later rect and font scaling, so students
            // and other users get different screen mappings.
            m_slcr       = presentation.IsStudent() ? ScaleCoordinates.Instance : ScaleCoordinates2.Instance;
            // The rect starts centered in base-screen units, e.g. a 64x64 texture on a 1024x768
            // base gives (480, 352, 64, 64), and is then scaled to the real screen.
            m_mainRect   = new Rect(m_slcr.baseScreenWidth / 2 - m_guiTextur.width / 2,
                m_slcr.baseScreenHeight / 2 - m_guiTextur.height / 2, m_guiTextur.width, m_guiTextur.height);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_mainRect);
            //Ширину и высоту делаем всегда равной, чтобы ПРЕлоадер не "расплывался"
            if (m_mainRect.width % 2 != 0) {
                m_mainRect.width++;
            }

            // The height is copied from the width, so a non-square texture is drawn square. The
            // pivot is computed afterwards, so it matches the rect actually drawn.
            m_mainRect.height      = m_mainRect.width;
            m_centerRotateOfGui    = new Vector2(m_mainRect.x + m_mainRect.width / 2f,
                m_mainRect.y + m_mainRect.height / 2f);
        }

        /// <summary>
        /// Takes the texture's scaled size and centers the square in aRect instead of on the
        /// screen. Only this constructor sets m_withoutBack and m_zoneRect.
        /// </summary>
        public Preloader(Texture2D aTexture, Rect aRect) {
            m_guiTextur = aTexture;
            m_slcr      = presentation.IsStudent() ? ScaleCoordinates.Instance : ScaleCoordinates2.Instance;
            m_mainRect  = new Rect(0, 0, m_guiTextur.width, m_guiTextur.height);
            m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_mainRect);
            //Ширину и высоту делаем всегда равной, чтобы ПРЕлоадер не "расплывался"
            if (m_mainRect.width % 2 != 0) {
                m_mainRect.width++;
            }

            m_mainRect.height = m_mainRect.width;
            // Example: aRect (100, 100, 200, 100) with a 38-pixel square gives x = 100 + 100 - 19
            // = 181 and y = 100 + 50 - 19 = 131.
            m_mainRect = new Rect(aRect.x + aRect.width / 2 - m_mainRect.width / 2,
                aRect.y + aRect.height / 2 - m_mainRect.height / 2, m_mainRect.width, m_mainRect.height);
            m_centerRotateOfGui = new Vector2(m_mainRect.x + m_mainRect.width  / 2f,
                m_mainRect.y + m_mainRect.height / 2f);
            m_withoutBack = true;
            m_zoneRect    = aRect;
        }

        //Создание ПРЕлоадера с текстом
        public Preloader(Texture2D aTexture, Font aFont, int aFontSize, string aText) : this(aTexture) {
            m_guiFont   = aFont;
            m_fontSize  = aFontSize;
            m_textString = aText;
        }

        //Обновление состояния
        public void UpdateRot() {
            // Each call turns 20 degrees, so 340 + 20 wraps to 0, giving 18 positions per turn. At
            // PreloaderCenter's 0.05 s interval that is 400 degrees a second.
            angle += 20.0f;
            if (angle >= 360f) {
                angle = 0;
            }
        }

        //Устанавливаем родительский прямоугольник (например, сцена) для ПРЕлоадера
        public void SetParentRect(Rect aParentRect) {
            // Once set, the flag is never cleared. OnGUI then draws inside a group, so m_mainRect
            // is measured from the parent's corner.
            m_parentRect   = aParentRect;
            m_useParentRect = true;
        }

        //ПРЕлоадер
        public void OnGUI() {
            // Styles copy GUI.skin.box, so they are built here during a GUI pass rather than in
            // the constructor.
            InitStyles();
            //Если есть родительский, начинаем отрисовку `OnGUI` внутри его границ
            if (m_useParentRect) {
                GUI.BeginGroup(m_parentRect);
                if (m_withoutBack == false) {
                    GUI.Box(new Rect(m_zoneRect.x, m_zoneRect.y, m_zoneRect.width, m_zoneRect.height),
                        string.Empty, m_currentStyleBox);
                }
            }
            else {
                //Если родительского прямоугольника нет - используем "свой", равный размеру окна игры
                GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, m_currentStyleBox);
            }

            // A lower GUI.depth draws this script's GUI above scripts with a higher depth.
            GUI.depth = -1000;      //Устанавливаем уровень наложения
            var pr = GUI.matrix; //Запоминаем текущую матрицу состояния скроллинга, масштабирования и т.д.
            GUIUtility.RotateAroundPivot(angle, m_centerRotateOfGui); //Выполняем вращение текстуры
            GUI.DrawTexture(m_mainRect, m_guiTextur); //Отображаем текстуру с учетом положения и вращения
            GUI.matrix = pr;        //Восстанавливаем матрицу состояния скроллинга, масштабирования и т.д.
            // The caption is not rotated because the matrix is restored first. m_textLabel is only
            // computed when a font exists.
            if (m_guiFont != null) {
                GUI.Label(m_textLabel, m_textString, m_currentStyleText);
            }
            if (m_useParentRect) {
                GUI.EndGroup();
            }
        }

        /// <summary>
        /// Only the backdrop follows aRect. The spinner and caption stay where the constructor
        /// placed them, and no parent group is used.
        /// </summary>
        public void OnGUISlide(Rect aRect) {
            InitStyles();
            GUI.Box(aRect, string.Empty, m_currentStyleBox);
            GUI.depth = -1000;      //Устанавливаем уровень наложения
            var pr = GUI.matrix; //Запоминаем текущую матрицу состояния скроллинга, масштабирования и т.д.
            GUIUtility.RotateAroundPivot(angle, m_centerRotateOfGui); //Выполняем вращение текстуры
            GUI.DrawTexture(m_mainRect, m_guiTextur); //Отображаем текстуру с учетом положения и вращения
            GUI.matrix = pr;        //Восстанавливаем матрицу состояния скроллинга, масштабирования и т.д.
            if (m_guiFont != null) {
                GUI.Label(m_textLabel, m_textString, m_currentStyleText);
            }
        }
        
        /// <summary>
        /// Draws the texture into any rect, pivoting at that rect's center, with the shared angle.
        /// There is no backdrop, caption or style setup.
        /// </summary>
        public void DrawPreloader(Rect aRect) {
            GUI.depth = -1000;      //Устанавливаем уровень наложения
            var centerRotate = new Vector2(aRect.x + aRect.width / 2f, aRect.y + aRect.height / 2f);
            var pr    = GUI.matrix; //Запоминаем текущую матрицу состояния скроллинга, масштабирования и т.д.
            GUIUtility.RotateAroundPivot(angle, centerRotate); //Выполняем вращение текстуры
            GUI.DrawTexture(aRect, m_guiTextur); //Отображаем текстуру с учетом положения и вращения
            GUI.matrix = pr;        //Восстанавливаем матрицу состояния скроллинга, масштабирования и т.д.
        }

        //Инициализация стилей
        private void InitStyles() {
            // The box style also serves as the one-time guard. Alpha 179 of 255 makes the backdrop
            // about 70% opaque.
            if (m_currentStyleBox == null){
                m_currentStyleBox = new GUIStyle(GUI.skin.box) {normal = {background = MakeTex(2, 2, new Color32(0, 0, 0, 179))}};
                
                // Without a font no text style is made. This is harmless because both label calls
                // check the font first.
                if (m_guiFont == null) {
                    return;
                }
                m_currentStyleText = new GUIStyle(GUI.skin.box) {
                    normal = {background = MakeTex(2, 2, new Color32(0, 0, 0, 0))}, font = m_guiFont,
                    fontStyle              = FontStyle.Normal,
                    alignment              = TextAnchor.UpperCenter
                };
                m_slcr.ScaledStyle(m_currentStyleText, m_fontSize);
                var textSize   = m_currentStyleText.CalcSize(new GUIContent(m_textString));
                // The label spans the whole base width, 10 units below the base center, and is
                // then scaled like the spinner.
                m_textLabel    = new Rect(0, m_slcr.baseScreenHeight * 0.5f + 10, m_slcr.baseScreenWidth, textSize.y);
                m_slcr.GetScaleRect(ANCHOR.CENTER, ANCHOR.CENTER, ref m_textLabel);
                // Moving down by half the spinner's height puts the caption under the spinner
                // rather than across it.
                m_textLabel.y += m_mainRect.height / 2f;
                // The height is reset to the measured text height, which was taken after
                // ScaledStyle had resized the font.
                m_textLabel.Set(m_textLabel.x, m_textLabel.y, m_textLabel.width, textSize.y);
            }
        }

        //Создание однотонной текстуры
        private Texture2D MakeTex(int width, int height, Color32 col) {
            // A 2x2 texture filled with one color is enough for a style background, which Unity
            // stretches. Apply uploads the pixels.
            var pix = new Color32[width * height];
            for (var i = 0; i < pix.Length; i++) {
                pix[i] = col;
            }
            var result = new Texture2D(width, height);
            result.SetPixels32(pix);
            result.Apply();
            return result;
        }

        private readonly string         m_textString = string.Empty;
        public           float          angle;
        private          Rect           m_mainRect;
        private readonly Texture2D      m_guiTextur;
        private readonly Font           m_guiFont;
        private readonly int            m_fontSize;
        private readonly ScaleCoordinates m_slcr;
        /// <summary>
        /// Stored as a Vector3 from a Vector2, so z is 0. It converts back when passed to
        /// RotateAroundPivot.
        /// </summary>
        private readonly Vector3        m_centerRotateOfGui;
        private          GUIStyle       m_currentStyleBox;
        private          GUIStyle       m_currentStyleText;
        private          Rect           m_textLabel;
        private          Rect           m_parentRect;                   //Родительcкий прямоугольник
        private          bool           m_useParentRect;                //Использовать (или нет) родительский прямоугольник
        private          Rect           m_zoneRect;
        private readonly bool           m_withoutBack;
    }

    public class PreloaderCenter : MonoBehaviour {
        /// <summary>
        /// The flag is static, so it hides every instance at once. It only stops drawing, and
        /// rotation keeps running.
        /// </summary>
        public static bool visible = true;

        // Use this for initialization
        protected void Start() {
            // The preloader is created before InvokeRepeating, because the first UpdateRot runs at
            // time 0.
            CreatePreloader();
            //Начало отсчета - 0,000 с.
            //Интервал вызова  - 0,050 с.
            InvokeRepeating("UpdateRot", 0.0f, 0.05f);
        }

        /// <summary>
        /// This method is virtual, so subclasses can load another texture, font or caption.
        /// </summary>
        protected virtual void CreatePreloader() {
            var mainTexture = Resources.Load<Texture2D>("common/img/preloader");
            var guiFont     = Resources.Load<Font>("common/font/HelveticaNeue");
            m_preloader = new Preloader(mainTexture, guiFont, 19, Translate.Instance.T("Loading..."));
        }

        private void UpdateRot() {
            m_preloader.UpdateRot();
        }

        private void OnDestroy() {
            // Frees assets no longer referenced, such as textures and fonts loaded through
            // Resources.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// The field is shared by every instance, so each new Start replaces it. Every live
        /// instance's UpdateRot then advances that same preloader, so two live instances spin it
        /// twice as fast.
        /// </summary>
        protected static Preloader m_preloader;
        public static void DrawPreloader(Rect aRect) {
            m_preloader.DrawPreloader(aRect);
        }
        public static void DrawPreloaderSlide(Rect aRect) {
            m_preloader.OnGUISlide(aRect);
        }

        protected void OnGUI() {
            if (visible) {
                m_preloader.OnGUI();
            }
        }
    }


    /// <summary>
    /// A plain data holder with a started flag and an untyped event payload.
    /// </summary>
    public class QuestionState {
        public bool   isStarted;
        public object eventObject;
    }
}
