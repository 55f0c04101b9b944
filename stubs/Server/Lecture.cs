// Stand-in for the session server: sessions, lectures, and what the server does with each packet.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets.Server;

namespace ServerStandIn
{
	public sealed class Session
	{
		public const int TEACHER = 1, STUDENT = 2, PROJECTOR = 3, UPLOADER = 4;
		static readonly string[] s_roles = { "-", "teacher", "student", "projector", "uploader" };

		public readonly Connection Conn;
		public int Type, Code;
		public string Uuid = "", Name = "";
		public bool AwaitingName, LoggedIn;
		public Lecture Lecture;
		public Upload Upload;

		public Session(Connection connection)
		{
			Conn = connection;
			connection.Who = this;
		}

		public override string ToString()
		{
			return "#" + Conn.Number + " " + s_roles[Type] + (Name != "" ? " '" + Name + "'" : "") + (Lecture != null ? " key " + Lecture.Key : "");
		}
	}

	public sealed record Drawing(string Key, int Receiver, byte[] Body);

	/// <summary>
	/// The sessions that logged in with one key, and what a late joiner is sent (part 3.3.11).
	/// No teacher is ever a member: the trial check refuses every teacher login, so what the
	/// protocol sends to the teacher reaches no one here.
	/// </summary>
	public sealed class Lecture
	{
		public int Key, Id;
		public DateTime Start = DateTime.Now;
		public Session Owner, Projector;
		public readonly List<Session> Students = new List<Session>();
		public string SlidePath = "", Dir = "";
		public byte[] Question;
		public readonly Dictionary<int, byte[]> Last = new Dictionary<int, byte[]>();
		public readonly Dictionary<string, byte[]> Stickers = new Dictionary<string, byte[]>();
		public readonly List<Drawing> Drawings = new List<Drawing>();

		public IEnumerable<Session> Members
		{
			get { return (Projector != null ? new[] { Projector } : new Session[0]).Concat(Students); }
		}
	}

	public sealed class Upload
	{
		public string SavePath, File, FileName, PresId = "";
		public uint Length;
		public long Received;
		public readonly HashSet<int> Parts = new HashSet<int>();
		public Session Owner;
		public bool Complete, Converting;
		public readonly CancellationTokenSource Cancel = new CancellationTokenSource();
	}

	[Flags]
	public enum To
	{
		None = 0, Teacher = 1, Students = 2, Projector = 4, Sender = 8, Others = Teacher | Students | Projector
	}

	/// <summary>
	/// All state, behind one lock. Replies carry the request's packet id; relays and pushes carry 0,
	/// and every other packet with an id gets IN 1 with it (part 1.5).
	/// </summary>
	public sealed class Hub
	{
		const int SIGNATURE = 38739, PROTOCOL_VERSION = 1, TRIAL_DAYS = 30, UUID_LENGTH = 100;
		const byte OK = 0, KEY_INCORRECT = 1, NAME_CAPTURED = 2, OLD_PROTOCOL = 3, KEY_CLOSED = 4, TRIAL_IS_OVER = 5, PROJECTOR_LOGGED = 7;
		const byte TERMINATE_LOAD = 11;
		// OUT type -> who gets it as the same IN type with the same body.
		static readonly Dictionary<int, To> s_relays = new Dictionary<int, To>
		{
			{ 10, To.Students | To.Projector }, { 13, To.Students | To.Projector }, { 17, To.Students | To.Projector },
			{ 18, To.Students | To.Projector }, { 24, To.Students | To.Projector }, { 26, To.Students }, { 29, To.Students },
			{ 30, To.Students | To.Projector }, { 33, To.Others }, { 34, To.Teacher | To.Projector }, { 35, To.Projector },
			{ 36, To.Students | To.Projector }, { 37, To.Projector }, { 38, To.Projector }, { 39, To.Projector }, { 41, To.Students | To.Projector },
			{ 42, To.Students | To.Projector }
		};
		// Relayed packets whose last body a late joiner gets.
		static readonly int[] s_kept = { 29, 30, 36, 10, 18, 24, 17 };
		// Packets the server answers itself, in a lecture or not.
		static readonly int[] s_own = { 2, 3, 7, 8, 14, 15, 23, 25, 27, 40, 43 };

		readonly object m_lock = new object();
		readonly Store m_store;
		readonly Dictionary<int, Lecture> m_lectures = new Dictionary<int, Lecture>();
		readonly HashSet<int> m_closedKeys = new HashSet<int>();
		readonly Dictionary<string, Upload> m_uploads = new Dictionary<string, Upload>();
		readonly List<Session> m_sessions = new List<Session>();
		readonly Random m_random = new Random();
		int m_lectureCount;

		public Hub(Store store)
		{
			m_store = store;
		}

		public Session Open(Connection connection)
		{
			lock (m_lock)
			{
				Session session = new Session(connection);
				m_sessions.Add(session);
				return session;
			}
		}

		public void Handle(Session s, Frame f)
		{
			lock (m_lock)
			{
				// Before login only the handshake, the student's name and the trial time are taken; other
				// packets stay unacknowledged, so the client re-sends them after its login.
				bool answered = Dispatch(s, f, new DataReader(f.Body));
				if (f.Id != 0 && !answered && f.Type < 254 && s.LoggedIn)
					s.Conn.Send(1, f.Id, new byte[0]);
			}
		}

		public void Left(Session s)
		{
			lock (m_lock)
			{
				m_sessions.Remove(s);
				Lecture lecture = Leave(s);
				if (lecture != null && s.Type == Session.STUDENT)
					UsersCount(lecture);
			}
		}

		public void CloseAll()
		{
			lock (m_lock)
			{
				foreach (Session s in m_sessions.ToList())
					s.Conn.Close();
				foreach (Upload upload in m_uploads.Values)
					upload.Cancel.Cancel();
			}
		}

		static byte[] Body(Action<DataBuffer> fill)
		{
			DataBuffer buffer = new DataBuffer();
			fill(buffer);
			return buffer.GetBuffer();
		}

		static bool Reply(Session s, Frame f, byte type, byte[] body)
		{
			s.Conn.Send(type, f.Id, body);
			return true;
		}

		static bool Malformed(Session s, Frame f)
		{
			Log.Line(s + ": malformed " + f.Type + ", not taken");
			return false;
		}

		static void Status(Session s, byte status)
		{
			Log.Line(s + ": login status " + status);
			s.Conn.Send(0, 0, new[] { status });
		}

		/// <summary>
		/// Sends to the members of the sender's lecture that to names (never to the sender unless
		/// To.Sender), with packet id 0.
		/// </summary>
		static void Relay(Session from, byte type, byte[] body, To to)
		{
			foreach (Session member in from.Lecture.Members.ToList())
			{
				To role = member.Type == Session.STUDENT ? To.Students : member.Type == Session.PROJECTOR ? To.Projector : To.Teacher;
				if (member == from ? to.HasFlag(To.Sender) : (to & role) != 0)
					member.Conn.Send(type, 0, body);
			}
		}

		bool Dispatch(Session s, Frame f, DataReader r)
		{
			Lecture lecture = s.Lecture;
			string text = "", other = "";
			int number = 0;
			switch (f.Type)
			{
				case 254:
					Handshake(s, r);
					return false;
				case 255:
					return false;
				case 19:
					// The trial check: no trial time is left, whoever asks.
					return Reply(s, f, 19, Body(b => { b.Add(0); b.Add(TRIAL_DAYS); }));
				case 1 when s.AwaitingName:
					if (!r.ReadUnicode(ref text))
						return Malformed(s, f);
					s.Name = text;
					s.AwaitingName = false;
					Join(s);
					return false;
			}
			if (!s.LoggedIn)
			{
				Log.Line(s + ": not logged in, " + f.Type + " not taken");
				return false;
			}
			if (lecture == null && !s_own.Contains((int)f.Type))
			{
				Log.Line(s + ": in no lecture, " + f.Type + " not relayed");
				return false;
			}
			switch (f.Type)
			{
				case 2:
					return GetKey(s, f);
				case 3:
				{
					byte[] file = null;
					if (!(r.ReadUnicode(ref text) && r.ReadUnicode(ref other) && r.ReadArrayLarge(ref file)))
						return Malformed(s, f);
					Upload upload = new Upload { PresId = text, FileName = LastSegment(other), Complete = true };
					upload.File = m_store.NewWorkFile(upload.FileName);
					File.WriteAllBytes(upload.File, file);
					Convert(s, upload, cancel => m_store.ConvertAsync(upload.File, upload.FileName, cancel));
					return false;
				}
				case 4:
					return Draw(s, f, r);
				case 5:
					return StartQuestion(s, f, r);
				case 6:
				case 21:
					if (!r.Read(ref number))
						return Malformed(s, f);
					// QUESTION_ABORTED goes out as QUESTION_ENDED with the abort flag.
					Relay(s, 6, Body(b => { b.Add(number); b.Add(f.Type == 21); }), To.Students | To.Projector);
					lecture.Question = null;
					return false;
				case 7:
				{
					if (!r.ReadUnicode(ref text))
						return Malformed(s, f);
					byte[] file = m_store.GetFile(text);
					if (file == null)
					{
						Log.Line(s + ": no file " + text);
						return false;
					}
					return Reply(s, f, 7, Body(b => { b.AddUnicode(text); b.AddLargeArray(file, 0, (uint)file.Length); }));
				}
				case 8:
				{
					if (!(r.ReadUnicode(ref text) && r.ReadUnicode(ref other)))
						return Malformed(s, f);
					Upload upload = new Upload { PresId = text, FileName = other, Complete = true };
					Convert(s, upload, cancel => m_store.FetchAndConvertAsync(upload.FileName, cancel));
					return false;
				}
				case 9:
					return ShowSlide(s, f, r);
				case 12:
				{
					// The rating answer goes to the student it names, without the name.
					byte[] rating = null;
					if (!(r.ReadUnicode(ref text) && r.ReadArrayLarge(ref rating)))
						return Malformed(s, f);
					foreach (Session student in lecture.Students.Where(x => x.Name == text))
						student.Conn.Send(12, 0, Body(b => b.AddLargeArray(rating, 0, (uint)rating.Length)));
					return false;
				}
				case 14:
				{
					uint state = s.Upload != null && s.Upload.Converting ? 1u : lecture != null && lecture.Dir != "" ? 2u : 0u;
					return Reply(s, f, 14, Body(b => { b.Add(state); b.AddUnicode(s.Upload?.PresId ?? ""); b.Add(lecture != null && lecture.Owner == s); }));
				}
				case 15:
				{
					byte command = 0;
					if (!r.Read(ref command))
						return Malformed(s, f);
					if (command == TERMINATE_LOAD)
						CancelUpload(s);
					return false;
				}
				case 16:
					Relay(s, 16, new byte[0], To.Others);
					CloseLecture(lecture);
					return false;
				case 23:
					r.ReadUnicode(ref text);
					Log.Line(s + ": confirmed " + text);
					return false;
				case 25:
					return UploadPart(s, f, r);
				case 27:
				{
					byte device = 0, os = 0;
					if (r.Read(ref device) && r.Read(ref os) && r.ReadUnicode(ref text))
						Log.Line(s + ": device " + device + ", OS " + os + ", version " + text);
					return false;
				}
				case 31:
				case 32:
					// Stickers: the last state of each is kept for late joiners, a deleted one is dropped.
					if (!r.ReadUnicode(ref text))
						return Malformed(s, f);
					if (f.Type == 31)
						lecture.Stickers[text] = f.Body;
					else
						lecture.Stickers.Remove(text);
					Relay(s, f.Type, f.Body, To.Others);
					return false;
				case 43:
				{
					DateTime start = lecture?.Start ?? DateTime.Now;
					return Reply(s, f, 43, Body(b =>
					{
						b.Add(lecture?.Id ?? 0);
						b.AddUnicode(start.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
						b.Add(false);
						b.AddUnicode("");
					}));
				}
			}
			if (s_relays.TryGetValue(f.Type, out To to))
			{
				if (s_kept.Contains((int)f.Type))
					lecture.Last[f.Type] = f.Body;
				Relay(s, f.Type, f.Body, to);
			}
			return false;
		}

		void Handshake(Session s, DataReader r)
		{
			int signature = 0, type = 0, code = 0, version = 0, tariff = 0, verify = 0;
			byte[] uuid = null;
			if (!(r.Read(ref signature) && r.Read(ref type) && r.Read(ref code) && r.Read(ref version) && r.ReadArray(ref uuid, UUID_LENGTH)
				&& r.Read(ref tariff) && r.Read(ref verify)) || signature != SIGNATURE || type < Session.TEACHER || type > Session.UPLOADER)
			{
				Log.Line(s + ": bad handshake, closing");
				s.Conn.Close();
				return;
			}
			Leave(s);
			s.Type = type;
			s.Code = code;
			s.Uuid = Encoding.Latin1.GetString(uuid).TrimEnd('\0');
			s.LoggedIn = false;
			Log.Line(s + ": handshake, code " + code + ", version " + version + ", device " + s.Uuid);
			if (version != PROTOCOL_VERSION)
				Status(s, OLD_PROTOCOL);
			else if (type == Session.TEACHER)
				// The trial check (DESIGN.md): every teacher login is refused, whatever it sends.
				Status(s, TRIAL_IS_OVER);
			else if (type == Session.STUDENT)
				s.AwaitingName = true;
			else if (type == Session.UPLOADER || code == 0)
			{
				// A projector with code 0 gets its lecture on GET_KEY.
				s.LoggedIn = true;
				Status(s, OK);
			}
			else
				Join(s);
		}

		/// <summary>
		/// A projector or a named student joins the lecture of its code. The same device takes its
		/// place back; another projector, or another device with a taken name, is refused.
		/// </summary>
		void Join(Session s)
		{
			if (!m_lectures.TryGetValue(s.Code, out Lecture lecture))
			{
				Status(s, m_closedKeys.Contains(s.Code) ? KEY_CLOSED : KEY_INCORRECT);
				return;
			}
			Session old = s.Type == Session.PROJECTOR ? lecture.Projector : lecture.Students.Find(x => x.Name == s.Name);
			if (old != null && old.Uuid != s.Uuid)
			{
				Status(s, s.Type == Session.PROJECTOR ? PROJECTOR_LOGGED : NAME_CAPTURED);
				return;
			}
			if (old != null)
			{
				Log.Line(s + ": takes the place of " + old);
				Leave(old);
				old.Conn.Close();
			}
			// The owner gets the users count: a projector that comes back, or comes after the owner left.
			if (s.Type == Session.PROJECTOR && lecture.Owner?.Lecture != lecture)
				lecture.Owner = s;
			s.Lecture = lecture;
			s.LoggedIn = true;
			if (s.Type == Session.PROJECTOR)
				lecture.Projector = s;
			else
				lecture.Students.Add(s);
			Status(s, OK);
			SendState(s);
			UsersCount(lecture);
		}

		/// <summary>
		/// Takes s out of its lecture and gives the lecture back.
		/// </summary>
		static Lecture Leave(Session s)
		{
			Lecture lecture = s.Lecture;
			if (lecture != null)
			{
				if (lecture.Projector == s)
					lecture.Projector = null;
				lecture.Students.Remove(s);
				s.Lecture = null;
			}
			return lecture;
		}

		/// <summary>
		/// What a late joiner needs, in the order of part 3.3.11: the slide, slide-for-all, the running
		/// question, the sticker board and stickers, feedback, rating and race; a projector also the
		/// drawings meant for it and the teacher's zones.
		/// </summary>
		void SendState(Session s)
		{
			Lecture lecture = s.Lecture;
			if (lecture.SlidePath != "")
				s.Conn.Send(9, 0, ShowSlideBody(lecture));
			foreach (int type in s_kept)
			{
				if (lecture.Last.TryGetValue(type, out byte[] body) && (type != 17 || s.Type == Session.PROJECTOR))
					s.Conn.Send((byte)type, 0, body);
				if (type == 29 && lecture.Question != null)
					s.Conn.Send(5, 0, lecture.Question);
				if (type == 30)
					foreach (byte[] sticker in lecture.Stickers.Values)
						s.Conn.Send(31, 0, sticker);
				if (type == 24 && s.Type == Session.PROJECTOR)
					foreach (Drawing drawing in lecture.Drawings.Where(d => (DrawingReceivers(d.Receiver) & To.Projector) != 0))
						s.Conn.Send(4, 0, drawing.Body);
			}
		}

		static void UsersCount(Lecture lecture)
		{
			if (lecture.Owner != null && lecture.Owner.Lecture == lecture)
				lecture.Owner.Conn.Send(28, 0, Body(b => b.Add((uint)lecture.Students.Count)));
		}

		bool GetKey(Session s, Frame f)
		{
			if (s.Type != Session.PROJECTOR)
			{
				Log.Line(s + ": only a projector's GET_KEY opens a lecture here");
				return false;
			}
			Leave(s);
			int key;
			do
				key = m_random.Next(1000, 10000);
			while (m_lectures.ContainsKey(key) || m_closedKeys.Contains(key));
			Lecture lecture = new Lecture { Key = key, Id = ++m_lectureCount, Owner = s, Projector = s };
			m_lectures[key] = lecture;
			s.Lecture = lecture;
			s.Code = key;
			Log.Line(s + ": opened lecture " + lecture.Id);
			return Reply(s, f, 2, Body(b => b.Add((uint)key)));
		}

		void CloseLecture(Lecture lecture)
		{
			m_lectures.Remove(lecture.Key);
			m_closedKeys.Add(lecture.Key);
			foreach (Session member in lecture.Members.ToList())
			{
				Leave(member);
				member.LoggedIn = false;
			}
		}

		/// <summary>
		/// 1 (the teacher's ink) goes to the projector and the students, 2 to the teacher, 3 (a
		/// student's answer) to the projector and the teacher.
		/// </summary>
		static To DrawingReceivers(int receiver)
		{
			return receiver == 1 ? To.Projector | To.Students : receiver == 2 ? To.Teacher : receiver == 3 ? To.Projector | To.Teacher : To.None;
		}

		static bool Draw(Session s, Frame f, DataReader r)
		{
			string sender = "", name = "";
			int receiver = 0, operation = 0;
			byte[] states = null;
			if (!(r.ReadUnicode(ref sender) && r.ReadUnicode(ref name) && r.Read(ref receiver) && r.Read(ref operation) && r.ReadArrayLarge(ref states)))
				return Malformed(s, f);
			string key = sender + "\n" + name;
			List<Drawing> drawings = s.Lecture.Drawings;
			// 0 clears what this sender drew under this name; 1 adds to it.
			if (operation == 0)
				drawings.RemoveAll(d => d.Key == key);
			else
				drawings.Add(new Drawing(key, receiver, f.Body));
			Relay(s, 4, f.Body, DrawingReceivers(receiver));
			return false;
		}

		static bool StartQuestion(Session s, Frame f, DataReader r)
		{
			string url = "", question = "";
			int id = 0, timeout = 0, showOnProjector = 0, answerMode = -1;
			if (!(r.ReadUnicode(ref url) && r.ReadUnicode(ref question) && r.Read(ref id) && r.Read(ref timeout) && r.Read(ref showOnProjector)))
				return Malformed(s, f);
			r.Read(ref answerMode);
			Lecture lecture = s.Lecture;
			// IN 5 has the students' count before the answer mode; the sender gets it too.
			lecture.Question = Body(b =>
			{
				b.AddUnicode(url);
				b.AddUnicode(question);
				b.Add(id);
				b.Add(timeout);
				b.Add(showOnProjector);
				b.Add(lecture.Students.Count);
				b.Add(answerMode);
			});
			Relay(s, 5, lecture.Question, To.Students | To.Projector | To.Sender);
			return false;
		}

		bool ShowSlide(Session s, Frame f, DataReader r)
		{
			bool withDir = false, isDemo = false;
			string slidePath = "", dir = "", lang = "";
			if (!(r.Read(ref withDir) && r.ReadUnicode(ref slidePath)) || (withDir && !(r.ReadUnicode(ref dir) && r.Read(ref isDemo) && r.ReadUnicode(ref lang))))
				return Malformed(s, f);
			Lecture lecture = s.Lecture;
			lecture.SlidePath = slidePath;
			lecture.Dir = dir != "" ? dir : DirOf(slidePath);
			// IN 9 is the slide path, the presentation's name and slide count, to everyone.
			Relay(s, 9, ShowSlideBody(lecture), To.Others | To.Sender);
			return false;
		}

		byte[] ShowSlideBody(Lecture lecture)
		{
			(string name, int count) = m_store.Info(lecture.Dir);
			return Body(b => { b.AddUnicode(lecture.SlidePath); b.AddUnicode(name); b.Add(count); });
		}

		/// <summary>
		/// "A\B\" of a slide path "A\B\size\0_NNNN.jpg", as the clients take it.
		/// </summary>
		static string DirOf(string slidePath)
		{
			string path = slidePath.Replace("\\\\", "\\");
			int first = path.IndexOf('\\');
			int second = first < 0 ? -1 : path.IndexOf('\\', first + 1);
			return second < 0 ? "" : path.Substring(0, second + 1);
		}

		static string LastSegment(string path)
		{
			return (path ?? "").Split('\\', '/').Last();
		}

		/// <summary>
		/// Part 0 comes with an empty save path and gets one; each part is written at its position
		/// and answered with IN 25; the last one starts the conversion.
		/// </summary>
		bool UploadPart(Session s, Frame f, DataReader r)
		{
			string presId = "", local = "", savePath = "";
			int pos = 0;
			uint length = 0;
			byte[] chunk = null;
			if (!(r.ReadUnicode(ref presId) && r.ReadUnicode(ref local) && r.ReadUnicode(ref savePath) && r.Read(ref pos) && r.Read(ref length) && r.ReadArrayLarge(ref chunk)))
				return Malformed(s, f);
			byte[] PartBody(int error, string path)
			{
				return Body(b => { b.Add(error); b.AddUnicode(path); b.AddUnicode(presId); b.Add(pos); });
			}
			Upload upload;
			if (savePath == "")
			{
				if (s.Upload != null && s.Upload.Converting)
					return Reply(s, f, 25, PartBody(5, ""));
				CancelUpload(s);
				upload = new Upload { SavePath = "upload\\" + Guid.NewGuid().ToString("N"), Length = length, FileName = LastSegment(local) };
				upload.File = m_store.NewWorkFile(upload.FileName);
				m_uploads[upload.SavePath] = upload;
			}
			else if (!m_uploads.TryGetValue(savePath, out upload))
				return Reply(s, f, 25, PartBody(11, savePath));
			if (!upload.Complete)
			{
				if (pos < 0 || pos + (long)chunk.Length > upload.Length)
					return Reply(s, f, 25, PartBody(11, upload.SavePath));
				using (FileStream stream = new FileStream(upload.File, FileMode.OpenOrCreate, FileAccess.Write))
				{
					stream.Position = pos;
					stream.Write(chunk);
				}
				if (upload.Parts.Add(pos))
					upload.Received += chunk.Length;
			}
			upload.PresId = presId;
			upload.Owner = s;
			s.Upload = upload;
			bool answered = Reply(s, f, 25, PartBody(0, upload.SavePath));
			if (!upload.Complete && upload.Received >= upload.Length)
			{
				upload.Complete = true;
				Convert(s, upload, cancel => m_store.ConvertAsync(upload.File, upload.FileName, cancel));
			}
			return answered;
		}

		/// <summary>
		/// Runs the conversion off the lock and answers FILE_UPLOADED to whoever owns the upload then.
		/// </summary>
		void Convert(Session s, Upload upload, Func<CancellationToken, Task<Converted>> work)
		{
			if (s.Upload != null && s.Upload != upload && s.Upload.Converting)
			{
				s.Conn.Send(3, 0, FileUploadedBody(Converted.Failed(5), upload.PresId));
				if (upload.File != null)
					File.Delete(upload.File);
				return;
			}
			upload.Owner = s;
			upload.Converting = true;
			s.Upload = upload;
			Log.Line(s + ": converting " + upload.FileName);
			Task.Run(async () =>
			{
				Converted result;
				try
				{
					result = await work(upload.Cancel.Token);
				}
				catch (OperationCanceledException)
				{
					result = null;
				}
				catch (Exception e)
				{
					Log.Line("conversion of " + upload.FileName + ": " + e);
					result = Converted.Failed(2);
				}
				finally
				{
					if (upload.File != null)
						File.Delete(upload.File);
				}
				lock (m_lock)
				{
					upload.Converting = false;
					if (result == null || upload.Cancel.IsCancellationRequested)
					{
						Log.Line(upload.Owner + ": conversion of " + upload.FileName + " cancelled");
						return;
					}
					Log.Line(upload.Owner + ": " + upload.FileName + " -> error " + result.Error + ", " + result.Count + " slides in " + result.Dir);
					upload.Owner.Conn.Send(3, 0, FileUploadedBody(result, upload.PresId));
				}
			});
		}

		/// <summary>
		/// IN 3: the error, the presentation's dir, the uploader's presentation id, its name and slide count.
		/// </summary>
		static byte[] FileUploadedBody(Converted result, string presId)
		{
			return Body(b =>
			{
				b.Add(result.Error);
				b.AddUnicode(result.Dir);
				b.AddUnicode(presId);
				b.AddUnicode(result.Name);
				b.Add(result.Count);
			});
		}

		void CancelUpload(Session s)
		{
			Upload upload = s.Upload;
			if (upload == null)
				return;
			upload.Cancel.Cancel();
			if (upload.SavePath != null)
				m_uploads.Remove(upload.SavePath);
			if (!upload.Converting && upload.File != null)
				File.Delete(upload.File);
			s.Upload = null;
		}
	}
}
