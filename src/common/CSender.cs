/*
 * Writes one quiz report as four text tables (full and short, tab- and comma-separated) plus a
 * PDF, then either shares them through the native share sheet or leaves them in a folder the user
 * picks. CreateQuizTotalsFiles is the entry point: it builds the file names from the session key
 * and the parsed date, and in save mode first asks SelectFilePath for a target folder. Each table
 * goes through CreateQuizTotalsFile, which borrows m_filePath as the full file path and then puts
 * the folder back. The PDF and the share text are both built from the full TSV file as
 * GetDataForExport reads it back from disk, so that file must be written first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SFB;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Threading;
using System.Globalization;

namespace Assets.common
{
    public class CSender:MonoBehaviour
    {
        private const string FILE_NAME_BEGINS_WITH = "LectureRacing_Results_";
        private const string TSV_SUFFIX = "Full_TSV_";
        private const string CSV_SUFFIX = "Full_CSV_";
        private const string TSV_SHORT_SUFFIX = "Short_TSV_";
        private const string CSV_SHORT_SUFFIX = "Short_CSV_";
        private const string TSV_EXTENSION = ".tsv";
        private const string CSV_EXTENSION = ".csv";
        private const string DELIMITER_SUFFIX = "_";
        private const string DELIMITER_TEXT = " ";
        /// <summary>
        /// CreateQuizTotalsFile only checks for TSV_FORMAT; every other value gets the
        /// one-byte-per-character writer.
        /// </summary>
        private const int CSV_FORMAT = 0;
        private const int TSV_FORMAT = 1;
        private const int PDF_FORMAT = 2;
        /// <summary>
        /// Values for the mode argument of CreateQuizTotalsFiles; any other value makes it write no
        /// files at all.
        /// </summary>
        public const int SHARE_MODE = 0;
        public const int SAVE_MODE = 1;
        /// <summary>
        /// Between calls this holds the folder chosen in save mode, or is empty;
        /// CreateQuizTotalsFile sets it to a full file path only while it writes.
        /// </summary>
        private string m_filePath = string.Empty;
        private string m_dataFilePath = string.Empty;
        /// <summary>
        /// Set from the parsed date before SelectFilePath runs, which uses it in the suggested
        /// name.
        /// </summary>
        private string m_dataTimeSuffix = string.Empty;
        private string m_sessionKey = string.Empty;
        private string m_pdfFilePath = string.Empty;

        /// <summary>
        /// Coroutine that checks every 0.05 seconds until all four table files exist, then shares
        /// them; the PDF path is not checked, and it keeps waiting as long as any of the four is
        /// missing.
        /// </summary>
        private IEnumerator delayedShare(string TSVString, string TSVFilePath, string TSVFilePathShort, string CSVFilePath, string CSVFilePathShort, string pdfFilePath)
        {
            while ((!File.Exists(TSVFilePath)) || (!File.Exists(TSVFilePathShort))                 || (!File.Exists(CSVFilePath)) || (!File.Exists(CSVFilePathShort)))
            {
                yield return new WaitForSeconds(0.05f);
            }
            SendFilesWithText(TSVString, TSVFilePath, TSVFilePathShort, CSVFilePath, CSVFilePathShort, pdfFilePath);
        }

        /// <summary>
        /// Sets the current thread's culture to nl-NL as a side effect, so dataTimeSuffix is parsed
        /// and the short date is formatted with that culture, and that date, with the start time,
        /// goes into every file name.
        /// </summary>
        public void CreateQuizTotalsFiles(List<QuizTotalsInfo> QuizTotalsList, int mode, string dataTimeSuffix)
        {
            string dataForPdfFileDir = string.Empty;
            string TSVFilePathShort = string.Empty;
            string CSVFileShortName = string.Empty;
            string CSVFileName = string.Empty;
            string TSVFileShortName = string.Empty;
            string TSVFileName = string.Empty;
            string pdfFileName = string.Empty;
            string CSVFilePath = string.Empty;
            string CSVFilePathShort = string.Empty;
            DateTime pdfDate = DateTime.MinValue;

            m_filePath = string.Empty;
            m_sessionKey = Assets.Teacher.scripts.presentation.key;

            Thread.CurrentThread.CurrentCulture = new CultureInfo("nl-NL");
            // Parse throws FormatException when dataTimeSuffix is not a date that the nl-NL
            // culture can read.
            DateTime dataDateTime = DateTime.Parse(dataTimeSuffix);
            // The start time as well as the day, so two reports of one day get files of their own.
            m_dataTimeSuffix = dataDateTime.ToShortDateString() + DELIMITER_SUFFIX + dataDateTime.ToString("HH-mm");

            // Only save mode needs a folder; share mode writes to persistentDataPath inside
            // CreateQuizTotalsFile.
            switch (mode)
            {
                case SHARE_MODE:
                    break;
                case SAVE_MODE:
                    SelectFilePath();
                    break;
            }
            // In save mode an empty m_filePath means no folder came back from the panel, and then
            // nothing is written.
            if ((mode == SHARE_MODE) || ((mode == SAVE_MODE) && (m_filePath != string.Empty)))
            {
                // For session key "AB12" and a start time of 14:05, the name is
                // "LectureRacing_Results_Full_TSV_AB12_" followed by the short date, then
                // "_14-05.tsv". The PDF name below has no format part and no extension.
                TSVFileName = FILE_NAME_BEGINS_WITH + TSV_SUFFIX + m_sessionKey + DELIMITER_SUFFIX + m_dataTimeSuffix + TSV_EXTENSION;
                TSVFileShortName = FILE_NAME_BEGINS_WITH + TSV_SHORT_SUFFIX + m_sessionKey + DELIMITER_SUFFIX + m_dataTimeSuffix + TSV_EXTENSION;
                CSVFileName = FILE_NAME_BEGINS_WITH + CSV_SUFFIX + m_sessionKey + DELIMITER_SUFFIX + m_dataTimeSuffix + CSV_EXTENSION;
                CSVFileShortName = FILE_NAME_BEGINS_WITH + CSV_SHORT_SUFFIX + m_sessionKey + DELIMITER_SUFFIX + m_dataTimeSuffix + CSV_EXTENSION;
                pdfFileName = FILE_NAME_BEGINS_WITH + m_sessionKey + DELIMITER_SUFFIX + m_dataTimeSuffix;

                // Every entry writes under the same five names, so a later entry replaces the
                // files of an earlier one, and in share mode each entry starts its own share.
                foreach (QuizTotalsInfo QuizTotalsInfo in QuizTotalsList)
                {
                    // The full TSV comes first because GetPathToPDFFile reads it back.
                    // CreateQuizTotalsFile returns the folder, not the file path, so these
                    // variables hold folders that are joined with the names further down.
                    dataForPdfFileDir = CreateQuizTotalsFile(QuizTotalsInfo.TSVString, TSVFileName, mode, TSV_FORMAT);
                    m_dataFilePath = m_filePath;
                    TSVFilePathShort = CreateQuizTotalsFile(QuizTotalsInfo.TSVStringShort, TSVFileShortName, mode, TSV_FORMAT);
                    CSVFilePath = CreateQuizTotalsFile(QuizTotalsInfo.CSVString, CSVFileName, mode, CSV_FORMAT);
                    CSVFilePathShort = CreateQuizTotalsFile(QuizTotalsInfo.CSVStringShort, CSVFileShortName, mode, CSV_FORMAT);
                    // Reads the full TSV just written into dataForPdfFileDir to fill the PDF's
                    // table.
                    m_pdfFilePath = GetPathToPDFFile(pdfFileName, dataForPdfFileDir, TSVFileName);
                    if (mode == SHARE_MODE)
                    {
                        StartCoroutine(delayedShare(QuizTotalsInfo.TSVString, Path.Combine(dataForPdfFileDir, TSVFileName), Path.Combine(TSVFilePathShort, TSVFileShortName),
                            Path.Combine(CSVFilePath, CSVFileName), Path.Combine(CSVFilePathShort, CSVFileShortName), m_pdfFilePath));
                    }
                }
            }

        }

        /// <summary>
        /// Writes one file into persistentDataPath in share mode, or into the chosen folder in save
        /// mode, and returns that folder. Any existing file of that name is deleted first.
        /// </summary>
        private string CreateQuizTotalsFile(string fileContent, string fileName, int mode, int fileFormat)
        {
            // In the comma-separated files, each Cyrillic letter listed here is written as its
            // single byte from this table.
            Dictionary<char, byte[]> RUTable = new Dictionary<char, byte[]>()
            {
                {'А', new byte[]{0xC0}}, {'Б', new byte[]{0xC1}}, {'В', new byte[]{0xC2}}, {'Г', new byte[]{0xC3}}, {'Д', new byte[]{0xC4}}, {'Е', new byte[]{0xC5}}, {'Ж', new byte[]{0xC6}}, 
                {'З', new byte[]{0xC7}}, {'И', new byte[]{0xC8}}, {'Й', new byte[]{0xC9}}, {'К', new byte[]{0xCA}}, {'Л', new byte[]{0xCB}}, {'М', new byte[]{0xCC}}, {'Н', new byte[]{0xCD}}, 
                {'О', new byte[]{0xCE}}, {'П', new byte[]{0xCF}}, {'Р', new byte[]{0xD0}}, {'С', new byte[]{0xD1}}, {'Т', new byte[]{0xD2}}, {'У', new byte[]{0xD3}}, {'Ф', new byte[]{0xD4}}, 
                {'Х', new byte[]{0xD5}}, {'Ц', new byte[]{0xD6}}, {'Ч', new byte[]{0xD7}}, {'Ш', new byte[]{0xD8}}, {'Щ', new byte[]{0xD9}}, {'Ъ', new byte[]{0xDA}}, {'Ы', new byte[]{0xDB}}, 
                {'Ь', new byte[]{0xDC}}, {'Э', new byte[]{0xDD}}, {'Ю', new byte[]{0xDE}}, {'Я', new byte[]{0xDF}}, {'а', new byte[]{0xE0}}, {'б', new byte[]{0xE1}}, {'в', new byte[]{0xE2}}, 
                {'г', new byte[]{0xE3}}, {'д', new byte[]{0xE4}}, {'е', new byte[]{0xE5}}, {'ж', new byte[]{0xE6}}, {'з', new byte[]{0xE7}}, {'и', new byte[]{0xE8}}, {'й', new byte[]{0xE9}}, 
                {'к', new byte[]{0xEA}}, {'л', new byte[]{0xEB}}, {'м', new byte[]{0xEC}}, {'н', new byte[]{0xED}}, {'о', new byte[]{0xEE}}, {'п', new byte[]{0xEF}}, {'р', new byte[]{0xF0}}, 
                {'с', new byte[]{0xF1}}, {'т', new byte[]{0xF2}}, {'у', new byte[]{0xF3}}, {'ф', new byte[]{0xF4}}, {'х', new byte[]{0xF5}}, {'ц', new byte[]{0xF6}}, {'ч', new byte[]{0xF7}}, 
                {'ш', new byte[]{0xF8}}, {'щ', new byte[]{0xF9}}, {'ъ', new byte[]{0xFA}}, {'ы', new byte[]{0xFB}}, {'ь', new byte[]{0xFC}}, {'э', new byte[]{0xFD}}, {'ю', new byte[]{0xFE}}, 
                {'я', new byte[]{0xFF}}, {'Ё', new byte[]{0xA8}}, {'ё', new byte[]{0xB8}}
            };

            string pathToUse = m_filePath;
            string fileMadePath = string.Empty;

            if (mode == SHARE_MODE)
            {
                fileMadePath = Application.persistentDataPath;
                m_filePath = Path.Combine(fileMadePath, fileName);
            }
            else
            {
                fileMadePath = pathToUse;
                m_filePath = Path.Combine(pathToUse, fileName);
            }

            if (File.Exists(m_filePath))
            {
                File.Delete(m_filePath);
            }
            // The TSV text goes through StreamWriter's default encoding, UTF-8 without a byte
            // order mark, and WriteLine adds a line break after the content.
            if (fileFormat == TSV_FORMAT)
            {
                StreamWriter sw = new StreamWriter(m_filePath);
                sw.WriteLine(fileContent);
                sw.Flush();
                sw.Close();
            }
            else
            {
                // FileMode.Create truncates the file, and each char of the content becomes exactly
                // one byte, so the byte count equals fileContent.Length.
                BinaryWriter binWrtR = new BinaryWriter(new FileStream(m_filePath, FileMode.Create));
                for (int i = 0; i < fileContent.Length; i++)
                {
                    if (RUTable.ContainsKey(fileContent[i]))
                    {
                        binWrtR.Write(RUTable[fileContent[i]]);
                    }
                    else
                    {
                        // One byte a character, as the table's: ASCII as it is, any other
                        // character not in the table as '?', so the whole file reads as one
                        // single-byte Cyrillic code page.
                        binWrtR.Write(fileContent[i] < 0x80 ? (byte)fileContent[i] : (byte)'?');
                    }
                }
                binWrtR.Close();
            }

            // Puts the folder back so the next call, and the caller, see m_filePath as it was
            // before.
            m_filePath = pathToUse;

            return fileMadePath;
        }

        /// <summary>
        /// Gives the exporter the PDF name, the translated heading with the presentation name, the
        /// table read from the full TSV file, and the folder to write into. It returns the path the
        /// exporter hands back.
        /// </summary>
        private string GetPathToPDFFile(string pdfFileName, string dataForPdfFilePath, string dataFileName)
        {
            string dataPath = Path.Combine(dataForPdfFilePath, dataFileName);
            string pdfPathFile = string.Empty;

            Debug.Log(pdfFileName);
            Debug.Log(dataPath);
            Debug.Log(dataForPdfFilePath);
            pdfPathFile = CExporter.Instance.CreatePDFFile(pdfFileName, Translate.Instance.T("Presentation: "), Assets.Teacher.scripts.presentation.presentationName,
                GetDataForExport(dataPath), dataForPdfFilePath);
            while (pdfPathFile == string.Empty)
            {
                Thread.Sleep(1);
            }
           return pdfPathFile;
        }

        private string[,] GetDataForExport(string filePath)
        {
            char delimiter = '\t';
            string[] linesInDataFile = File.ReadAllLines(filePath);
            int totalLines = linesInDataFile.Length - 1;
            int fieldsOfLine = linesInDataFile[0].Split(delimiter).Length;
            string[] arrayFieldsLine = new string[fieldsOfLine];
            string[,] dataForExport = new string[totalLines - 1, fieldsOfLine];
            for (int i = 1; i < totalLines; i++)
            {
                for (int j = 0; j < fieldsOfLine; j++)
                {
                    arrayFieldsLine = linesInDataFile[i].Split(delimiter);
                    dataForExport[i - 1, j] = arrayFieldsLine[j];
                }
            }
            return dataForExport;
        }

        /// <summary>
        /// The same heading text the PDF gets; it goes at the top of the share text.
        /// </summary>
        private string GetTotalsHeader()
        {
            string presentationString = Translate.Instance.T("Presentation: ");
            return presentationString + Teacher.scripts.presentation.presentationName;
        }

        /// <summary>
        /// The body is the heading, three line breaks, then a text table built from the full TSV
        /// file re-read from disk. All five files are attached, the PDF included.
        /// </summary>
        private void SendFilesWithText(string TSVString, string TSVFilePath, string TSVFilePathShort, string CSVFilePath, string CSVFilePathShort, string pdfFileName)
        {
            string email_subject = "Lecture Racing " + Translate.Instance.T("Results");
            string email_body = GetTotalsHeader() + "\r\n\r\n\r\n" +
                CExporter.Instance.CreateTXTTable(Translate.Instance.T("Presentation: "), Teacher.scripts.presentation.presentationName, GetDataForExport(TSVFilePath));

            var nativeShare = new NativeShare();

            if (nativeShare == null)
            {
                Debug.Log("shared failed(?)");
                return;
            }
            nativeShare.AddFile(TSVFilePath)
                .AddFile(TSVFilePathShort).AddFile(CSVFilePath).AddFile(CSVFilePathShort).AddFile(pdfFileName)
                .SetSubject(email_subject).SetText(email_body)
                .Share();
        }

        /// <summary>
        /// The save panel is used to choose a folder: whatever path it returns is created as a
        /// directory, an existing one being kept, and the files go inside it. It needs m_sessionKey
        /// and m_dataTimeSuffix set first for the suggested name. An empty result leaves m_filePath
        /// empty.
        /// </summary>
        private void SelectFilePath()
        {
            string title = Translate.Instance.T("Select folder...");
            string defaultFileName = FILE_NAME_BEGINS_WITH + m_sessionKey + DELIMITER_SUFFIX + m_dataTimeSuffix;
            string extensions = string.Empty;
            string defaultFolderPath = string.Empty;
            m_filePath = StandaloneFileBrowser.SaveFilePanel(title, defaultFolderPath, defaultFileName, extensions);
            if (m_filePath != string.Empty)
            {
                Directory.CreateDirectory(m_filePath);
            }
        }
    }
}
