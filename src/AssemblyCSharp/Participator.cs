/*
 * Keeps one shared Participator that chooses a role object (teacher, student, projector or
 * uploader) from the app type. It owns the current TestsSession and passes the session's callbacks
 * on to public handler fields that the UI sets. To connect, ExternalConnect calls Reconnect, which
 * builds a fresh session with only connection-level handlers. When the connection succeeds, the
 * role object logs in. Only after login succeeds are the content handlers (slides, stickers,
 * messages, ratings) attached. Network failures, which may arrive on other threads, start a
 * problem timer under a lock and mark a reconnect as pending. Repeated calls to Update then show
 * the disconnect window and perform the reconnect, at most once per interval.
 */
using System;
using UnityEngine;
using Assets.Server;
using Assets.Utils;
using Assets;
using Assets.Student;

namespace AssemblyCSharp
{
    public class Participator
    {
        /// <summary>
        /// Role object chosen in CreateWithParams; it is the same instance as whichever of the four
        /// role-specific fields below was set, and login and code updates go through it.
        /// </summary>
        private IParticipator m_commonParticipator;
        private Teacher m_teacher;
        private Student m_student;
        private Projecter m_projecter;
        private Uploader m_uploader;
        /// <summary>
        /// Replaced with a new session on every Reconnect; stays null until the first connect.
        /// </summary>
        private TestsSession m_session;
        private int m_type;


		/// <summary>
		/// Volatile because network callbacks set it while Update reads and clears it.
		/// </summary>
		private volatile bool m_needToReconnect;
        /// <summary>
        /// While true, Connect and Reconnect return at once; only ExternalConnect and
        /// ExternalReconnect clear it.
        /// </summary>
        private volatile bool m_isTotalDisconnected = false;
        /// <summary>
        /// Time of the last connect or reconnect attempt, used by Update to space attempts
        /// UPDATE_INTERVAL seconds apart.
        /// </summary>
        private DateTime m_lastUpdateTime;
        private static Participator instance = null;

		/// <summary>
		/// Serves as both the lock and the shared state for the network-problem flag and its start
		/// time, since several threads can report problems at once.
		/// </summary>
		private NetProblemInfo m_netProblemTimer = new NetProblemInfo ();

        /// <summary>
        /// These are plain delegate fields, not events, so assigning with = replaces any earlier
        /// subscriber. Each one is raised only after a null check.
        /// </summary>
        public EventHandler evOnLoginSuccess;
        public EventHandler evOnLoginError;
        public EventHandler evOnBinaryStateChanged;
        public EventHandler evOnQuestionStarted;
        public EventHandler evOnQuestionEnded;
        public EventHandler evOnGetFile;
        public EventHandler evOnFileUploaded;
        public EventHandler evOnShowSlide;
        public EventHandler evOnShowRating;
        public EventHandler evOnGetRating;
        public EventHandler evOnGetRatingAnswer;
        public EventHandler evOnSendQueryForRating;
        public EventHandler evOnSetKey;
        public EventHandler evOnChangePointer;
        public EventHandler evOnPresentationStateChange;
        public EventHandler evOnKeyClosed;
        public EventHandler evOnKeyClosedByLoginError;
        public EventHandler evOnTotalDisconnect;
        public EventHandler evOnTeacherSelectZones;
        public EventHandler evOnRatingPanel;
        public EventHandler evOnShowRaceStudent;
        public EventHandler evOnConnectSuccess;
        public EventHandler evOnNetProblem;
        public EventHandler evOnFileUploadedPart;
        public EventHandler evOnSlideForAll;
        public EventHandler evOnStickersBoardActivate;
        public EventHandler evOnStickerEdit;
        public EventHandler evOnStickerUpdate;
        public EventHandler evOnStickerDelete;
        public EventHandler evOnStickerTestStarted;
        public EventHandler evOnStickerTestShowAnswers;
        public EventHandler evOnSendMessageToTeacher;
        public EventHandler evOnLectureIDReceived;
        public EventHandler evOnMessageFeedbackActivate;
        public EventHandler evOnShowMessagesOnProjector;
        public EventHandler evOnShowOneMessageOnProjector;
        public EventHandler evOnEnqueueMessageNumber;
        public EventHandler evOnMessagesScrolled;

        /// <summary>
        /// In seconds; the minimum gap between reconnect attempts made from Update.
        /// </summary>
        private const int UPDATE_INTERVAL = 5;
		/// <summary>
		/// In seconds; a network problem must last longer than this before Update shows the
		/// disconnect window.
		/// </summary>
		private const int HIDDEN_RECONNECT_INTERVAL = 5;

        /// <summary>
        /// Argument to GetLecturesInfo, sent after a teacher logs in.
        /// </summary>
        private const int GET_ALL_LECTURES_INFO = 0;
		/// <summary>
		/// 1 after a proxy connection succeeded, 0 after it failed; Update saves it as the
		/// "proxyUse" preference.
		/// </summary>
		private int m_currentProxyFlag;
		/// <summary>
		/// Set by the proxy callbacks and cleared by Update once the flag has been saved.
		/// </summary>
		private bool m_needSetProxyFlag;

		public Participator(int type, int code, string name) {
            CreateWithParams(type, code, name);
        }

        /// <summary>
        /// The type is used only on the first call, which creates the instance; later calls keep
        /// the existing role and only update its code and, for a student, its name.
        /// </summary>
        public static Participator GetInstance(int type, int code, string name)
        {
            if (instance == null)
                instance = new Participator(type, code, name);
            instance.SetParams(code, name);

            return instance;
        }

        /// <summary>
        /// Returns false and keeps the instance only when it already has the requested type and a
        /// live session. In every other case it disconnects (on a type mismatch), drops all
        /// handlers, resets the message queue, clears the instance and returns true. The queue is
        /// reset even when no instance exists.
        /// </summary>
        public static bool KillInstanceIfNeeded(int aType)
        {
            if (instance != null)
            {
                if (instance.GetAppType() != aType)
                {
                    instance.Disconnect();
                }
                else if (instance.GetTestsSession() != null)
                    return false;

                instance.ClearEventHandlers();
            }

            MessagesQueue.GetInstance().Reset();

            instance = null;

            return true;
        }

        /// <summary>
        /// Throws instead of creating an instance, because creating one needs the type, code and
        /// name that only GetInstance receives.
        /// </summary>
        public static Participator Instance
        {
            get
            {
                if (instance != null)
                    return instance;

                throw new System.Exception("Can't get Participator::Instance because Participator::GetInstance hasn't been called!");
            }
        }

        public void ClearEventHandlers()
        {
            evOnLoginSuccess = null;
            evOnLoginError = null;
            evOnBinaryStateChanged = null;
            evOnQuestionStarted = null;
            evOnQuestionEnded = null;
            evOnGetFile = null;
            evOnFileUploaded = null;
            evOnShowSlide = null;
            evOnShowRating = null;
            evOnGetRating = null;
            evOnGetRatingAnswer = null;
            evOnSendQueryForRating = null;
            evOnSetKey = null;
            evOnChangePointer = null;
            evOnPresentationStateChange = null;
            evOnKeyClosed = null;
            evOnTotalDisconnect = null;
            evOnTeacherSelectZones = null;
            evOnRatingPanel = null;
            evOnShowRaceStudent = null;
            evOnConnectSuccess = null;
            evOnNetProblem = null;
            evOnFileUploadedPart = null;

            evOnSlideForAll = null;
            evOnStickersBoardActivate = null;
            evOnStickerEdit = null;
            evOnStickerUpdate = null;
            evOnStickerDelete = null;
            evOnStickerTestStarted = null;
            evOnStickerTestShowAnswers = null;
            evOnSendMessageToTeacher = null;
            evOnShowOneMessageOnProjector = null;
            evOnEnqueueMessageNumber = null;
            evOnLectureIDReceived = null;
            evOnMessageFeedbackActivate = null;
            evOnShowMessagesOnProjector = null;
            evOnMessagesScrolled = null;
        }

        public int GetAppType()
        {
            return m_type;
        }

        /// <summary>
        /// Exactly one role field is filled, matching the type. Students also get a default
        /// slide-for-all handler that updates the presentation flag, but ClearEventHandlers removes
        /// that default too.
        /// </summary>
        private void CreateWithParams(int type, int code, string name)
        {
            if (type == GlobalVariables.APPTYPE_TEACHER)
            {
                m_teacher = new Teacher(code);
                m_commonParticipator = m_teacher;
            }
            else if (type == GlobalVariables.APPTYPE_STUDENT)
            {
                m_student = new Student(code, name);
                m_commonParticipator = m_student;
                evOnSlideForAll = OnSlideForAllHandler;
            }
            else if (type == GlobalVariables.APPTYPE_PROJECTOR)
            {
                m_projecter = new Projecter(code);
                m_commonParticipator = m_projecter;
            }
            else if (type == GlobalVariables.APPTYPE_UPLOADER)
            {
                m_uploader = new Uploader();
                m_commonParticipator = m_uploader;
            }

            m_type = type;
        }

        /// <summary>
        /// The code goes to whichever role is active; the name applies only to students.
        /// </summary>
        private void SetParams(int aCode, String aName)
        {
            UpdateCodeInParams(aCode);
            if (m_type == (int)GlobalVariables.APPTYPE_TYPE.APPTYPE_STUDENT)
                m_student.SetName(aName);
        }

        private void UpdateCodeInParams(int aCode)
        {
            m_commonParticipator.SetCode(aCode);
        }

        protected static string GetBundleID()
        {
            return string.Empty;
        }

        /// <summary>
        /// Always returns false, so the guards in Connect and Reconnect never stop a connection.
        /// </summary>
        private bool CheckIfBundleIdIncorrect()
        {
            return false;
        }

        public void ExternalConnect() {
            m_isTotalDisconnected = false;
            Connect();
        }

        /// <summary>
        /// Clears any pending reconnect, connects at once and restarts the spacing timer, so Update
        /// will not reconnect again within UPDATE_INTERVAL seconds.
        /// </summary>
        private void Connect() {
            if (CheckIfBundleIdIncorrect())
                return;

            if (m_isTotalDisconnected)
                return;

            m_needToReconnect = false;
            Reconnect(null, null);
            m_lastUpdateTime = DateTime.Now;
        }

        public int GetUserType() {
			return m_type;
		}

		public bool IsStudent()
		{
			return m_type == (int)GlobalVariables.APPTYPE_TYPE.APPTYPE_STUDENT;
		}

		public bool IsTeacher()
		{
			return m_type == (int)GlobalVariables.APPTYPE_TYPE.APPTYPE_TEACHER;
		}

		public bool IsProjecter()
		{
			return m_type == (int)GlobalVariables.APPTYPE_TYPE.APPTYPE_PROJECTOR;
		}

		public Student GetStudent() {
			return m_student;
		}

		public Teacher GetTeacher() {
			return m_teacher;
		}

        public Projecter GetProjecter()
        {
            return m_projecter;
        }

        public TestsSession GetTestsSession()
        {
            return m_session;
        }

		/// <summary>
		/// Only marks a reconnect as pending. The reconnect itself happens in Update, once the
		/// interval has passed.
		/// </summary>
		public void NeedReconnect(object sender, EventArgs e) {
            m_needToReconnect = true;
		}

		public void NotNeedReconnect() {
			m_needToReconnect = false;
		}

		public void Disconnect()
        {
            if (m_session != null)
                m_session.DisConnectWithoutFutureReconnect();
        }

        public void ExternalReconnect()
        {
            m_isTotalDisconnected = false;
            Reconnect(null, null);
        }

        /// <summary>
        /// The new session continues the packet numbering by taking the next id from the old one;
        /// the first session starts at 0. If a login error is recorded, it keeps the current
        /// session, stops and clears the problem flag, so a bad key does not cause a loop of
        /// reconnects and disconnect windows.
        /// </summary>
        private void Reconnect(object sender, EventArgs e)
        {
            if (CheckIfBundleIdIncorrect())
                return;

            if (m_isTotalDisconnected)
                return;

            UInt16 packetId = 0;
            if (m_session != null)
            {
                packetId = m_session.GetNextPacketId();

                // don't reconnect if we have login error
                int lLoginErrorCode = Login.bLoginError;
                if (lLoginErrorCode != LoginError.NO_ERROR)
                {
                    Debug.Log("No reconnect because of login error");

                    lock (m_netProblemTimer)
                    {
                        m_netProblemTimer.isNetProblem = false;     // so disconnect window will not show;
                    }

                    return;
                }
            }

            // Only connection-level callbacks are wired here. Content callbacks are added in
            // OnLoginSuccess, so no content events are relayed before login.
            m_session = null;

            Debug.Log("Reconnect");

            m_session = new TestsSession(packetId);
            m_session.evOnLoginError = OnLoginError;
            m_session.evOnLoginSuccess = OnLoginSuccess;
            m_session.evOnConnectFailed = OnNetProblem;
            m_session.evOnConnectionLost = OnNetProblem;
            m_session.evOnConnectionSuccess = OnConnectSuccess;
            m_session.evOnSetKey = OnSetKey;
			m_session.evOnConnectionProxySuccess = OnConnectionProxySuccess;
			m_session.evOnConnectProxyFailed = OnConnectProxyFailed;

            // All handlers are assigned before Start, so any callback the session raises after it
            // starts finds them in place.
            m_session.Start();             
        }

		/// <summary>
		/// Records the result only; the preference is written later by Update.
		/// </summary>
		public void OnConnectionProxySuccess(System.Object sender, System.EventArgs e)
		{
			m_currentProxyFlag = 1;
			m_needSetProxyFlag = true;
		}

		public void OnConnectProxyFailed(System.Object sender, System.EventArgs e)
		{
			m_currentProxyFlag = 0;
			m_needSetProxyFlag = true;
		}

        /// <summary>
        /// Clearing the problem flag hides the disconnect window on the next Update. The role
        /// object then logs in using its own code over the new session.
        /// </summary>
        public void OnConnectSuccess(System.Object sender, System.EventArgs e)
        {
            Debug.Log("OnConnectSuccess");

            lock (m_netProblemTimer) {
        		m_netProblemTimer.isNetProblem = false;
            }
            m_commonParticipator.Login(m_session);
            
            if (evOnConnectSuccess != null)
                evOnConnectSuccess(sender, e);
        }

        public void OnLoginError(System.Object sender, System.EventArgs e)
        {
            OnLoginError(m_session.GetLoginErrorCode());
        }

        /// <summary>
        /// The error code reaches subscribers through LoginEventArgs, with this object as the
        /// sender. The key-closed notification that follows carries no sender or data.
        /// </summary>
        public void OnLoginError(int error)
        {
            if (evOnLoginError != null)
            {
                LoginEventArgs a = new LoginEventArgs(error);
                evOnLoginError(this, a); 
            }

            if (evOnKeyClosedByLoginError != null)
                evOnKeyClosedByLoginError(null, null);
        }

        /// <summary>
        /// Subscribers to evOnLoginSuccess run before the content handlers are attached to the
        /// session. After wiring, a student sends its device type and a teacher requests
        /// information on all lectures.
        /// </summary>
        public void OnLoginSuccess(System.Object sender, System.EventArgs e)
        {            
            Debug.Log("Login success " );
            
            if (evOnLoginSuccess != null)
                evOnLoginSuccess(this, e);

            m_session.evOnBinaryStateChanged = OnBinaryStateChanged;
            m_session.evOnQuestionStarted = OnQuestionStarted;
            m_session.evOnQuestionEnded = OnQuestionEnded;
            m_session.evOnGetFile = OnGetFile;
            m_session.evOnFileUploaded = OnFileUploaded;
            m_session.evOnShowSlide = OnShowSlide;
            m_session.evOnShowRating = OnShowRating;
            m_session.evOnChangePointer = OnChangePointer;
            m_session.evOnPresentationStateChange = OnPresentationStateChange;
            m_session.evOnKeyClosed = OnKeyClosed;

            m_session.evOnTeacherSelectZones = OnTeacherSelectZones;
            m_session.evOnRatingPanel = OnRatingPanel;
            m_session.evOnShowRaceStudent = OnShowRaceStudent;
            
            m_session.evOnFileUploadedPart = OnFileUploadedPart;

            m_session.evOnSlideForAll = OnSlideForAll;
            m_session.evOnStickersBoardActivate = OnStickersBoardActivate;
            m_session.evOnStickersTestActivate = OnStickerTestStarted;
            m_session.evOnStickersTestShowAnswers = OnStickerTestShowAnswers;
            m_session.evOnLectureIDReceived = OnLectureIDReceived;
            m_session.evOnStickerUpdate = OnStickerUpdate;
            m_session.evOnStickerEdit = OnStickerEdit;
            m_session.evOnStickerDelete = OnStickerDelete;
            m_session.evOnSendMessageToTeacher = OnSendMessageToTeacher;
            m_session.evOnMessageFeedbackActivate = OnMessageFeedbackActivate;
            m_session.evOnShowMessagesOnProjector = OnShowMessagesOnProjector;
            m_session.evOnShowOneMessageOnProjector = OnShowOneMessageOnProjector;
            m_session.evOnEnqueueMessageNumber = OnEnqueueMessageNumber;
            m_session.evOnMessagesScrolled = OnMessagesScrolled;

            if (m_type == (int)GlobalVariables.APPTYPE_TYPE.APPTYPE_STUDENT) {
                m_session.SendDeviceType();
            }

            if (m_type == (int)GlobalVariables.APPTYPE_TYPE.APPTYPE_TEACHER) {
                m_session.GetLecturesInfo(GET_ALL_LECTURES_INFO);
            }
        }

        /// <summary>
        /// The start time is set only on the first report of a problem streak, so repeated reports
        /// do not push the disconnect-window deadline back. Subscribers are notified inside the
        /// lock, and every report marks a reconnect as pending.
        /// </summary>
        protected void OnNetProblem(System.Object sender, System.EventArgs e)
        // this function can be called twice at once, because different packets can call it.
        // It can be called by different threads simultaneously on different packet return
        {
            lock (m_netProblemTimer)
            {
                if (!m_netProblemTimer.isNetProblem)
                {
                    m_netProblemTimer.isNetProblem = true;
                    m_netProblemTimer.netProblemStartTime = DateTime.Now;
                }

                if (evOnNetProblem != null)
                    evOnNetProblem(sender, e);
            }

            NeedReconnect(sender, e);
        }

        /// <summary>
        /// The sender is the SetKeyIn packet. Its key becomes the role's code, so the next login
        /// uses it.
        /// </summary>
        protected void OnSetKey(System.Object sender, System.EventArgs e)
        {
            SetKeyIn setkey = (SetKeyIn)sender;
            UpdateCodeInParams((int)setkey.GetKey());
            if (evOnSetKey != null)
                evOnSetKey(sender, e);
        }

        public void OnBinaryStateChanged(System.Object sender, System.EventArgs e)
        {
            if (evOnBinaryStateChanged != null)
                evOnBinaryStateChanged(sender, e);
        }

        /// <summary>
        /// A null sender is ignored; otherwise the packet's flag is copied into the presentation's
        /// static slide-for-all state.
        /// </summary>
        protected void OnSlideForAllHandler(System.Object sender, System.EventArgs e) 
        {
            Debug.Log("OnSlideForAll");
            
            if (sender == null) 
                return;
            
            var packet = (SlideForAllIn)sender;
            Assets.Teacher.scripts.presentation.isSlideForAll = packet.Is_SlideForAll();
        }

        /// <summary>
        /// Like several relays below, this passes null instead of the incoming EventArgs, so
        /// subscribers must read their data from the sender packet.
        /// </summary>
        protected void OnSlideForAll(object sender, EventArgs e)
        {
            if (evOnSlideForAll != null)
                evOnSlideForAll(sender, null);
        }

        public void OnQuestionStarted(System.Object sender, System.EventArgs e)
        {
            Debug.Log("OnQuestionStarted !" + evOnQuestionStarted);

            if (evOnQuestionStarted != null)
                evOnQuestionStarted(sender, e);
        }

        public void OnQuestionEnded(System.Object sender, System.EventArgs e)
        {
            if (evOnQuestionEnded != null)
                evOnQuestionEnded(sender, e);
        }

        public void OnGetFile(System.Object sender, System.EventArgs e) {
            if (evOnGetFile != null)
                evOnGetFile(sender, e);
        }

        public void OnGetRating(System.Object sender, EventArgs e) {
            if (evOnGetRating != null)
                evOnGetRating(sender, e);
        }

        public void OnGetRatingAnswer(System.Object sender, EventArgs e) {
            if (evOnGetRatingAnswer != null)
                evOnGetRatingAnswer(sender, e);
        }

        public void OnSendQueryForRating(System.Object sender, EventArgs e) {
            if (evOnSendQueryForRating != null)
                evOnSendQueryForRating(sender, e);
        }

        public void OnFileUploaded(System.Object sender, EventArgs e) {
            if (evOnFileUploaded != null)
                evOnFileUploaded(sender, e);
        }

        protected void OnShowSlide(System.Object sender, System.EventArgs e)
        {
            if (evOnShowSlide != null)
                evOnShowSlide(sender, null);
        }

        protected void OnChangePointer(System.Object sender, EventArgs e)
        {
            if (evOnChangePointer != null)
                evOnChangePointer(sender, null);
        }

        protected void OnPresentationStateChange(System.Object sender, EventArgs e)
        {
            if (evOnPresentationStateChange != null)
                evOnPresentationStateChange(sender, null);
        }

        
        public void OnStickersBoardActivate(System.Object sender, EventArgs e)
        {
            if(evOnStickersBoardActivate != null)
                evOnStickersBoardActivate(sender, e);
        }

        public void OnStickerTestStarted(System.Object sender, EventArgs e)
        {
            if(evOnStickerTestStarted != null)
                evOnStickerTestStarted(sender, e);
        }

        public void OnLectureIDReceived(System.Object sender, EventArgs e)
        {
            if(evOnLectureIDReceived != null)
                evOnLectureIDReceived(sender, e);
        }
        
        public void OnStickerTestShowAnswers(System.Object sender, EventArgs e)
        {
            if(evOnStickerTestShowAnswers != null)
                evOnStickerTestShowAnswers(sender, e);
        }
        
        public void OnStickerUpdate(System.Object sender, EventArgs e)
        {
            if(evOnStickerUpdate != null)
                evOnStickerUpdate(sender, e);
        }

        public void OnMessageFeedbackActivate(System.Object sender, EventArgs e)
        {
            if (evOnMessageFeedbackActivate != null)
                evOnMessageFeedbackActivate(sender, e);
        }
        
        public void OnShowMessagesOnProjector(System.Object sender, EventArgs e)
        {
            if (evOnShowMessagesOnProjector != null)
                evOnShowMessagesOnProjector(sender, e);
        }
        
        public void OnShowOneMessageOnProjector(System.Object sender, EventArgs e)
        {
            if (evOnShowOneMessageOnProjector != null)
                evOnShowOneMessageOnProjector(sender, e);
        }

        public void OnEnqueueMessageNumber(System.Object sender, EventArgs e)
        {
            if (evOnEnqueueMessageNumber != null)
                evOnEnqueueMessageNumber(sender, e);
        }

        public void OnMessagesScrolled(System.Object sender, EventArgs e)
        {
            if (evOnMessagesScrolled != null)
                evOnMessagesScrolled(sender, e);
        }

        public void OnStickerDelete(System.Object sender, EventArgs e)
        {
            if(evOnStickerDelete != null)
                evOnStickerDelete(sender, e);
        }
        
        public void OnStickerEdit(System.Object sender, EventArgs e)
        {
            if(evOnStickerEdit != null)
                evOnStickerEdit(sender, e);
        }
        
        public void OnSendMessageToTeacher(System.Object sender, EventArgs e)
        {
            if(evOnSendMessageToTeacher != null)
                evOnSendMessageToTeacher(sender, e);
        }

        /// <summary>
        /// The role's code is reset to 0 before subscribers are told the key has closed.
        /// </summary>
        protected void OnKeyClosed(System.Object sender, EventArgs e)
        {   
            UpdateCodeInParams(0);

            if (evOnKeyClosed != null)
                evOnKeyClosed(sender, null);
        }

        protected void OnTeacherSelectZones(System.Object sender, System.EventArgs e)
        {
            if (evOnTeacherSelectZones != null)
                evOnTeacherSelectZones(sender, null);
        }

        protected void OnShowRating(System.Object sender, System.EventArgs e)
        {
            if (evOnShowRating != null)
                evOnShowRating(sender, null);
        }

        protected void OnRatingPanel(System.Object sender, EventArgs e)
        {
            if (evOnRatingPanel != null)
                evOnRatingPanel(sender, null);
        }
        
        protected void OnShowRaceStudent(System.Object sender, System.EventArgs e)
        {
            if (evOnShowRaceStudent != null)
                evOnShowRaceStudent(sender, null);
        }

        public void OnFileUploadedPart(System.Object sender, EventArgs e) {
            if (evOnFileUploadedPart != null)
                evOnFileUploadedPart(sender, e);
        }

        /// <summary>
        /// Blocks all further connects and reconnects until ExternalConnect or ExternalReconnect is
        /// called, and resets the role's code to 0.
        /// </summary>
        protected void OnTotalDisconnect() {
            m_isTotalDisconnected = true;

            UpdateCodeInParams(0);

            if (evOnTotalDisconnect != null)
                evOnTotalDisconnect(null, null);
        }



        /// <summary>
        /// Runs the role update and the session's connection check, then saves any pending proxy
        /// flag. The PlayerPrefs write happens here, not in the proxy callbacks, so it runs on the
        /// thread that calls Update.
        /// </summary>
        public void Update()
        {
            if (m_commonParticipator != null)
                m_commonParticipator.Update();

            if (m_session != null)
                m_session.CheckConnection();
            
            if (m_needSetProxyFlag) 
			{
				PlayerPrefs.SetInt("proxyUse", m_currentProxyFlag);
				PlayerPrefs.Save ();
                m_needSetProxyFlag = false;
			}
            
			// Example: a problem that began at t=0 leaves the window hidden at t=4, because 4 is
			// not greater than 5, and shows it at t=6. With no problem, the disconnected state is
			// reset on every call.
			lock (m_netProblemTimer) { 
				var delta = (DateTime.Now  -  m_netProblemTimer.netProblemStartTime);

				if (m_netProblemTimer.isNetProblem && delta.TotalSeconds > HIDDEN_RECONNECT_INTERVAL)
					Assets.Teacher.scripts.presentation.ShowDisconnectWindow (); 
				else 
					Assets.common.DisconnectWindow.isDisconnected = false;
			}

            // Example: after a reconnect at t=0 and a problem reported at t=2, the calls at t=2 to
            // t=4 return here; the call at t=5 or later reconnects and restarts the timer.
            if ((DateTime.Now - m_lastUpdateTime).TotalSeconds < UPDATE_INTERVAL)
                return;

            if (m_needToReconnect) {
                m_needToReconnect = false;
                Reconnect(null, null);
                m_lastUpdateTime = DateTime.Now;
            }
        }

        public void DisconnectForTest() {
            if (m_session != null)
                m_session.DisConnectWithoutFutureReconnect();
        }

        /// <summary>
        /// Only requests a reconnect; it takes effect on a later Update, once the interval allows
        /// it.
        /// </summary>
        public void ConnectForTest() {
            NeedReconnect(null, null);
        }
    }

    /// <summary>
    /// Carries the numeric login error code from OnLoginError to evOnLoginError subscribers.
    /// </summary>
    public class LoginEventArgs : EventArgs {
        private int errorCode;
        public LoginEventArgs(int aErrorCode) {
            errorCode = aErrorCode;                
        }

        public int ErrorCode {
            get { return errorCode; }
        }
    }
}
