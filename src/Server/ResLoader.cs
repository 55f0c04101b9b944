/*
 * A process-wide singleton that uploads a local file to the server in chunks through the tests
 * session and passes on upload-complete notices. UploadFile records the file size and sends the
 * first chunk. Each part acknowledgement from Participator adds to countAnswer, and Update, called
 * repeatedly, turns the pending acknowledgements into that many further chunk sends, moving pos
 * forward by FILE_PART_BYTES after each one. countAnswer is handed between the event handler and
 * Update under lockThis.
 */
using System;
using System.Collections;
using AssemblyCSharp;
using System.IO;

 namespace Assets.Server
{
    public class ResLoader
    {
        private static ResLoader m_instance = null;

        private object lockThis = new object();
        private Participator m_participator;


        public System.EventHandler evOnFileUploaded;
        private ArrayList reSend = new ArrayList();
        private ArrayList reSendTemp = new ArrayList();
        /// <summary>
        /// Chunk length in bytes, set in Init: 64000 on iPhone or for a teacher, 128000 otherwise.
        /// </summary>
        private int FILE_PART_BYTES;
        private string m_filePath;
        private int pos;
        private uint size;
        /// <summary>
        /// Number of part acknowledgements not yet turned into sends; the Participator event adds
        /// to it and Update drains it.
        /// </summary>
        private volatile int countAnswer;
        private int countSend;
        private string m_saveFilePath = string.Empty;

        public ResLoader()
        {
            Init();
        }

        public static ResLoader GetInstance()
        {
            if (m_instance == null)
                m_instance = new ResLoader();
            return m_instance;
        }

        /// <summary>
        /// Only drops the stored reference and always returns true; the next GetInstance builds a
        /// fresh loader.
        /// </summary>
        public static bool KillInstanceIfNeeded()
        {
            m_instance = null;
            return true;
        }

        public void Init()
        {
            m_participator = Participator.Instance;
            // Replaces whatever handlers Participator held, so the newest loader receives the
            // upload events.
            m_participator.evOnFileUploaded = new System.EventHandler(this.OnFileUploaded);
            m_participator.evOnFileUploadedPart = new System.EventHandler(this.OnFileUploadedPart);
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer || Assets.Teacher.scripts.presentation.IsTeacher())
            {

                FILE_PART_BYTES = 64 * 1000;
            }
            else
            {
                FILE_PART_BYTES = 128 * 1000;
            }
        }

        /// <summary>
        /// Unlike GetInstance, this never creates the loader and throws until GetInstance has run.
        /// </summary>
        public static ResLoader Instance
        {
            get
            {
                if (m_instance == null)
                {
                    throw new System.Exception("Can't get ResLoader::Instance because ResLoader::GetInstance hasn't been called!");
                }
                return m_instance;
            }
        }

        public void Update()
        {
            m_participator.Update();

            lock (lockThis)
            {
                // Acknowledgements become sends only while pos is still inside the file; once the
                // last chunk is past, they are just cleared.
                if (countAnswer > 0)
                {
                    if (pos < size) countSend = countAnswer;
                    countAnswer = 0;
                }
                if (reSend.Count > 0)
                {
                    reSendTemp = (ArrayList)reSend.Clone();
                }
            }
            // Example: a 300000-byte file with 128000-byte chunks. After the first acknowledgement
            // pos is 128000 and countSend is 7. The loop sends 128000 bytes at 128000, then the
            // last 44000 bytes at 256000, where SendFileData sets countSend to 0. pos ends at
            // 384000 and countSend at -1, so the loop stops, and later acknowledgements no longer
            // pass the pos check.
            while (countSend > 0)
            {
                SendFileData();
                pos += FILE_PART_BYTES;
                countSend--;
            }
            while( reSendTemp.Count > 0 )
            {
                pos = (int)reSendTemp[0];
                reSendTemp.RemoveAt(0);
                SendFileData();
            }
        }

        public void OnFileUploaded(object sender, System.EventArgs e)
        {
            FileUploadedIn info = (FileUploadedIn)sender;
            if (evOnFileUploaded != null)
                evOnFileUploaded(info, null);
        }
        public void OnFileUploadedPart(object sender, System.EventArgs e)
        {
            FileUploadedPartIn info = (FileUploadedPartIn)sender;
            // The first part acknowledgement supplies the server-side path used for every later
            // chunk; UploadFile resets it for each new file.
            if (m_saveFilePath == string.Empty)
                m_saveFilePath = info.GetPath();
            lock (lockThis) {
                // The first acknowledgement moves pos past the first chunk and opens seven chunks
                // at once; each later acknowledgement adds one more.
                if (pos == 0) {
                    pos += FILE_PART_BYTES;
                    countAnswer = 7;
                }
                else
                    countAnswer++;
            }
        }

        public bool UploadFileByUrl(string aFilePath)
        {
            m_participator.GetTestsSession().UploadFileByUrl(aFilePath);
            return true;
        }

        protected void SendFileData()
        {
            try
            {
                int dataSize = 0;
                // A file smaller than one chunk is sent whole in this single call, whatever pos
                // holds.
                if (size < FILE_PART_BYTES)
                {
                    dataSize = (int)size;
                }
                else
                    if (pos + FILE_PART_BYTES > size)
                    {
                        dataSize = (int)size - pos;
                        countSend = 0;
                        lock (lockThis)
                        {
                            countAnswer = 0;
                        }
                        if (dataSize < 0)
                        {
                            UnityEngine.Debug.Log("SendFileData: readCount < 0 !!!!!!!");
                            return;
                        }
                    }
                    else
                    {
                        dataSize = FILE_PART_BYTES;
                    }

                // The file is opened anew for each chunk and dataSize bytes are read starting at
                // pos.
                FileStream fs = System.IO.File.Open(m_filePath, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);
                fs.Seek(pos, SeekOrigin.Begin);
                byte[] fileContent = new byte[dataSize];
                br.Read(fileContent, 0, dataSize);
                fs.Close();

                // Each chunk goes out with its offset and the total size, together with the local
                // and server paths.
                m_participator.GetTestsSession().UploadFile(m_filePath, m_saveFilePath, fileContent, pos, size);

                fileContent = null;
                fs = null;
            }
            catch (Exception ex)
            {
                // A read or send error is only logged, and that chunk is not retried here.
                UnityEngine.Debug.Log("UploadFile read file error exc = " + ex);
            }
            finally
            {
            }

        }

        /// <summary>
        /// Starts a new upload: it resets the position and server path, takes the size from the
        /// file and sends the first chunk; File.Open throws if the file cannot be opened.
        /// </summary>
        public bool UploadFile(string aFilePath)
        {
            pos = 0;
            m_saveFilePath = string.Empty;
            m_filePath = aFilePath;
            FileStream fs = System.IO.File.Open(m_filePath, FileMode.Open, FileAccess.Read);
            size = (uint)(fs.Length);
            fs.Close();

            SendFileData();
            UnityEngine.Debug.Log("try to upload file");
            return true;
        }

    }
}
