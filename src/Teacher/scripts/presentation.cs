/*
 * Holds global session data in static members: a numeric state code telling whether this side acts
 * as projector, teacher or student, plus the current question, presentation path, slide number and
 * counts. The Is* checks classify the state code and throw until a state is assigned. Slide image
 * paths are built from the presentation path, a size directory, a backslash, "0_", a four-digit
 * zero-padded number and ".jpg". SetPresentAndSlidePathBySlidePath derives the presentation path
 * from such a path, and GetSlideNumberFromPath reads the number back. The size directory is chosen
 * once from the screen size and cached.
 */
using System;
using UnityEngine;
using Assets.Student;

namespace Assets.Teacher.scripts
{
    public class presentation
    {
        /// <summary>
        /// Returns session fields to their start values. State becomes unknown again, so the Is*
        /// checks throw until it is set. The cached slide size, lastAbortedQuestionID, the
        /// answer-mode flags and the back-button action keep their values.
        /// </summary>
        public static void Reset()
        {
            state = UNKNOWN_STATE;
            questionID = UNKNOWN_QUESTION_ID;
            question = string.Empty;
            curPresentPath = string.Empty;
            currentSlidePath = string.Empty;
            errorCode = 0;
            presentationName = string.Empty;
            slideCount = 0;
            loadDisconnectWindowScene = false;
            key = string.Empty;
            slideNumber = 0;
            totalStudentsCount = 0;
            isSlideForAll = false;
            isStickersShowMode = false;
        }

        #region PROJECTOR_STATE

        /// <summary>
        /// All role state codes share one integer space and are all distinct, which lets
        /// IsProjector, IsTeacher and IsStudent decide the role from membership alone.
        /// </summary>
        public const int PROJECTOR_START_STATE = 10;
        public const int PROJECTOR_LOAD_PRESENT_STATE = 102;
        public const int PROJECTOR_LOAD_END_PRESENT_STATE = 101;
        public const int PROJECTOR_SHOW_PRESENT_STATE = 11;
        // -- state == begin show rating
        public const int PROJECTOR_SHOW_RATING_STATE = 16;
        // -- end show rating
        public const int PROJECTOR_SHOW_TEACHER_ZONES_STATE = 103;
        public const int PROJECTOR_SHOW_STICKERS_BOARD_STATE = 106;
        public const int PROJECTOR_SHOW_MESSAGES_STATE = 109;

        #endregion
        #region TEACHER_STATE

        public const int TEACHER_START_STATE = 0;
        public const int TEACHER_QUESTION_START_STATE = 1;
        public const int TEACHER_QUESTION_STATE = 2;
        public const int TEACHER_QUESTION_END_STATE = 3;
        public const int TEACHER_QUESTION_SHOW_RESULT_STATE = 32;
        public const int TEACHER_QUESTION_SHOW_RATING_STATE = 5;
        public const int TEACHER_STICKERS_BOARD_SHOW_STATE = 107;
        public const int TEACHER_MESSAGES_SHOW_STATE = 110;
        // The results screen's names for the check, results and rating steps.
        public const int testingResult = TEACHER_QUESTION_END_STATE;
        public const int drawRating = TEACHER_QUESTION_SHOW_RESULT_STATE;
        public const int testingShowResult = TEACHER_QUESTION_SHOW_RATING_STATE;

        #endregion
        #region STUDENT_STATE

        // -- state == begin show rating
        public const int STUDENT_SHOW_RATING_STATE = 26;
        // -- end show rating
        public const int STUDENT_START_STATE = 104;
        public const int STUDENT_LOAD_PRESENT_STATE = 55;

        public const int STUDENT_SHOW_TEACHER_ZONES_STATE = 105;
        public const int STUDENT_SHOW_STICKERS_BOARD_STATE = 108;
        public const int STUDENT_SHOW_MESSAGES_STATE = 111;
        public const int STUDENT_SHOW_MESSAGE_FEEDBACK_STATE = 114;
        public const int STUDENT_SHOW_STICKERS_TEST_STATE = 117;

        #endregion
        #region STATUS_STATE

        /// <summary>
        /// Start value of state; every Is* check throws while state holds it.
        /// </summary>
        public const int UNKNOWN_STATE = 1000;

        public static int state
        {
            get { return m_state; }
            set { m_state = value; }
        }

        private static int m_state = UNKNOWN_STATE;

        #endregion
        #region QUESTION_ID

        public static int questionID;
        public const int UNKNOWN_QUESTION_ID = 0;

        public const int UNKNOWN_ABORTED_QUESTION_ID = 0;
        public static int lastAbortedQuestionID;

        #endregion
        #region PRESENT_MODE

        public static string question = string.Empty;
        public static string curPresentPath = string.Empty;
        public static String currentSlidePath = string.Empty;

        private static ushort slideNumber;
        public static int errorCode;
        
        public static int errorUploadFromUrlCode = 11;
        public static int errorUploadFromDiscCode = 12;
        public const int EMPTY_PATH_ERROR = 13;


        public static string presentationName = String.Empty;
        public static string key = string.Empty;
        public static ushort slideCount;
        public static bool loadDisconnectWindowScene = false;
        public static uint totalStudentsCount = 0;

        public static int studentAnswerMode;
        public static bool multiChoiceMode;
        public static bool showPropButton;
        public static bool isSlideForAll;
        public static bool isStickersShowMode;
        public static bool isTeachersAppModalWindowDisplaying;

        /// <summary>
        /// Each size value is also the multiplier GetSlideSizeDimensions applies to 256 by 192, so
        /// preview is 256x192, small 512x384, medium 1024x768 and large 2048x1536.
        /// </summary>
        public enum SlideSize
        {
            undefined = 0,
            preview = 1,
            small = 1 << 1,
            medium = 1 << 2,
            large = 1 << 3
        }

        public struct SlideSizeDimensions
        {
            public int width;
            public int height;
        }

        /// <summary>
        /// Slide numbers are written as four base-10 digits, so paths cover 0 to 9999.
        /// </summary>
        private static readonly byte slidePathDigitAmount = 4;
        private static readonly byte slidePathNumberBase = 10;

        /// <summary>
        /// Filled by the first GetSlidePath(ushort) call and reused after that.
        /// </summary>
        private static SlideSize detectedSlideSize = SlideSize.undefined;

        #endregion
        /// <summary>
        /// Returns true only for the eight projector codes; teacher, student and other codes give
        /// false.
        /// </summary>
        public static bool IsProjector()
        {
            if ( state == UNKNOWN_STATE)
            {
                throw new Exception("Can't get IsProjector because state not initialized!");
            }

            if (state == PROJECTOR_START_STATE ||
                state == PROJECTOR_LOAD_PRESENT_STATE ||
                state == PROJECTOR_LOAD_END_PRESENT_STATE ||
                state == PROJECTOR_SHOW_PRESENT_STATE ||
                state == PROJECTOR_SHOW_RATING_STATE ||
                state == PROJECTOR_SHOW_TEACHER_ZONES_STATE ||
                state == PROJECTOR_SHOW_STICKERS_BOARD_STATE||
                state == PROJECTOR_SHOW_MESSAGES_STATE)
            {
                return true;
            }

            return false;
        }

        public static bool IsTeacher()
        {
            if ( state == UNKNOWN_STATE)
            {
                throw new Exception("Can't get IsTeacher because state not initialized!");
            }

            if (state == TEACHER_START_STATE ||
                state == TEACHER_QUESTION_START_STATE ||
                state == TEACHER_QUESTION_STATE ||
                state == TEACHER_QUESTION_END_STATE ||
                state == TEACHER_QUESTION_SHOW_RESULT_STATE ||
                state == TEACHER_QUESTION_SHOW_RATING_STATE ||
                state == TEACHER_STICKERS_BOARD_SHOW_STATE ||
                state == TEACHER_MESSAGES_SHOW_STATE)
            {
                return true;
            }

            return false;
        }

        public static bool IsStudent()
        {
            if ( state == UNKNOWN_STATE)
            {
                throw new Exception("Can't get IsStudent because state not initialized!");
            }

            if (state == STUDENT_SHOW_RATING_STATE ||
                state == STUDENT_START_STATE ||
                state == STUDENT_LOAD_PRESENT_STATE ||
                state == STUDENT_SHOW_TEACHER_ZONES_STATE ||
                state == STUDENT_SHOW_STICKERS_BOARD_STATE ||
                state == STUDENT_SHOW_MESSAGES_STATE||
                state == STUDENT_SHOW_MESSAGE_FEEDBACK_STATE ||
                state == STUDENT_SHOW_STICKERS_TEST_STATE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns the GUITexture on the named object on or off. A missing object or component is
        /// ignored, and the flag is written only when it changes.
        /// </summary>
        public static void ShowObject(String aName, bool aVisible)
        {
            GameObject buttonObj = GameObject.Find(aName);

            if (buttonObj != null)
            {
                GUITexture guiTex = buttonObj.GetComponent<GUITexture>();

                if (guiTex != null)
                {
                    if (guiTex.enabled != aVisible)
                    {
                        guiTex.enabled = aVisible;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the disconnect scene once; the flag blocks additive loading of a second copy until
        /// Reset clears it. The window shows for every outage.
        /// </summary>
        public static void ShowDisconnectWindow()
        {
            // These run before the early return, so every call still clears the login error and
            // marks the disconnect.
            Login.bLoginError = LoginError.NO_ERROR;
            common.DisconnectWindow.isDisconnected = true;

            if (loadDisconnectWindowScene == true)
            {
                return;
            }

            Application.LoadLevelAdditive("disconnectWindowScene");
            loadDisconnectWindowScene = true;
        }

        /// <summary>
        /// Detection waits for the first call so that the screen size, and the state used by the
        /// fallback, are known.
        /// </summary>
        public static string GetSlidePath(ushort slideNumber)
        {
            if (detectedSlideSize == SlideSize.undefined)
            {
                detectedSlideSize = DetectSlideSize();
            }

            return GetSlidePath(detectedSlideSize, slideNumber);
        }

        private static SlideSizeDimensions GetSlideSizeDimensions(SlideSize slideSize)
        {
            if (slideSize != SlideSize.undefined)
            {
                SlideSizeDimensions result;

                // Example: medium is 4, giving 1024 by 768.
                result.width = 256 * (byte) slideSize;
                result.height = 192 * (byte) slideSize;

                return result;
            }
            else
            {
                throw new Exception("Can't find data for specified SlideSize!");
            }
        }

        private static string GetDirNameBySlideSize(SlideSize slideSize)
        {
            switch (slideSize)
            {
                case SlideSize.preview:
                    return "preview";
                case SlideSize.small:
                    return "small";
                case SlideSize.medium:
                    return "medium";
                case SlideSize.large:
                    return "large";
                default:
                    throw new Exception("Can't find directory name for specified SlideSize!");
            }
        }

        /// <summary>
        /// Returns the digit at position index, counted from the least significant end, as (number
        /// mod 10^(index+1)) / 10^index. Example: 1234 at index 1 gives 34 / 10 = 3. Index must be
        /// below 4.
        /// </summary>
        private static byte GetDigitFromNumber(ushort number, byte index)
        {
            if (index < slidePathDigitAmount)
            {
                return (byte) ((number % 
                        (ushort) System.Math.Pow(slidePathNumberBase, index + 1)) / 
                        (ushort) System.Math.Pow(slidePathNumberBase, index));
            }

            throw new Exception("Index " + index + " is too high!");
        }

        /// <summary>
        /// Accepts only numbers below 10^4 and builds the text by prepending digits from the lowest
        /// one, so 42 becomes 0042 and 10000 throws.
        /// </summary>
        private static string SlideNumberToString(ushort number)
        {
            if (number / (ushort) System.Math.Pow(slidePathNumberBase, slidePathDigitAmount) == 0)
                // number has expected length
            {
                String result = string.Empty;

                for (byte i = 0; i < slidePathDigitAmount; i++)
                {
                    result = GetDigitFromNumber(number, i) + result;
                }

                return result;
            }
            else
            {
                throw new Exception("Slide number " + number + " is out of range!");
            }
        }

        /// <summary>
        /// Expects curPresentPath to end in a backslash, as SetPresentAndSlidePathBySlidePath keeps
        /// it. Example: with curPresentPath x\pres\, small and 7 give x\pres\small\0_0007.jpg.
        /// </summary>
        private static string GetSlidePath(SlideSize slideSize, ushort slideNumber)
        {
            return
                curPresentPath +
                GetDirNameBySlideSize(slideSize) +
                "\\" +
                "0_" +
                SlideNumberToString(slideNumber) +
                ".jpg";
        }

        /// <summary>
        /// True only when a presentation path is set, the given path equals the stored raw slide
        /// path and at least one slide exists.
        /// </summary>
        public static bool IsSetPresentAndSlidePathBySlidePath(string aSlidePath)
        {
            if ((curPresentPath != string.Empty) &&
                (currentSlidePath == aSlidePath) &&
                (slideCount > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the path as given, then collapses doubled backslashes and keeps everything up to
        /// and including the second backslash as the presentation path. Example:
        /// x\pres\small\0_0001.jpg gives x\pres\. With fewer than two backslashes the presentation
        /// path becomes empty. A null path lands in the catch, which only logs.
        /// </summary>
        public static void SetPresentAndSlidePathBySlidePath(String aSlidePath)
        {
            try
            {
                currentSlidePath = aSlidePath;

                aSlidePath = aSlidePath.Replace("\\\\", "\\");

                int pos = aSlidePath.IndexOf("\\");

                curPresentPath = aSlidePath.Substring(0, aSlidePath.IndexOf("\\", pos + 1) + 1); // + to include slash
            }
            catch
            {
                Debug.Log("url parse error");
            }
        }

        /// <summary>
        /// A size fits when the screen minus 10 is smaller than the slide in both directions.
        /// </summary>
        private static bool CheckSlideSize(SlideSize slideSize)
        {   
            // Example: a 1024 by 768 screen gives 1014 and 758, so small (512 by 384) fails and
            // medium (1024 by 768) fits.
            SlideSizeDimensions actualSlideSize = GetSlideSizeDimensions(slideSize);

            return
                common.draw.DrawSizeShared.Instance.GetScreenWidth() - 10
                    < actualSlideSize.width &&
                common.draw.DrawSizeShared.Instance.GetScreenHeight() - 10
                    < actualSlideSize.height;
        }

        /// <summary>
        /// Picks small if it fits, else medium if it fits. When neither fits, students get medium
        /// and other roles get large. IsStudent throws here if state is still unknown.
        /// </summary>
        private static SlideSize DetectSlideSize()
        {
            if(CheckSlideSize(SlideSize.small))
            {
                return SlideSize.small;
            }
            else
            {
                if (CheckSlideSize(SlideSize.medium))
                {
                    return SlideSize.medium;
                }
                else
                {
                    if(IsStudent() == true)
                    {
                        return SlideSize.medium;
                    }
                    else
                    {
                        return SlideSize.large;
                    }
                    
                }
            }
        }

        /// <summary>
        /// Always uses the preview directory, whatever size was detected.
        /// </summary>
        public static string GetPreviewPath(ushort aSlideNumber)
        {
            return GetSlidePath(SlideSize.preview, aSlideNumber);
        }

        /// <summary>
        /// Checks only that the directory name preview, compared case-insensitively, ends just
        /// before the last 11 characters. Those 11 are the length of \0_ plus four digits plus
        /// .jpg. The file name itself is not checked.
        /// </summary>
        public static bool IsPreviewPath(string path)
        {
            int filenameLength = 3 + slidePathDigitAmount + 4; // "\\0_" + digits + ".jpg"
            String directory = GetDirNameBySlideSize(SlideSize.preview);

            if (path.Length < filenameLength + directory.Length)
            {
                return false;
            }

            return (0 == String.Compare(path, 
                                        path.Length - (filenameLength + directory.Length), 
                                        directory, 
                                        0, 
                                        directory.Length, 
                                        true));
        }

        public static ushort GetSlideNumberFromPath(string path)
        {
            if (path == null)
            {
                return 0;
            }

            // IndexOf gives -1 when the marker is absent, which makes begin 2, and the test below
            // rejects that.
            int begin = path.IndexOf("\\0_") + 3;
            int end = path.LastIndexOf(".jpg");

            if (begin > 2 && end > begin) // 2 for first test means string does not contain "\\0_"
            {

                String Number = path.Substring(begin, end - begin); // 0000
               
                int index = 0;
                // Strips leading zeros but keeps at least one character, so 0000 gives 0 and 0042
                // gives 42.
                while (index < Number.Length - 1 && Number[index] == '0') // remove 0 from left, keep the last digit
                {
                    ++index;
                }

                Number = Number.Substring(index, Number.Length - index);

                // Convert.ToUInt16 throws on non-digit text or on values above 65535.
                ushort slideNumber = Convert.ToUInt16(Number);

                return slideNumber;
            }

            // A null path, a missing marker or a missing .jpg all return 0, the same as slide 0.
            return 0;
        }


        /// <summary>
        /// Returns the stored current number, zeroed by Reset; it is not read from any path.
        /// </summary>
        public static ushort GetSlideNumber()
        {
            return slideNumber;
        }

        public static void SetSlideNumber(ushort aNumber)
        {
            slideNumber = aNumber;
        }

        //!!! it need for "back" button in popup window
        public static bool bTrialOver = false;
        public static System.Action androidBackButtonPopupWndAction = null;
    }
}
