/*
 * Runs the teacher's quiz-report dialog. QuizTotalsListWindow is the entry point: it builds an
 * entry for the current lecture from QuizKeeper and the given totals, then
 * ShowQuizTotalsListWindow opens the window. That method resets QuizKeeper's list to this entry,
 * appends reports parsed from the keeper's stored string, and rebuilds one row per entry; the
 * rating camera is then hidden. SelectListItem tracks chosen lecture IDs and enables the save
 * button while at least one is chosen. ShareOrSaveSelectedListItems hands each chosen lecture's
 * totals to CSender separately. Both closing paths restore the camera and clear the shared modal
 * flag.
 */
using AssemblyCSharp;
using Assets.Teacher.scripts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.common
{
    public class QuizzesListController : MonoBehaviour
    {
		[SerializeField] GameObject m_quizzesListItem;
        [SerializeField] GameObject m_lectureListItem;
        [SerializeField] Transform  m_itemsList;

        public GameObject m_shareOrSaveImage;
        public GameObject m_shareOrSaveButton;
        public GameObject m_closeButton;
        public GameObject m_keyTextField;
        public GameObject m_quizTotalsListWindow;
        public GameObject m_headerText;

        protected Participator m_participator;

        /// <summary>
        /// Recreated each time the window opens; null until ShowQuizTotalsListWindow first runs.
        /// </summary>
        private List<int> m_selectedLecturesList;
        private CSender m_sharingController;
        /// <summary>
        /// Passed unchanged to CreateQuizTotalsFiles for every selected lecture.
        /// </summary>
        private int m_sendTotalsMode;
        private QuizTotalsInfo m_quizTotals;
        /// <summary>
        /// Found when the window opens and reactivated by both closing paths, so it must be set
        /// before they run.
        /// </summary>
        private GameObject m_cameraRating;

        /// <summary>
        /// Kept equal to the size of m_selectedLecturesList by SelectListItem; reset to 0 when the
        /// window opens.
        /// </summary>
        int m_listItemsSelectedCount;

        void Start()
        {
            m_participator = Participator.Instance;

            // Only teachers get a CSender, and ?? keeps one already assigned. For others it stays
            // null.
            if (m_participator.IsTeacher())
                m_sharingController = m_sharingController ?? GameObject.Find("QuizzesTotals").GetComponent<CSender>();
        }

        void Update()
        {
        }

        void ShowQuizTotalsListWindow(string lecturesListKey, quizTotalsLecturesList quizTotalsLecturesListByKey)
        {
            // While this is true, questionPanel skips its state buttons except in the start state.
            presentation.isTeachersAppModalWindowDisplaying = true;

            m_quizTotalsListWindow.SetActive(true);
            
            m_keyTextField.GetComponent<Text>().text = lecturesListKey;
            m_headerText.GetComponent<Text>().text = Translate.Instance.T("Quiz reports");

            m_selectedLecturesList = new List<int>();
            m_shareOrSaveImage.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Teacher/img/b_save");
            m_shareOrSaveButton.GetComponentInChildren<Text>().text = Translate.Instance.T("Save");
            m_closeButton.GetComponentInChildren<Text>().text = Translate.Instance.T("Close dialog");

            // The keeper list is reset to just the current lecture, so that entry is first.
            // GetQuizTotalsData then appends the stored reports after it.
            QuizKeeper.Instance.EmptyQuizInfo();
            QuizKeeper.Instance.AddQuizInfo(quizTotalsLecturesListByKey.lectureID, 
                                            quizTotalsLecturesListByKey.lectureDateBegin, 
                                            quizTotalsLecturesListByKey.QuizTotalsStrings.TSVString, 
                                            quizTotalsLecturesListByKey.QuizTotalsStrings.TSVStringShort,
                                            quizTotalsLecturesListByKey.QuizTotalsStrings.CSVString,
                                            quizTotalsLecturesListByKey.QuizTotalsStrings.CSVStringShort);

            GetQuizTotalsData();

            var lecturesQuizInfoList = QuizKeeper.Instance.GetQuizInfo();
            
            // Old rows are removed before the list is rebuilt from the keeper.
            EmptyList();
            
            m_listItemsSelectedCount = 0;
            
            foreach (quizTotalsLecturesList lecturesQuizInfo in lecturesQuizInfoList)
            {
                AddToList(lecturesQuizInfo.lectureID, 
                          lecturesQuizInfo.lectureDateBegin, 
                          lecturesQuizInfo.QuizTotalsStrings.TSVString, 
                          lecturesQuizInfo.QuizTotalsStrings.TSVStringShort,
                          lecturesQuizInfo.QuizTotalsStrings.CSVString,
                          lecturesQuizInfo.QuizTotalsStrings.CSVStringShort);
            }
        }
        
        void EmptyList()
        {
            // Detaching removes the old rows from the list layout at once; they are destroyed too.
            foreach (Transform row in m_itemsList)
                Destroy(row.gameObject);
            m_itemsList.DetachChildren();
        }
        /// <summary>
        /// Maps 1 to 12 to a Russian genitive month name with a leading space; for example, 3 gives
        /// " марта". Any other number gives two spaces.
        /// </summary>
        private string GenitiveRUMonthName(int mounthNumber)
        {
            string monthName;
	
	        switch (mounthNumber)
	        {
		        case 1:
			        monthName = "января";
			        break;
		        case 2:
			        monthName = "февраля";
			        break;
		        case 3:
			        monthName = "марта";
			        break;
		        case 4:
			        monthName = "апреля";
			        break;
		        case 5:
			        monthName = "мая";
			        break;
		        case 6:
			        monthName = "июня";
			        break;
		        case 7:
			        monthName = "июля";
			        break;
		        case 8:
			        monthName = "августа";
			        break;
		        case 9:
			        monthName = "сентября";
			        break;
		        case 10:
			        monthName = "октября";
			        break;
		        case 11:
			        monthName = "ноября";
			        break;
		        case 12:
			        monthName = "декабря";
			        break;

		        default:
			        monthName = " ";
			        break;
	        }
            return " " + monthName;
        }
        void AddToList(int lectureID, string startedDateTime, string TSVStat, string TSVStatShort, string CSVStat, string CSVStatShort)
        {
            // The row is created under m_itemsList and shown only at the end, after its fields are
            // filled.
            QuizInfoContainer containerValues = Object.Instantiate(m_lectureListItem, m_itemsList).GetComponent<QuizInfoContainer>();
            
            containerValues.lectureID = lectureID;

            // The current lecture's row gets the "This quiz" label and starts with its toggle on.
            if (lectureID == QuizKeeper.Instance.GetThisLectureID())
            {
                containerValues.lectureDateBegin.text = Translate.Instance.T("This quiz");
                containerValues.shareToggle.isOn = true;
            }
            else
            {
                // The date is parsed under nl-NL, so numeric dates are read day first. The thread
                // culture is changed for the whole thread and left as ru-RU or en-US afterwards.
                // DateTime.Parse throws FormatException on text it cannot read.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("nl-NL");
                DateTime startedTime = DateTime.Parse(startedDateTime);

                if (Application.systemLanguage == SystemLanguage.Russian)
                {
                    // ToLocalTime treats a parsed time without an offset as UTC. "MM" gives the
                    // two-digit month, which Convert.ToInt32 turns into 1 to 12 for
                    // GenitiveRUMonthName.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");

                    // Example: 14:05 on 3 March shows as "14:05 03 марта".
                    containerValues.lectureDateBegin.text = Translate.Instance.T("Report ") +
                                                            startedTime.ToLocalTime().ToString("HH:mm dd") +
                        GenitiveRUMonthName(Convert.ToInt32(startedTime.ToLocalTime().ToString("MM")));
                }
                else
                {
                    // Under en-US, MMMM yields the English month name, for example "14:05 03
                    // March".
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                    containerValues.lectureDateBegin.text = Translate.Instance.T("Report ") +
                                                            startedTime.ToLocalTime().ToString("HH:mm dd MMMM");
                }
            }
            
            containerValues.gameObject.SetActive(true);
        }

        public void GetQuizTotalsData()
        {
            string stringTotalsInfo = QuizKeeper.Instance.GetStringQuizInfo();

            // With no stored report string, the list holds only the current lecture.
            if (stringTotalsInfo == string.Empty)
            {
                return;
            }

            char[] delimReportSeparator = { '`' };
            char[] delimInnerSeparator = { '|' };

            // Records are separated by '`' and fields by '|', in the order ID, start time, TSV,
            // short TSV, CSV, short CSV. Each record needs at least six fields and an integer ID,
            // or indexing or int.Parse throws.
            string[] lectureIDBeginTimeTSVStr = stringTotalsInfo.Split(delimReportSeparator);
            
            foreach (string item in lectureIDBeginTimeTSVStr)
            {
                string[] aStr = item.Split(delimInnerSeparator);

                QuizKeeper.Instance.AddQuizInfo(int.Parse(aStr[0]), aStr[1], aStr[2], aStr[3], aStr[4], aStr[5]);   
            }
        }

        public void SelectListItem(QuizInfoContainer selectedQuizInfo)
        {
            // A lecture is added only when its toggle is on and it is not listed yet, and removed
            // only when the toggle is off and it is listed. Repeating a call with the same toggle
            // state changes nothing.
            if (selectedQuizInfo.shareToggle.isOn & !m_selectedLecturesList.Contains(selectedQuizInfo.lectureID))
            {
                m_selectedLecturesList.Add(selectedQuizInfo.lectureID);

                ++m_listItemsSelectedCount;

                if (m_listItemsSelectedCount > 0)
                {
                    // The button is enabled and its text turns blue.
                    m_shareOrSaveButton.GetComponent<Button>().interactable = true;
                    m_shareOrSaveButton.GetComponentInChildren<Text>().color = new Color(46/255f, 175/255f, 237/255f);
                }
            }
            else if (!selectedQuizInfo.shareToggle.isOn & m_selectedLecturesList.Contains(selectedQuizInfo.lectureID))
            {
                m_selectedLecturesList.Remove(selectedQuizInfo.lectureID);

                --m_listItemsSelectedCount;

                if (m_listItemsSelectedCount < 1)
                {
                    // With nothing selected, the button is disabled and its text turns grey.
                    m_shareOrSaveButton.GetComponent<Button>().interactable = false;
                    m_shareOrSaveButton.GetComponentInChildren<Text>().color = new Color(156 / 255f, 156 / 255f, 156 / 255f);
                }
            }
        }

        public void QuizTotalsListWindow(int sendTotalsMode, QuizTotalsInfo quizTotals)
        {
            m_sendTotalsMode = sendTotalsMode;

            // The presentation key is what gets shown in the window's key field.
            string lecturesListKey = presentation.key;

            // Every field is assigned, so the struct is definitely assigned before it is passed
            // on.
            quizTotalsLecturesList cachedQuizInfo;
            cachedQuizInfo.lectureID = QuizKeeper.Instance.GetThisLectureID();
            cachedQuizInfo.lectureDateBegin = QuizKeeper.Instance.GetThisLectureStartTime();
            cachedQuizInfo.QuizTotalsStrings = quizTotals;

            ShowQuizTotalsListWindow(lecturesListKey, cachedQuizInfo);

            // GameObject.Find only finds active objects, so the camera must be active when the
            // window opens. It stays hidden until the window closes.
            m_cameraRating = GameObject.Find("Main CameraRating");
            m_cameraRating.SetActive(false);
        }

        public void CloseQuizTotalsListWindow()
        {
            m_quizTotalsListWindow.SetActive(false);
            m_cameraRating.SetActive(true);
            presentation.isTeachersAppModalWindowDisplaying = false;
        }

        public void ShareOrSaveSelectedListItems()
        {
            // Entries come in selection order, and an ID with no match yields a default entry with
            // null strings.
            List<quizTotalsLecturesList> selectedLecturesList = QuizKeeper.Instance.GetSelectedQuizInfo(m_selectedLecturesList);
            List<QuizTotalsInfo> quizTotalsList = new List<QuizTotalsInfo>();

            QuizTotalsInfo quizTotalsInstance;

            foreach (quizTotalsLecturesList lectureInfo in selectedLecturesList)
            {
                // The list is cleared on each pass, so every CreateQuizTotalsFiles call receives
                // exactly one lecture's totals along with that lecture's start time.
                if (quizTotalsList.Count > 0)
                {
                    quizTotalsList.Clear();
                }

                quizTotalsInstance.TSVString = lectureInfo.QuizTotalsStrings.TSVString;
                quizTotalsInstance.TSVStringShort = lectureInfo.QuizTotalsStrings.TSVStringShort;
                quizTotalsInstance.CSVString = lectureInfo.QuizTotalsStrings.CSVString;
                quizTotalsInstance.CSVStringShort = lectureInfo.QuizTotalsStrings.CSVStringShort;
                
                quizTotalsList.Add(quizTotalsInstance);
                
                m_sharingController.CreateQuizTotalsFiles(quizTotalsList, m_sendTotalsMode, lectureInfo.lectureDateBegin);
            }

            // Closes the window the same way CloseQuizTotalsListWindow does.
            m_quizTotalsListWindow.SetActive(false);
            m_cameraRating.SetActive(true);
            presentation.isTeachersAppModalWindowDisplaying = false;
        }
    }
}
