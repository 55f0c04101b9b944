using Assets.common;
using Assets.Server;
using Assets.Student;
using Assets.Teacher.scripts;
using System;
using System.Linq;
using System.IO;
#if UNITY_ANDROID || UNITY_IOS
using SmartLocalization;
#endif
using UnityEngine;
using SDKBOX.iap;

namespace AssemblyCSharp
{   
    public class TestsSession : Assets.Server.Client
    {
        const int _PORT = 80;
        const int _PORT_PROXY = 80;
        public EventHandler evOnLoginError;
        public EventHandler evOnLoginSuccess;
        public EventHandler evOnBinaryStateChanged;
        public EventHandler evOnQuestionStarted;
        public EventHandler evOnGetFile;
        public EventHandler evOnSendQueryForRating;
        public EventHandler evOnQuestionEnded;
        public EventHandler evOnFileUploaded;
        public EventHandler evOnGetRating;
        public EventHandler evOnShowSlide;       
        public EventHandler evOnShowRating;
        public EventHandler evOnGetRatingAnswer;
        public EventHandler evOnSetKey;
        public EventHandler evOnChangePointer;
        public EventHandler evOnPresentationStateChange;
        public EventHandler evOnKeyClosed;
        public EventHandler evOnTeacherSelectZones;
        public EventHandler evOnRatingPanel;
        public EventHandler evOnShowRaceStudent;
        public EventHandler evOnFileUploadedPart;
        public EventHandler evOnSlideForAll;
        public EventHandler evOnStickersBoardActivate;
        public EventHandler evOnStickersTestActivate;
        public EventHandler evOnStickersTestShowAnswers;
        public EventHandler evOnLectureIDReceived;
        public EventHandler evOnStickerEdit;
        public EventHandler evOnStickerUpdate;
        public EventHandler evOnStickerDelete;
        public EventHandler evOnSendMessageToTeacher;
        public EventHandler evOnMessagesScrolled;
        public EventHandler evOnMessageFeedbackActivate;
        public EventHandler evOnShowMessagesOnProjector;
        public EventHandler evOnShowOneMessageOnProjector;
        public EventHandler evOnEnqueueMessageNumber;

        const int _OPERATION_CLEAR         = 0;
        const int _OPERATION_ADD           = 1;
		
		public const int  PROTOCOL_VERSION = 1;
		// login types
		public const int TYPE_TEACHER = 1;
		public const int TYPE_STUDENT = 2;
		public const int TYPE_PROJECTER = 3;
		public const int TYPE_UPLOADER = 4;
        public const int TYPE_RESET = 5;

        public const int SIGNATURE = 38739;

		// out packet types
		public const int OUT_HANDSHAKE                      = 254;
		public const int OUT_SEND_NAME                      = 1;
		public const int OUT_GET_KEY                        = 2;
		public const int OUT_UPLOAD_FILE                    = 3;
		public const int OUT_BINARY_STATE_CHANGED           = 4;
		public const int OUT_QUESTION_STARTED               = 5;
		public const int OUT_QUESTION_ENDED                 = 6;
		public const int OUT_GET_FILE                       = 7;
        public const int OUT_UPLOAD_FILE_BY_URL             = 8;
		public const int OUT_SHOW_SLIDE                     = 9;
        public const int OUT_SHOW_RATING                    = 10;
        public const int OUT_GET_RATING                     = 11;
        public const int OUT_GET_RATING_ANSWER              = 12;
        public const int OUT_CHANGE_POINTER                 = 13;
        public const int OUT_GET_PRESENTATION_STATE         = 14;
        public const int OUT_SET_PRESENTATION_STATE         = 15;
        public const int OUT_LECTION_CLOSED                 = 16;
        public const int OUT_SELECTED_TEACHER_ZONES         = 17;
        public const int OUT_RATING_PANEL                   = 18;
        public const int OUT_GET_TRIAL_TIME                 = 19;
        public const int OUT_FULL_STATE_RESTORED            = 20;
        public const int OUT_QUESTION_ABORTED               = 21;
        public const int OUT_LAST_ABORTED_QUESTION          = 22;
        public const int OUT_CONFIRM_UPLOAD_FILE            = 23;
        public const int OUT_SHOW_RACE_STUDENT              = 24;
        public const int OUT_UPLOAD_FILE_PART               = 25;        
        public const int OUT_LISTENERS_PRELOAD_SLIDE        = 26;
        public const int OUT_DEVICE_TYPE                    = 27;
        public const int OUT_USERS_IN_LECTURE               = 28;
        public const int OUT_SLIDE_FOR_ALL                  = 29;
        public const int OUT_STICKERS_BOARD_STARTED         = 30;
        public const int OUT_STICKER_UPDATE                 = 31;
        public const int OUT_STICKER_DELETE                 = 32;
        public const int OUT_STICKER_EDIT                   = 33;
        public const int OUT_SEND_MESSAGE_TO_TEACHER        = 34;
        public const int OUT_SHOW_MESSAGES_ON_PROJECTOR     = 35;
        public const int IN_MESSAGE_FEEDBACK_STARTED        = 36;
        public const int OUT_ENQUEUE_MESSAGE_NUMBER         = 39;
        public const int OUT_EMAIL_TO_TEACHER               = 40;
        public const int OUT_STICKER_TEST_STARTED           = 41;
        public const int OUT_STICKER_TEST_SHOW_ANSWERS      = 42;
        public const int IN_LECTURE_ID = 43;
        // in packet types
        public const int IN_CONNECT_STATUS               = 0;
		public const int IN_PACKET_RECEIVED              = 1;
		public const int IN_SET_KEY                      = 2;
		public const int IN_FILE_UPLOADED                = 3;
		public const int IN_BINARY_STATE_CHANGED         = 4;
		public const int IN_QUESTION_STARTED             = 5;
		public const int IN_QUESTION_ENDED               = 6;
		public const int IN_GET_FILE                     = 7;
		public const int IN_SHOW_SLIDE                   = 9;
        public const int IN_SHOW_RATING                  = 10;
        public const int IN_GET_RATING                   = 11;
        public const int IN_GET_RATING_ANSWER            = 12;
        public const int IN_CHANGE_POINTER               = 13;
        public const int IN_GET_PRESENTATION_STATE       = 14;
        public const int IN_LECTION_CLOSED               = 16;
        public const int IN_SELECTED_TEACHER_ZONES       = 17;
        public const int IN_RATING_PANEL                 = 18;
        public const int IN_GET_TRIAL_TIME               = 19;
        public const int IN_FULL_STATE_RESTORED          = 20;
        public const int IN_LAST_ABORTED_QUESTION        = 22;
        public const int IN_SHOW_RACE_STUDENT            = 24;
        public const int IN_FILE_UPLOADED_PART           = 25;
        public const int IN_LISTENERS_PRELOAD_SLIDE      = 26;
        public const int IN_DEVICE_TYPE                  = 27;
        public const int IN_USERS_IN_LECTURE             = 28;
        public const int IN_SLIDE_FOR_ALL                = 29;
        public const int IN_SCROLLED_MESSAGES_VALUE      = 37;
        public const int IN_SHOW_ONE_MESSAGE_ON_PROJECTOR = 38;
        public const int IN_ENQUEUE_MESSAGE_NUMBER      = 39;
        public const int IN_EMAIL_TO_TEACHER            = 40;
        public const int IN_MESSAGE_COUNT = 43;
        public const int IN_STICKERS_BOARD_STARTED = 30;
        public const int IN_STICKER_DELETE = 32;
        public const int IN_STICKER_EDIT = 33;
        public const int IN_STICKER_UPDATE = 31;
        public const int IN_STICKER_TEST_STARTED = 41;
        public const int IN_STICKER_TEST_SHOW_ANSWERS = 42;
        public const int IN_SEND_MESSAGE_TO_TEACHER = 34;
        public const int IN_SHOW_MESSAGES_ON_PROJECTOR = 35;
        public const int OUT_MESSAGE_FEEDBACK_STARTED = 36;
        public const int OUT_SCROLLED_MESSAGES_VALUE = 37;
        public const int OUT_SHOW_ONE_MESSAGE_ON_PROJECTOR = 38;
        public const int OUT_LECTURE_ID        = 43;

        public const int RECEIVER_PROJECTOR = 1;
        public const int RECEIVER_TEACHER = 2;
        public const int RECEIVER_PROJECTOR_AND_TEACHER = 3;

        // Special binary proto messages
        const byte _TERMINATE_LOAD_PRESENTATION = 11;

        public TestsSession(UInt16 lastPacketId)
        {
            Assets.Server.Client.MessageHandler[] aInMessageHandlers = new Assets.Server.Client.MessageHandler[44];
			aInMessageHandlers[IN_PACKET_RECEIVED      ] = OnPacketReceived	        ;
			aInMessageHandlers[IN_CONNECT_STATUS       ] = OnConnectStatusChangedHandler;
			aInMessageHandlers[IN_SET_KEY              ] = OnSetKey                     ;
			aInMessageHandlers[IN_FILE_UPLOADED        ] = OnFileUploaded               ;
			aInMessageHandlers[IN_BINARY_STATE_CHANGED ] = OnBinaryStateChanged         ;
			aInMessageHandlers[IN_QUESTION_STARTED     ] = OnQuestionStarted            ;
			aInMessageHandlers[IN_QUESTION_ENDED       ] = OnQuestionEnded              ;
			aInMessageHandlers[IN_GET_FILE             ] = OnGetFile                    ;
			aInMessageHandlers[IN_SHOW_SLIDE           ] = OnShowSlide                  ;
            aInMessageHandlers[IN_SHOW_RATING          ] = OnShowRating                 ;
            aInMessageHandlers[IN_GET_RATING           ] = OnGetRating                  ;
            aInMessageHandlers[IN_GET_RATING_ANSWER    ] = OnGetRatingAnswer            ;
            aInMessageHandlers[IN_CHANGE_POINTER       ] = OnChangePointer              ;
            aInMessageHandlers[IN_GET_PRESENTATION_STATE] = OnGetPresentationState      ;
            aInMessageHandlers[IN_LECTION_CLOSED       ] = OnLectionClosed              ;
            aInMessageHandlers[IN_SELECTED_TEACHER_ZONES] = OnTeacherSelectZones                 ;
            aInMessageHandlers[IN_RATING_PANEL]          = OnRatingPanel                        ;
            aInMessageHandlers[IN_GET_TRIAL_TIME]        = OnGetTrialTime                       ;
            aInMessageHandlers[IN_FULL_STATE_RESTORED] = OnFullStateRestored;
            aInMessageHandlers[IN_LAST_ABORTED_QUESTION] = OnLastAbortedQuestion;
            aInMessageHandlers[IN_SHOW_RACE_STUDENT    ] = OnShowRaceStudent                  ;
            aInMessageHandlers[IN_FILE_UPLOADED_PART   ] = OnFileUploadedPart;
            aInMessageHandlers[IN_LISTENERS_PRELOAD_SLIDE] = OnNeedPreloadFile             ;
            aInMessageHandlers[IN_USERS_IN_LECTURE     ] = OnUserCntInLecture	;
            aInMessageHandlers[IN_SLIDE_FOR_ALL        ] = OnSlideForAll    ;
            aInMessageHandlers[IN_STICKERS_BOARD_STARTED] = OnStickersBoardActivate;
            aInMessageHandlers[IN_STICKER_TEST_STARTED] = OnStickerTestActivate;
            aInMessageHandlers[IN_STICKER_TEST_SHOW_ANSWERS] = OnStickersTestShowAnswers;
            aInMessageHandlers[IN_LECTURE_ID]=OnLectureIDReceived;
            aInMessageHandlers[IN_STICKER_DELETE] = OnStickerDelete;
            aInMessageHandlers[IN_STICKER_EDIT] = OnStickerEdit;
            aInMessageHandlers[IN_STICKER_UPDATE] = OnStickerUpdate;
            aInMessageHandlers[IN_SEND_MESSAGE_TO_TEACHER] = OnSendMessageToTeacher;
            aInMessageHandlers[IN_MESSAGE_FEEDBACK_STARTED] = OnMessageFeedbackActivate;
            aInMessageHandlers[IN_SHOW_MESSAGES_ON_PROJECTOR] = OnShowMessagesOnProjector;
            aInMessageHandlers[IN_SCROLLED_MESSAGES_VALUE] = OnMessagesScroll;
            aInMessageHandlers[IN_SHOW_ONE_MESSAGE_ON_PROJECTOR] = OnShowOneMessageOnProjector;
            aInMessageHandlers[IN_ENQUEUE_MESSAGE_NUMBER] = OnEnqueueMessageNumber;
            SetInMessageHandlers(aInMessageHandlers, null);
            _loginErrorCode = LoginError.NO_ERROR;
            _name = "";
			SetNextPacketId(lastPacketId);
            MessagesQueue.GetInstance();
            _uuid = GetUUID();
            _deviceIdString = SystemInfo.deviceUniqueIdentifier;
        }

        int _loginErrorCode;
        String _name;

        public static void SetIp(string ip)
        {
            _ip = ip;
        }

        public void Start()
        {
            // The proxy is used once the proxy form has logged in (ProxyConnectController sets it).
            int isProxyUse = GlobalManager.isProxyEnabled ? 1 : 0;
            if (!_ip.Equals(""))
            {
                if (isProxyUse == 1)
                {
                    ConnectThrowProxy(_ip, _PORT_PROXY);
                }
                else
                {   
                    Connect(_ip, _PORT);
                }
            }
            else
            {
                Debug.Log("Start with empty IP");
            }
        }

        static string _ip = "";

        protected void OnPacketReceived(byte[] aData, int aDataOffset, int aDataSize)
        {
        }

        protected void OnSetKey(byte[] aData, int aDataOffset, int aDataSize)
        {
            SetKeyIn pRec = new SetKeyIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnSetKey analize false");
                return;
            }
            if (evOnSetKey != null) evOnSetKey(pRec, null); //Запускается функция на которую подписались
        }


        protected void OnFileUploaded(byte[] aData, int aDataOffset, int aDataSize)
        {
            FileUploadedIn pRec = new FileUploadedIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnFileUploaded analize false");
                return;
            }
            Debug.Log("File uploaded with error code  = " + pRec.GetErrorCode());
            Debug.Log("File uploaded to path " + pRec.GetPath());


            if ((pRec.GetErrorCode() != 0) && (pRec.PresentationID == PresentationIdGenerator.Instance.GetCurrentPresentationID()))
                presentation.errorCode = pRec.GetErrorCode();
            if (evOnFileUploaded != null) {
                Debug.Log("File uploaded evOnFileUploaded"); 
                evOnFileUploaded(pRec, null);
            } //Запускается функция на которую подписались
        }

        protected void OnNeedPreloadFile(byte[] aData, int aDataOffset, int aDataSize)
        {
            PreloadSlideIn pRec = new PreloadSlideIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnNeedPreloadFile analize false");
                return;
            }
            PreloadSlideHandler.Instance.OnPreloadSlide(pRec);
        }

        protected void OnUserCntInLecture(byte[] aData, int aDataOffset, int aDataSize)
        {
            UsersCountInLectureOut pRec = new UsersCountInLectureOut(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnUserCntInLecture analize false");
                return;
            }
            presentation.totalStudentsCount = pRec.StudentCount;
        }
        protected void OnFileUploadedPart(byte[] aData, int aDataOffset, int aDataSize)
        {
            FileUploadedPartIn pRec = new FileUploadedPartIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnFileUploaded analize false");
                return;
            }
            if ((pRec.GetErrorCode()!=0) && (pRec.PresentationID == PresentationIdGenerator.Instance.GetCurrentPresentationID()))
                presentation.errorCode = pRec.GetErrorCode();
            if (evOnFileUploadedPart != null) evOnFileUploadedPart(pRec, null); //Запускается функция на которую подписались

        }

        protected void OnGetRating(byte[] aData, int aDataOffset, int aDataSize)
        {
            GetRatingIn pRec = new GetRatingIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnGetRating analize false");
                return;
            }
            if (evOnGetRating != null) evOnGetRating(pRec, null); //Запускается функция на которую подписались
            Debug.Log("OnGetRating " + pRec.GetName());
        }

        protected void OnGetRatingAnswer(byte[] aData, int aDataOffset, int aDataSize)
        {
            GetRatingAnswerIn pRec = new GetRatingAnswerIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnGetRatingAnswer analize false");
                return;
            }
            if (evOnGetRatingAnswer != null) evOnGetRatingAnswer(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnBinaryStateChanged(byte[] aData, int aDataOffset, int aDataSize)
        {
            BinaryStateChangedIn pRec = new BinaryStateChangedIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnBinaryStateChanged analize false");
                return;
            }
            if (evOnBinaryStateChanged != null) evOnBinaryStateChanged(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnQuestionStarted(byte[] aData, int aDataOffset, int aDataSize)
        {
            QuestionStartedIn pRec = new QuestionStartedIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnQuestionStarted analize false");
                return;
            }
            presentation.questionID = pRec.GetQuestionID();
            if (evOnQuestionStarted != null) evOnQuestionStarted(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnQuestionEnded(byte[] aData, int aDataOffset, int aDataSize)
        {
            QuestionEndedIn pRec = new QuestionEndedIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnQuestionEnded analize false");
                return;
            }
            if (evOnQuestionEnded != null) evOnQuestionEnded(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnSlideForAll(byte[] aData, int aDataOffset, int aDataSize)
        {
            SlideForAllIn pRec = new SlideForAllIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("SlideForAll analize false");
                return;
            }
            presentation.isSlideForAll = pRec.Is_SlideForAll();
            if (evOnSlideForAll != null) evOnSlideForAll(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnGetFile(byte[] aData, int aDataOffset, int aDataSize)
        {
            GetFileIn pRec = new GetFileIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("GetFileIn dont analize");
                return;
            }
        
            if (evOnGetFile != null) evOnGetFile(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnGetTrialTime(byte[] aData, int aDataOffset, int aDataSize)
        {
            GetTrialTimeIn pRec = new GetTrialTimeIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("GetTrialTimeIn dont analize");
                return;
            }
            int remainingTimeInHours = pRec.GetRemainingHoursCount();
            int trialTotalTimeInHours = pRec.GetTrialDaysLength()*24;
            TariffManager.Instance.SetTrialTime(remainingTimeInHours, trialTotalTimeInHours);
        }        

        protected void OnShowSlide(byte[] aData, int aDataOffset, int aDataSize)
        {
            ShowSlideIn pRec = new ShowSlideIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("ShowSlideIn dont analize");
                return;
            }
            Debug.Log("OnShowSlide got packet");
            if (presentation.IsSetPresentAndSlidePathBySlidePath(pRec.GetFileName()))   //Если файл уже загружен - перенаправляем на слайд
            {
                Debug.Log("OnShowSlide nullified packet");
                pRec = null;
            }
            else
            {
                Debug.Log("OnShowSlide 2 = " + pRec.CountSlides);
                presentation.SetPresentAndSlidePathBySlidePath(pRec.GetFileName());
                presentation.presentationName = pRec.GetPresentationName();
                presentation.slideCount = (ushort)pRec.CountSlides;
            }
           
            if (evOnShowSlide != null) 
            {
                Debug.Log("OnShowSlide 3");
                evOnShowSlide(pRec, null); //Запускается функция на которую подписались
            }
        }

        protected void OnGetPresentationState(byte[] aData, int aDataOffset, int aDataSize)
        {
            PresentationStateIn pRec = new PresentationStateIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {               
                return;
            }
            
            if (evOnPresentationStateChange != null) evOnPresentationStateChange(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnChangePointer(byte[] aData, int aDataOffset, int aDataSize)
        {
            ChangePointerIn pRec = new ChangePointerIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnChangePointer analise false");
                return;
            }
            if (evOnChangePointer != null)
            {               
                evOnChangePointer(pRec, null); //Запускается функция на которую подписались
            }
        }

        protected void OnStickersBoardActivate(byte[] aData, int aDataOffset, int aDataSize)
        {
            StickersBoardActivateIn pRec = new StickersBoardActivateIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnStickersBoardActivate analize false");
                return;
            }
            if (evOnStickersBoardActivate != null) evOnStickersBoardActivate(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnStickerTestActivate(byte[] aData, int aDataOffset, int aDataSize)
        {
            StickersTestActivateIn pRec = new StickersTestActivateIn(aData, aDataOffset, aDataSize);
            Debug.Log("stickerTestReceived");
            if (!pRec.Analyse())
            {
                Debug.Log("OnStickersTestActivate analize false");
                return;
            }
            if (evOnStickersTestActivate != null) evOnStickersTestActivate(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnStickersTestShowAnswers(byte[] aData, int aDataOffset, int aDataSize)
        {
            StickersTestShowAnswersIn pRec = new StickersTestShowAnswersIn(aData, aDataOffset, aDataSize);
            
            if (!pRec.Analyse())
            {
                Debug.Log("OnStickerTestShowAnswers analize false");
                return;
            }
            if (evOnStickersTestShowAnswers != null) evOnStickersTestShowAnswers(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnLectureIDReceived(byte[] aData, int aDataOffset, int aDataSize)
        {
            LectureIDIn pRec = new LectureIDIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnLectureIDReceived analize false");
                return;
            }
            if (evOnLectureIDReceived != null) evOnLectureIDReceived(pRec, null); //Запускается функция на которую подписались
            //Saving it
            QuizKeeper.Instance.SetThisLectureID(pRec.GetLectureID());
            QuizKeeper.Instance.SetThisLectureStartTime(pRec.GetLectureStartTime());
            if(pRec.GetIfSavedFlag())
            {
                QuizKeeper.Instance.ImportStringQuizInfo(pRec.GetSerializedLecturesList()); 
            }
            else
            {
                QuizKeeper.Instance.ImportStringQuizInfo("");
            }
            QuizKeeper.Instance.ReverseQuizInfoList();
        }

        protected void OnStickerUpdate(byte[] aData, int aDataOffset, int aDataSize)
        {
            StickerIn pRec = new StickerIn(aData, aDataOffset, aDataSize);           
            if (!pRec.Analyse())
            {
                Debug.Log("OnStickerUpdateOrCreate analize false");
                return;
            }
            if (evOnStickerUpdate != null) evOnStickerUpdate(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnStickerDelete(byte[] aData, int aDataOffset, int aDataSize)
        {
            StickerDeleteIn pRec = new StickerDeleteIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnStickerDelete analize false");
                return;
            }
            if (evOnStickerDelete != null) evOnStickerDelete(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnStickerEdit(byte[] aData, int aDataOffset, int aDataSize)
        {
            StickerEditIn pRec = new StickerEditIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnStickerEdit analize false");
                return;
            }
            if (evOnStickerEdit != null) evOnStickerEdit(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnMessageFeedbackActivate(byte[] aData, int aDataOffset, int aDataSize)
        {
            MessageActivateIn pRec = new MessageActivateIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("MessageActivate analyse false");
                return;
            }
            if (evOnMessageFeedbackActivate != null) evOnMessageFeedbackActivate(pRec, null);
        }

        protected void OnShowMessagesOnProjector(byte[] aData, int aDataOffset, int aDataSize)
        {

            MessageActivateIn pRec = new MessageActivateIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("MessageActivate analyse false");
                return;
            }
            if (evOnShowMessagesOnProjector != null) evOnShowMessagesOnProjector(pRec, null); 

        }

        protected void OnShowOneMessageOnProjector(byte[] aData, int aDataOffset, int aDataSize)
        {

            OneMessageOnProjectorIn pRec = new OneMessageOnProjectorIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("MessageActivate analyse false");
                return;
            }
            if (evOnShowOneMessageOnProjector != null) evOnShowOneMessageOnProjector(pRec, null); 

        }

        protected void OnEnqueueMessageNumber(byte[] aData, int aDataOffset, int aDataSize)
        {
            MessageChangeIn pRec = new MessageChangeIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("MessageChangeIn analyse false");
                return;
            }
            if (evOnEnqueueMessageNumber != null) evOnEnqueueMessageNumber(pRec, null);
        }


        protected void OnSendMessageToTeacher(byte[] aData, int aDataOffset, int aDataSize)
        {
            MessageToTeacherIn pRec = new MessageToTeacherIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("MessageToTeacherIn analize false");
                return;
            }
            if (evOnSendMessageToTeacher != null) evOnSendMessageToTeacher(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnLastAbortedQuestion(byte[] aData, int aDataOffset, int aDataSize)
        {
            FullStateRestoredIn pRec = new FullStateRestoredIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("OnLastAbortedQuestion analise false");
                return;
            }
            if (!GlobalManager.FirstAbortedQuestionReceived)
            {
                presentation.lastAbortedQuestionID = pRec.GetLastAbortedQuestionID();
            }
            GlobalManager.FirstAbortedQuestionReceived = true;
        }

        protected void OnFullStateRestored(byte[] aData, int aDataOffset, int aDataSize)
        {
            Debug.Log("OnFullStateRestored");
        }

        protected void OnShowRating(byte[] aData, int aDataOffset, int aDataSize)
        {
            ShowRatingIn pRec = new ShowRatingIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                return;
            }
            Debug.Log("OnShowRating " + pRec.GetSize());
            if (evOnShowRating != null) evOnShowRating(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnRatingPanel(byte[] aData, int aDataOffset, int aDataSize)
        {
            RatingPanelIn pRec = new RatingPanelIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                return;
            }
            Debug.Log("OnRatingPanel " + pRec.GetPanelNum());
            if (evOnRatingPanel != null) evOnRatingPanel(pRec, null); //Запускается функция на которую подписались
        }

        public void OnShowRaceStudent(byte[] aData, int aDataOffset, int aDataSize)
        {
            ShowRaceStudentIn pRec = new ShowRaceStudentIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                return;
            }
            Debug.Log("OnShowRaceStudent " + pRec.GetStudentName());
            if (evOnShowRaceStudent != null) evOnShowRaceStudent(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnLectionClosed(byte[] aData, int aDataOffset, int aDataSize)
        {
            if (evOnKeyClosed != null) evOnKeyClosed(null, null); //Запускается функция на которую подписались
        }


        protected void OnTeacherSelectZones(byte[] aData, int aDataOffset, int aDataSize)
        {   
            TeacherSelectedZonesIn pRec = new TeacherSelectedZonesIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                return;
            }
            if (evOnTeacherSelectZones != null) evOnTeacherSelectZones(pRec, null); //Запускается функция на которую подписались
        }

        protected void OnConnectStatusChangedHandler(byte[] aData, int aDataOffset, int aDataSize)
        {            
            if (aDataSize > 0)
            {
                if (aData[aDataOffset] != 0)
                {
                    _loginErrorCode = (int)(aData[aDataOffset]);
                    if (_loginErrorCode == LoginError.TRIAL_IS_OVER)
                    {
                        if (!TariffManager.Instance.wasSomeResponse)
                        {
                            Debug.Log("LoginError: Store is not answer");
                            _loginErrorCode = LoginError.STORE_NOT_ANSWER;
                        }
                        else
                        {
                            Debug.Log("LoginError: Trial is over");
                            _loginErrorCode = LoginError.TRIAL_IS_OVER;
                        }
                    }
                    Debug.Log("Login error: " + _loginErrorCode);
                    DisConnectWithFutureReconnect(); //Иначе неизвестное зацикливание на сервере

                    if (evOnLoginError != null) evOnLoginError(null, null); //Запускается функция на которую подписались
                }
                else
                {
                    _loginErrorCode = LoginError.NO_ERROR;
                    if (evOnLoginSuccess != null)
                    {
                        Assets.Server.MessagesQueue.GetInstance().ResendAllMessages(this);
                        evOnLoginSuccess(null, null); //Запускается функция на которую подписались
                    }
                }
            }
            Debug.Log("OnConnectStatusChangedHandler end");
        }

        public void SendEnqueueMessageNumber(int enqueueMessageNumber)
        {
            DataBuffer aData = new DataBuffer();
            aData.Add(enqueueMessageNumber);
            SendData(OUT_ENQUEUE_MESSAGE_NUMBER, aData, true);
        }

        protected void OnMessagesScroll(byte[] aData, int aDataOffset, int aDataSize)
        {
            MessagesScrollIn pRec = new MessagesScrollIn(aData, aDataOffset, aDataSize);
            if (!pRec.Analyse())
            {
                Debug.Log("MessageScroll analyse false");
                return;
            }
            if (evOnMessagesScrolled != null) evOnMessagesScrolled(pRec, null);
        }

        public void SendScrollValue(float scrolledValue)
        {
            DataBuffer aData = new DataBuffer();
            aData.Add(scrolledValue);
            SendData(OUT_SCROLLED_MESSAGES_VALUE, aData, true);
        }

        public int GetLoginErrorCode()
        {
            return _loginErrorCode;
        }
        public void LoginAsUploader()
        {
            Login(TYPE_UPLOADER, 0, -1);
        }
        public void LoginAsTeacher(int code,int tariffIndex)
        {
            Login(TYPE_TEACHER, code,tariffIndex);
            SendGetTrialTime();
            if (code == 0)
            {
                SendQueryForKey(false);
            }
        }

        public void LoginAsStudent(int code, string name)
        {
            Login(TYPE_STUDENT, code, -1);
            SendName(name, false);
        }

        public void LoginAsProjecter(int oldKey)
        {
            Login(TYPE_PROJECTER, oldKey, -1);
            if (oldKey == 0)
            {
                SendQueryForKey(false);
            }

        }

        readonly String       _deviceIdString;
        readonly byte[]       _uuid;

        private byte[] GetUUID()
        {
            byte[] uuid = new byte[100];
            for (int i = 0; i < 100; i++)
            {
                uuid[i] = 0;
            }
            int length = SystemInfo.deviceUniqueIdentifier.Length;
            if (length > 100)
            {
                length = 100;
                Debug.Log("[GLOBAL ERROR] deviceUniqueIdentifier has too big length");
            }

            Debug.Log("SystemInfo.deviceUniqueIdentifier = " + SystemInfo.deviceUniqueIdentifier + " len = " + length.ToString());
            for (int i = 0; i < length; i++)
            {
                uuid[i] = (byte)SystemInfo.deviceUniqueIdentifier[i];
            };

            return uuid;
        }

        public int GetVerifyCode(int code,int tariffIndex)
        {
           string name_str = _deviceIdString + code + _deviceIdString + tariffIndex;
            string str = name_str;
            return str.Aggregate(-100, (current, t) => current + (byte)t);
        }

        public void Login(int type, int code, int tariffIndex)
        {
            _loginErrorCode = LoginError.NO_ERROR;
            DataBuffer data = new DataBuffer(16 + _uuid.Length);
            data.Add(SIGNATURE); 					// byte[4]
            data.Add(type); 	  					// byte[4]
			data.Add(code);
			data.Add(PROTOCOL_VERSION); 			// byte[4]
			data.AddArray(_uuid);					// byte[_uuid.Length]
            data.Add(tariffIndex);					// byte[4]
            data.Add(GetVerifyCode(code,tariffIndex));					// byte[4]
			SendData(OUT_HANDSHAKE, data, false);
            Debug.Log("try to login code = " + code);
        }


        private void SendName(String name, bool isNeedAnswer)
        {
            _name = name;
            DataBuffer data = new DataBuffer(100);
            data.AddUnicode(name);
            SendData(OUT_SEND_NAME, data, isNeedAnswer);
            Debug.Log("try to send name");
        }

        private void SendQueryForKey(bool isNeedAnswer)
        {
            DataBuffer data = new DataBuffer(4);
            data.Add(0);
            SendData(OUT_GET_KEY, data, isNeedAnswer);
            Debug.Log("try to get key");
        }

        public void UploadFile(String fileName, String saveFileName, byte[] aData, int pos, uint aFileLength)
        {
            String presID = PresentationIdGenerator.Instance.GetCurrentPresentationID();

            DataBuffer data = new DataBuffer(aData.Length + 200);
            data.AddUnicode(presID);
            data.AddUnicode(fileName);
            data.AddUnicode(saveFileName);
            data.Add(pos);
            data.Add(aFileLength);

            data.AddLargeArray(aData, 0, (uint)aData.Length);  // bool size                    
            SendData(OUT_UPLOAD_FILE_PART, data, true);
        }

        public bool UploadFile(String fileName)
        {
            FileStream fStream;
            try
            {
                fStream = File.Open(fileName, FileMode.Open, FileAccess.Read);
            }
            catch (Exception error)
            {
                Debug.Log("UploadFile eror exc = " + error);
                return false;
            }

            BinaryReader reader = new BinaryReader(fStream);
            byte[] aData = reader.ReadBytes((int)fStream.Length);

            DataBuffer data = new DataBuffer((int)fStream.Length + 200);

            String presID = PresentationIdGenerator.Instance.GetCurrentPresentationID(); 
            data.AddUnicode(presID);
            data.AddUnicode(fileName);
            data.AddLargeArray(aData, 0, (uint)fStream.Length);  // bool size                    
            SendData(OUT_UPLOAD_FILE, data, true);       
            Debug.Log("try to upload file");

            fStream.Close();
            return true;
        }

        public void UploadFileByUrl(String url)
        {
            DataBuffer data = new DataBuffer(url.Length + 10);

            String presID = PresentationIdGenerator.Instance.GetCurrentPresentationID(); 
            data.AddUnicode(presID);
            data.AddUnicode(url);
            SendData(OUT_UPLOAD_FILE_BY_URL, data, true);
            Debug.Log("try to upload file");
        }

        public void SendTecherSelectedZonesBinaryState(byte[] binaryData, uint aBufferSize)
        {
            DataBuffer data = new DataBuffer();          
            data.AddLargeArray(binaryData, 0, aBufferSize);  // bool size                    
            SendData(OUT_SELECTED_TEACHER_ZONES, data, true);
        }

        public void SendBinaryStateOperation(byte[] binaryData, uint aBufferSize, bool isClear, string internalName, int receiverType)
        {           
            DataBuffer data = new DataBuffer((int)aBufferSize + 200);
            data.AddUnicode(_name);
            data.AddUnicode(internalName);
            data.Add(receiverType);
            int operation = isClear ? _OPERATION_CLEAR : _OPERATION_ADD;
            data.Add(operation);
            data.AddLargeArray(binaryData, 0, aBufferSize);  // bool size                    
            SendData(OUT_BINARY_STATE_CHANGED, data, true);            
        }

        public void SendStartQuestion(String url, String question, int questionId, int timeout, bool isShowOnProjector)
        {
            DataBuffer data = new DataBuffer(200);
            data.AddUnicode(url);
            data.AddUnicode(question);
            data.Add(questionId);
            data.Add(timeout);
            data.Add(isShowOnProjector ? 1 : 0);
            SendData(OUT_QUESTION_STARTED, data, true);
        }

        public void SendStartQuestion(String url, String question, int questionId, int timeout, bool isShowOnProjector, int studentAnswerMode)
        {
            DataBuffer data = new DataBuffer(200);
            data.AddUnicode(url);
            data.AddUnicode(question);
            data.Add(questionId);
            data.Add(timeout);
            data.Add(isShowOnProjector ? 1 : 0);
            data.Add(studentAnswerMode);
            SendData(OUT_QUESTION_STARTED, data, true);
        }

        public void SendStickerTestStart(int questionId)
        {
            DataBuffer data = new DataBuffer(4);
            data.Add(questionId);
            SendData(OUT_STICKER_TEST_STARTED, data, true);
        }

        public void SendStickerTestShowAnswers(bool needToShowAnswers)
        {
            DataBuffer data = new DataBuffer(1);
            data.Add(needToShowAnswers);
            SendData(OUT_STICKER_TEST_SHOW_ANSWERS, data, true);
        }

        public void SendAbortQuestion(int questionId)
        {
            DataBuffer data = new DataBuffer(4);
            data.Add(questionId);
            SendData(OUT_QUESTION_ABORTED, data, true);
        }

        public void SendConfirmUploadFile(String aPath)
        {
            DataBuffer data = new DataBuffer();
            data.AddUnicode(aPath);
            SendData(OUT_CONFIRM_UPLOAD_FILE, data, true);
        }
     

        public void SendEndQuestion(int questionId)
        {
            DataBuffer data = new DataBuffer(4);
            data.Add(questionId);
            SendData(OUT_QUESTION_ENDED, data, true);
        }

        public void SendFileQuery(String fileName)
        {
            Debug.Log("SendFileQuery fileName=="+fileName);
            DataBuffer data = new DataBuffer(200);
            data.AddUnicode(fileName);
            SendData(OUT_GET_FILE, data, true);
            Debug.Log("try to send query for file");
        }

        public void SendShowSlide(String aPath, String aFileName, bool isDemoPpt, String aLocalization)
        {            
            DataBuffer data = new DataBuffer();
			data.Add(true);
            data.AddUnicode(aFileName);
            data.AddUnicode(aPath);
            data.Add(isDemoPpt);
            data.AddUnicode(aLocalization);
            SendData(OUT_SHOW_SLIDE, data, true);
            Debug.Log("try to send show slide with path");
        }

        public void SendShowSlide(String fileName)
        {
            presentation.SetSlideNumber(presentation.GetSlideNumberFromPath(fileName));
            DataBuffer data = new DataBuffer(200);
            data.Add(false);
            data.AddUnicode(fileName);
            SendData(OUT_SHOW_SLIDE, data, true);
            Debug.Log("try to send show slide");
        }

        public void SendSlideForAll(bool isSlideForAll)
        {
            DataBuffer data = new DataBuffer(1);
            data.Add(isSlideForAll);
            SendData(OUT_SLIDE_FOR_ALL, data, true);
        }

        public void SendSlideForAll(bool isSlideForAll, int idSlide)
        {
            DataBuffer data = new DataBuffer();
            data.Add(isSlideForAll);
            data.Add(idSlide);
            SendData(OUT_SLIDE_FOR_ALL, data, true);
            Debug.Log("try to send slide For All");
        }

        public void SendGetTrialTime()
        {
            DataBuffer data = new DataBuffer(200);
            SendData(OUT_GET_TRIAL_TIME, data, true);
            Debug.Log("try to send get trial time");
        }

        public void SendShowRating(byte[] ratingData, int questionId)
        {
            DataBuffer data = new DataBuffer(ratingData.Length + 10);
            data.Add(questionId);
            data.AddLargeArray(ratingData, 0, (uint)ratingData.Length);
            SendData(OUT_SHOW_RATING, data, true);
            Debug.Log("try to send rating for projector to the server");
        }

        public void SendQueryForRating()
        {
            DataBuffer data = new DataBuffer(_name.Length + 10);
            data.AddUnicode(_name);
            SendData(OUT_GET_RATING, data, true);
            Debug.Log("try to send get rating query");
            if (evOnSendQueryForRating != null)
            {
                evOnSendQueryForRating(null, null);
            }
        }

        public void SendRatingAnswer(String name, byte[] ratingData)
        {
            DataBuffer data = new DataBuffer(_name.Length + ratingData.Length + 10);
            data.AddUnicode(name);
            data.AddLargeArray(ratingData, 0, (uint)ratingData.Length);
            SendData(OUT_GET_RATING_ANSWER, data, true);
            Debug.Log("try to send rating answer");
        }
        public void SendChangePointer(bool isVisible, float x, float y)
        {
            DataBuffer data = new DataBuffer(4 * 3);
            data.Add (isVisible);
            data.Add(x);
            data.Add(y);
            SendData(OUT_CHANGE_POINTER, data, true);
        }

        public void SendQueryForPresentationState()
        {
            DataBuffer data = new DataBuffer();
            SendData(OUT_GET_PRESENTATION_STATE, data, true);
        }

        public void SendTerminateLoadPresentation()
        {
            DataBuffer data = new DataBuffer();
            String presID = PresentationIdGenerator.Instance.GetCurrentPresentationID(); 
            data.Add(_TERMINATE_LOAD_PRESENTATION);
            data.AddUnicode(presID);
            SendData(OUT_SET_PRESENTATION_STATE, data, true);
        }

        public void SendStickersBoardActivate(bool isActive)
        {
            DataBuffer data = new DataBuffer();
            data.Add(isActive);
            SendData(OUT_STICKERS_BOARD_STARTED, data, true);
        }

        public void SendMessageFeedbackActivate(bool isActive)
        {
            DataBuffer data = new DataBuffer();
            data.Add(isActive);
            SendData(OUT_MESSAGE_FEEDBACK_STARTED, data, true);
        }

        public void SendSticker(BaseSticker.StickerInfo sInfo)
        {
            DataBuffer data = new DataBuffer();
            data.AddStickerInfo(sInfo);
            SendData(OUT_STICKER_UPDATE, data, true);
        }

        public void SendEditSticker(String stickerId, bool isEdited, string author)
        {
            DataBuffer data = new DataBuffer();
            //Adding ID first
            data.AddUnicode(stickerId);
            data.Add(isEdited);
            data.AddUnicode(author);
            SendData(OUT_STICKER_EDIT, data, true);
        }

        public void SendDeleteSticker(String stickerId, bool isDeleted, string author)
        {
            DataBuffer data = new DataBuffer();
            //Adding ID first
            data.AddUnicode(stickerId);
            data.Add(isDeleted);
            data.AddUnicode(author);
            SendData(OUT_STICKER_DELETE, data, true);
        }

        public void SendMessageToTeacher(String time, String text, String author)
        {
            DataBuffer data = new DataBuffer();
            data.AddUnicode(time);
            data.AddUnicode(text);
            data.AddUnicode(author);
            SendData(OUT_SEND_MESSAGE_TO_TEACHER, data, true);
        }

        public void SendMessagesShowOnProjector(bool isShow)
        {
            DataBuffer data = new DataBuffer();          
            data.Add(isShow);
            SendData(OUT_SHOW_MESSAGES_ON_PROJECTOR, data, true);
        }

        public void SendOneMessageShowOnProjector(bool isShow)
        {
            DataBuffer data = new DataBuffer();
            data.Add(isShow);
            SendData(OUT_SHOW_ONE_MESSAGE_ON_PROJECTOR, data, true);
        }

        public void SendEMailToTeacher(String teachersEMail, String teacherAppLanguage)
        {
            DataBuffer data = new DataBuffer(4+100);
            data.AddUnicode(teachersEMail);
            data.AddUnicode(teacherAppLanguage);
            SendData(OUT_EMAIL_TO_TEACHER, data, true);
        }

        public void SendLectionClosed()
        {
            DataBuffer data = new DataBuffer();
            SendData(OUT_LECTION_CLOSED, data, false);
            Debug.Log("SendLectionClosed");
        }

        public void SendChangeRatingPanel(int panelNum)
        {
            DataBuffer data = new DataBuffer();
            data.Add(panelNum);
            SendData(OUT_RATING_PANEL, data, false);
            Debug.Log("SendChangeRatingPanel");
        }

        public void SendShowRaceStudent(string aName)
        {
            DataBuffer data = new DataBuffer();
            int s_size = aName.Length;
            data.Add(s_size > 0 ? (byte)1 : (byte)0);
            data.AddUnicode(aName);
            SendData(OUT_SHOW_RACE_STUDENT, data, false);
            Debug.Log("SendShowRaceStudent");
        }

        public void SendPreloadSlide(string aFileName)
        {
            int slide_number = presentation.GetSlideNumberFromPath(aFileName);
            DataBuffer data = new DataBuffer();
            data.Add(slide_number);
            SendData(OUT_LISTENERS_PRELOAD_SLIDE, data, true);
        }

        public void SendDeviceType()
        {
            byte deviceType = 0;
            if (presentation.IsProjector())
                deviceType = 2; //projector
            else
                if (presentation.IsTeacher())
                    deviceType = 0; //teacher
                else
                    if (presentation.IsStudent())
                        deviceType = 1; //student
            
            byte OSType = 0;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                OSType = 0;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                OSType = 1;
            }
            else if (Application.platform == RuntimePlatform.LinuxPlayer)
            {
                OSType = 4;
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                OSType = 3;
            }
            else if (Application.platform == RuntimePlatform.WP8Player)
            {
                OSType = 7;
            }
            else if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                OSType = 2;
            }
            else if (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
            {
                OSType = 6;
            }

            string appVersion = VersionController.GetVersion();            
            DataBuffer data = new DataBuffer();
            data.Add(deviceType);
            data.Add(OSType);
            data.AddUnicode(appVersion);
            SendData(OUT_DEVICE_TYPE, data, true);
        }

        public void GetLecturesInfo(int lectureID)
        {
            DataBuffer data = new DataBuffer();
            data.Add(lectureID);
            SendData(OUT_LECTURE_ID, data, true);
        }
    }
}
