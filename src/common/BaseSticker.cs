using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.Teacher.scripts;
using AssemblyCSharp;

namespace Assets.common
{
    /// <summary>
    /// A draggable note sticker that keeps its text, colour, author and position, clamps itself
    /// inside the screen area next to the panels, and sends its state to the session while it is
    /// dragged.
    /// </summary>
    public class BaseSticker : MonoBehaviour, IDragHandler, IBeginDragHandler
    {
        //размеры Font Size 
        private const byte STICKER_AUTHORS_NAME_MAX_LENGTH = 15; //Делитель ширины стикера для размера шрифта имени автора
        private const byte STICKER_USER_TEXT_MAX_LENGTH_TIER_1 = 5; //Граница длины пользовательского текста для " Tier 1 "
        private const byte STICKER_USER_TEXT_MAX_LENGTH_TIER_2 = 20; //Граница длины пользовательского текста для " Tier 2 "
        private const byte STICKER_USER_TEXT_MAX_LENGTH_TIER_3 = 40; //Граница длины пользовательского текста для " Tier 3 "
        //Делители ширины стикера для размера шрифта текста
        private const byte STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_1 = 5; //Для " Tier 1 " ( наибольший шрифт )
        private const byte STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_2 = 8; //Для " Tier 2 "
        private const byte STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_3 = 10; //Для " Tier 3 "
        private const byte STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_4 = 12; //Для текста длиннее " Tier 3 " ( наименьший шрифт )
        //Константа на размер ( пропорцию ) шрифта
        private const float FONT_PROPORTIONAL_COEFFICIENT = 1.4f;
        //Передача данных о предполагаемом размере шрифта
        private float StickerFontSize;
        //Переменная которая хранит длину пользовательского текста в стикере (Sticker Text Lenght Mass)
        private int StickerTextLength;
        //Структура состояния стикера для получения и отправки данных на сервер
        public struct StickerInfo
        {
            /// <summary>
            /// Id стикера
            /// </summary>
            public string stickerId;

            /// <summary>
            /// Является ли создателем стикера ученик
            /// </summary>
            public bool isStudent;

            public bool isEdited;

            /// <summary>
            /// Является ли стикер перекрывашим
            /// </summary>
            public bool isOverlapping;

            /// <summary>
            /// Текст, предаваемый на сервер и передаваемый с командой
            /// </summary>
            public string text;

            /// <summary>
            /// Имя автора
            /// </summary>
            public string author;

            /// <summary>
            /// Позиция стикера, что позволит определить его местоположение на экране
            /// </summary>
            public Vector3 pos;

            /// <summary>
            /// Цвет стикера
            /// </summary>
            public Color color;
        }

        /// <summary>
        /// Буллева переменная-флаг, указывающая на то, является ли
        /// создателем стикера ученик
        /// </summary>
        public bool m_isStudent;

        /// <summary>
        /// id стикера ( будет выставляться при создании )
        /// </summary>
        public string m_id;
        /// <summary>
        /// Был ли отредактирован стикер ( true в случае, если текст или автор были изменены )
        /// </summary>
        public bool m_isEdited;
        //  КОМПОНЕНТЫ
        private RectTransform m_rt; //Компонент типа RectTransform

        private Rigidbody2D m_rb2d; //Компонент типа Rigidbody

        private BoxCollider2D m_boxColl; //Компонент типа Collider

        private Image m_backgraund;         //Компонент типа Image

        private Vector3 m_position;         //Позиция стикера
        private string m_text;                  //Текст на стикере
        private Color m_color;              //Цвет стикера на экране
        private string m_author;                    //Автор стикера
        private Color m_textColorOfAuthor;      //Цвет имени автора на стикере
        private float m_width;              //Ширина стикера
        private float m_height;             //Высота стикера

        private Participator m_participator;

        // Смещения , рассчитываются на наличие Menu, в зависимости от её наличия, значения меняются
        private static int m_heightTopPanelOffset;   //Смещение по высоте
        private static int m_widthLeftPanelOffset;   //Смещение по ширине

        //Метод который возвращает StickerInfo
        public StickerInfo GetStickerInfo()
        {
            // Position is sent as screen fractions instead of pixels, so other screens can place
            // it with SetPositionInPercentage.
            StickerInfo stickerInfo = new StickerInfo
            {
                stickerId = m_id,
                isStudent = m_isStudent,
                isEdited = m_isEdited,
                isOverlapping = IsOverlapping(),
                text = GetText(),
                author = GetAuthor(),
                pos = new Vector3(GetPositionInPercentage().x, GetPositionInPercentage().y, GetPositionInPercentage().z),
                color = new Color(GetColor().r, GetColor().g, GetColor().b, GetColor().a)
            };


            return stickerInfo;
        }

        /// <summary>
        /// Определяем является ли создателем стикера ученик
        /// </summary>
        /// <returns>true - если создателем стикера является ученик			|		false - в противном случае</returns>
        public bool IsStudent()
        {
            return m_isStudent;
        }

        /// <summary>
        /// Определяем является ли стикер перекрывшим, или же перекрывает ли он
        /// </summary>
        /// <returns>true - если зображение перекрыто			|		false - в противном случае</returns>
        public bool IsOverlapping()
        {
            // Before Initialize has run there is no body, and the sticker counts as not
            // overlapping.
            if (m_rb2d == null)
            {
                return false;
            }

            return m_rb2d.isKinematic;
        }

        /// <summary>
        /// Устанавливаем перекрыт ли стикер
        /// </summary>
        /// <param name="isOverlapping">true - если перекрёт | false - позиция над изображением</param>
        /// <example>
        /// - <code>sticker.SetOverlapping(true); // картинка перекрыта</code>
        /// - <code>sticker.SetOverlapping(); // картинка не перекрыта</code>
        /// </example>
        public void SetOverlapping(bool isOverlapping = false)
        {
            if (m_rb2d == null)
            {
                return;
            }

            m_rb2d.isKinematic = isOverlapping;
        }

        private void Start()
        {
            //Getting static data
            m_participator = Participator.Instance;

            Initialize(m_isStudent);
        }

        /// <summary>
        /// Инициализирует свойства стикера, размеры, создателя, цвет, положение
        /// </summary>
        /// <param name="isStudent">true - если стикер создан учеником</param>
        public void Initialize(bool isStudent = false)
        {
            // The panel offsets are set first, because SetPosition clamps against them; a new sticker
            // is initialized and sent before its Start runs (StickersManager.CreateSticker).
            // Get offset's data (static) 
            m_heightTopPanelOffset = presentationTopPanel.GeTopPanelHeight();
            m_widthLeftPanelOffset = presentationLeftPanel.GeLeftPanelWidth();
            //Student mode
            if (presentation.IsStudent())
            {
                GameObject lineVertical = GameObject.Find("verticalLine");
                // In student mode there is no top offset, and the left offset is the pixel x of
                // the "verticalLine" object.
                m_heightTopPanelOffset = 0;
                m_widthLeftPanelOffset = System.Convert.ToInt32(lineVertical.GetComponent<GUITexture>().pixelInset.x);
            }

            m_isStudent = isStudent;
            m_rt = gameObject.transform.GetComponent<RectTransform>();  //Получаем компонент RectTransform
            m_rb2d = gameObject.transform.GetComponent<Rigidbody2D>();  //Получаем компонент Rigidbody2D
            m_boxColl = gameObject.transform.GetComponent<BoxCollider2D>(); //Получаем компонент BoxCollider2D
            m_backgraund = gameObject.transform.GetComponent<Image>(); //Получаем компонент Image

            // Every sticker starts kinematic; OnCollisionStay2D later sets this flag from whether
            // the sticker is off-screen.
            m_rb2d.isKinematic = true;

            // Reapplies any values stored before the components were found; each setter skips its
            // value when it is left at its default.
            SetPosition(m_position);
            SetText(m_text);
            SetColor(m_color);
            SetAuthor(m_author);
            SetTextColorOfAuthor(m_textColorOfAuthor);
        }

        /// <summary>
        /// Получить ширину
        /// </summary>
        /// <returns>Вернёт ширину стикера</returns>
        public float GetWidth()
        {
            return m_width = m_rt.rect.width;
        }

        /// <summary>
        /// Задать ширину стикера
        /// </summary>
        /// <param name="width">Ширина</param>
        public void SetWidth(float width)
        {
            m_width = width;
        }

        /// <summary>
        /// Задать высоту
        /// </summary>
        /// <param name="height">Высота</param>
        public void SetHeight(float height)
        {
            m_height = height;
        }

        /// <summary>
        /// Получить высоту
        /// </summary>
        /// <returns>Вернёт высоту стикера</returns>
        public float GetHeight()
        {
            return m_height = m_rt.rect.height;
        }

        // Получаем размер стикера в зависимости от текущего
        private byte GetStickerAuthorsNameFontSize()
        {
            // A width of 150 gives 150 / 15 * 1.4 = 14, the author font size.
            StickerFontSize = GetWidth() / STICKER_AUTHORS_NAME_MAX_LENGTH * FONT_PROPORTIONAL_COEFFICIENT;
            return (byte)StickerFontSize;
        }

        // Получаем данные о размере шрифта ( с учетом длины предоставленного "входного" текста )
        private byte GetStickerTextFontSize(string text)
        {
            // Longer text gets a larger divisor and so a smaller font; e.g. width 150 with 12
            // characters falls in tier 2, giving 150 / 8 * 1.4 = 26.25, which is cast to 26.
            StickerTextLength = text.Length;                                                                                            // Получить длину предоставленного текста 
            if (StickerTextLength <= STICKER_USER_TEXT_MAX_LENGTH_TIER_1)                                                               // Если длина текста меньше или равна STICKER_USER_TEXT_MAX_LENGTH_TIER_1 
            {
                StickerFontSize = (GetWidth() / STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_1 * FONT_PROPORTIONAL_COEFFICIENT);           // Установить размер шрифта равным ( ширина / STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_1 )
            }
            else if (StickerTextLength <= STICKER_USER_TEXT_MAX_LENGTH_TIER_2 && StickerTextLength > STICKER_USER_TEXT_MAX_LENGTH_TIER_1) // Если длина текста меньше или равна STICKER_USER_TEXT_MAX_LENGTH_TIER_2, но больше  STICKER_USER_TEXT_MAX_LENGTH_TIER_1
            {
                StickerFontSize = (GetWidth() / STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_2 * FONT_PROPORTIONAL_COEFFICIENT);           // Установить размер шрифта равным ( ширина / STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_2 )
            }
            else if (StickerTextLength <= STICKER_USER_TEXT_MAX_LENGTH_TIER_3 && StickerTextLength > STICKER_USER_TEXT_MAX_LENGTH_TIER_2) // Если длина текста меньше или равна STICKER_USER_TEXT_MAX_LENGTH_TIER_3, но больше  STICKER_USER_TEXT_MAX_LENGTH_TIER_2
            {
                StickerFontSize = (GetWidth() / STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_3 * FONT_PROPORTIONAL_COEFFICIENT);           // Установить размер шрифта равным ( ширина / STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_3 )
            }
            else                                                                                                                        // В противном случае
            {
                StickerFontSize = (GetWidth() / STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_4 * FONT_PROPORTIONAL_COEFFICIENT);           // Установить размер шрифта равным ( ширина / STICKER_USER_TEXT_AVERAGE_LENGTH_TIER_4 )
            }
            // The byte cast truncates, and any size over 255 wraps around.
            return (byte)StickerFontSize;                                                                                               // Вернуть полученное значение
        }


        /// <summary>
        /// Устанавливаем текст на стикер
        /// </summary>
        /// <param name="text">Текст стикера, по умолчанию пусто</param>
        public void SetText(string text = "")
        {
            // null is ignored, but an empty string clears the text.
            if (text == null)
            {
                return;
            }

            this.m_text = text;

            // While inactive, only the stored value changes; Initialize applies it later.
            if (isActiveAndEnabled)
            {
                gameObject.transform.GetComponentInChildren<Text>().fontSize = GetStickerTextFontSize(text);
                gameObject.transform.GetComponentInChildren<Text>().text = text;
            }

        }

        /// <summary>
        /// Устанавливаем цвет стикера
        /// </summary>
        /// <param name="color">Устанавливает цвет для стикера</param>
        public void SetColor(Color color)
        {
            // The all-zero colour works as "not set" and is ignored, so fully transparent black
            // can never be applied.
            if (color.Equals(new Color()))
            {
                return;
            }

            this.m_color = color;

            if (isActiveAndEnabled)
            {
                m_backgraund.color = color;
            }
        }

        /// <summary>
        /// Устанавливаем автора стикера
        /// </summary>
        /// <param name="author">Автор стикера</param>
        public void SetAuthor(string author = "")
        {
            if (author == null)
            {
                return;
            }

            m_author = author;

            if (isActiveAndEnabled)
            {
                transform.Find("Dialog").GetComponentInChildren<Text>().fontSize = GetStickerAuthorsNameFontSize();
                transform.Find("Dialog").GetComponentInChildren<Text>().text = m_author;
            }
        }

        /// <summary>
        /// Устанавливаем цвет имени автора на стикере
        /// </summary>
        /// <param name="color"></param>
        public void SetTextColorOfAuthor(Color color)
        {
            m_textColorOfAuthor = color;

            if (isActiveAndEnabled)
            {
                transform.Find("Dialog").GetComponentInChildren<Text>().color = m_textColorOfAuthor;
            }
        }

        /// <summary>
        /// Инвертируем цвет имени автора на стикере
        /// </summary>
        public void InvertTextColorOfAuthor()
        {
            // Alpha is always reset to 1, so the inverted colour is opaque whatever its earlier
            // alpha.
            m_textColorOfAuthor = new Color(
                1f - m_textColorOfAuthor.r,
                1f - m_textColorOfAuthor.g,
                1f - m_textColorOfAuthor.b,
                1f
            );
            SetTextColorOfAuthor(m_textColorOfAuthor); //Устанавливаем цвет имени автора на стикере 
        }

        /// <summary>
        /// Устанавливаем позицию 
        /// </summary>
        /// <param name="position">Позиция</param>
        public void SetPosition(Vector3 position)
        {
            // The zero vector works as "not set", so a sticker cannot be placed exactly at the
            // origin.
            if (position.Equals(new Vector3()))
            {
                return;
            }

            //Корректировка стикера при выходе за пределы экрана;
            //Корректировка выхода стикера за правую часть
            if (Screen.width < position.x + m_rt.rect.width)
                position.x -= (Mathf.Abs(Screen.width - (position.x + m_rt.rect.width)));
            //Корректировка выхода стикера за левую часть
            if (position.x - m_widthLeftPanelOffset < 0)
                position.x += (Mathf.Abs((position.x - m_widthLeftPanelOffset)));
            //Корректировка выхода стикера за верхнюю часть экрана 
            if (Screen.height - m_heightTopPanelOffset < position.y + m_rt.rect.height)
                position.y -= (Mathf.Abs(Screen.height - m_heightTopPanelOffset - (position.y + m_rt.rect.height)));

            this.m_position = new Vector3(
                position.x,
                position.y,
                0);

            //Устанавливаем позицию
            m_rt.position = this.m_position;
        }

        /// <summary>
        /// Получаем позицию
        /// </summary>
        /// <returns>Вернёт позицию стикера</returns>
        public Vector3 GetPosition()
        {
            return m_position = m_rt.position;
        }

        /// <summary>
        /// Получает позицию стикера в процентном соотношении
        /// </summary>
        /// <returns>Вернет процентное соотношение стикера </returns>
        public Vector3 GetPositionInPercentage()
        {
            // Maps x onto the area right of the left panel, so 0 is the panel edge and 1 is the
            // screen's right edge; y is a share of the height below the teacher's top panel, the
            // full height elsewhere, as SetPositionInPercentage takes it back.
            float percentageX = (GetPosition().x - m_widthLeftPanelOffset) / (Screen.width - m_widthLeftPanelOffset); //Получение процентного соотношения по X
            if (presentation.IsTeacher())
                return new Vector3(percentageX, GetPosition().y / (Screen.height - m_heightTopPanelOffset), 0);
            else// для случая не учителя, а ученика 
                return new Vector3(percentageX, GetPosition().y / (Screen.height), 0);
        }


        /// <summary>
        /// Задает позицию в соответствии с процентным соотношением стикера
        /// </summary>
        /// <param name="position"></param>
        public void SetPositionInPercentage(Vector3 position)
        {
            // The reverse of GetPositionInPercentage for x; e.g. 0.5 with width 1000 and offset
            // 200 gives 0.5 * 800 + 200 = 600.
            float posX = (position.x * (Screen.width - m_widthLeftPanelOffset)) + m_widthLeftPanelOffset;
            if (presentation.IsTeacher())
                SetPosition(new Vector3(posX, position.y * (Screen.height - m_heightTopPanelOffset), position.z));
            else
                SetPosition(new Vector3(posX, position.y * (Screen.height), position.z));
        }

        /// <summary>
        /// Получает имя автора
        /// </summary>
        /// <returns>Вернет имя автора</returns>
        public string GetAuthor()
        {
            // Reads the displayed label instead of m_author, so it reflects whatever the UI
            // currently shows.
            return gameObject.transform.Find("Dialog").GetComponentInChildren<Text>().text;
        }

        /// <summary>
        /// Получаем текст на стикере
        /// </summary>
        /// <returns>Вернёт текст на стикере</returns>
        public string GetText()
        {
            return gameObject.transform.GetComponentInChildren<Text>().text;
        }

        /// <summary>
        /// Получаем цвет стикера
        /// </summary>
        /// <returns>Вернёт цвет стикера</returns>
        public Color GetColor()
        {
            return m_backgraund.color;
        }

        private void OnCollisionEnter2D(Collision2D coll)
        {
        }
        private void OnCollisionStay2D(Collision2D coll)
        {

            // Kinematic exactly while any edge of the sticker is outside the allowed area.
            m_rb2d.isKinematic = (Screen.width < m_rt.position.x + m_rt.rect.width ||
                Screen.height - m_heightTopPanelOffset < m_rt.position.y + m_rt.rect.height ||
                m_rt.position.x - m_widthLeftPanelOffset < 0 ||
                m_rt.position.y < 0); ;
            m_position = m_rt.position;
        }



        /// <summary>
        /// Начало передвежания стикера
        /// </summary>
        /// <param name="eventData"></param>
        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Метод срабатывает при передвижении
        /// </summary>
        /// <param name="eventData"></param>
        public void OnDrag(PointerEventData eventData)
        {
            // The teacher can move any sticker; a student can move only their own, matched by
            // name, and only outside a sticker test.
            if (m_participator.IsTeacher())
            {
                // A move is taken only if the whole sticker stays strictly inside the area after
                // it; otherwise the drag step is dropped, not clamped.
                if (Screen.width > m_rt.position.x + eventData.delta.x + m_rt.rect.width &&
                    Screen.height - m_heightTopPanelOffset > m_rt.position.y + eventData.delta.y + m_rt.rect.height &&
                    m_rt.position.x + eventData.delta.x - m_widthLeftPanelOffset > 0 &&
                    m_rt.position.y + eventData.delta.y > 0)
                {
                    m_rt.position += new Vector3(eventData.delta.x, eventData.delta.y, 0);

                    // Unlike SetPosition, this stores the position with both panel offsets
                    // removed.
                    m_position = new Vector3(m_rt.position.x - m_widthLeftPanelOffset, m_rt.position.y - m_heightTopPanelOffset, 0);

                    // Sends the state on every accepted drag step, not only when the drag ends.
                    m_participator.GetTestsSession().SendSticker(GetStickerInfo());
                }
            }
            else if (m_participator.GetStudent().GetName() == GetAuthor() && StickersManager.m_isStickerTest != true)
            {
                if (Screen.width > m_rt.position.x + eventData.delta.x + m_rt.rect.width &&
                    Screen.height - m_heightTopPanelOffset > m_rt.position.y + eventData.delta.y + m_rt.rect.height &&
                    m_rt.position.x + eventData.delta.x - m_widthLeftPanelOffset > 0 &&
                    m_rt.position.y + eventData.delta.y > 0)
                {
                    m_rt.position += new Vector3(eventData.delta.x, eventData.delta.y, 0);

                    m_position = new Vector3(m_rt.position.x - m_widthLeftPanelOffset, m_rt.position.y - m_heightTopPanelOffset, 0);

                    m_participator.GetTestsSession().SendSticker(GetStickerInfo());
                }
            }
        }
    }
}
