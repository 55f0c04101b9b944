/*
 * Process-wide store for quiz report data, created lazily under a lock by Instance. It keeps the
 * current lecture's ID and start time, a raw serialized report string, and a list of per-lecture
 * entries. AddQuizInfo appends to that list, EmptyQuizInfo clears it, and GetSelectedQuizInfo
 * picks entries from it by lecture ID. All state is static, so every caller shares it, and the
 * lists exist only after Instance is first read. Adding, clearing and selecting take lockThis; the
 * other accessors do not.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using Assets.common;
using SmartLocalization;
using Assets.Teacher.scripts;
using AssemblyCSharp;
using Object = UnityEngine.Object;

namespace Assets.common
{
    /// <summary>
    /// One lecture's report entry. GetEnumerator lets foreach run over it, yielding its totals
    /// once.
    /// </summary>
    public struct quizTotalsLecturesList
    {
        public int lectureID;
        public string lectureDateBegin;
        public QuizTotalsInfo QuizTotalsStrings;

        /// <summary>
        /// Yields exactly one item, the QuizTotalsStrings value.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            yield return QuizTotalsStrings;
        }
    }

    public class QuizKeeper
    {
        static QuizKeeper instance = null; 
        static readonly object lockInstance = new object();

        /// <summary>
        /// The full entry list and a reused result list for selections. Both stay null until
        /// Instance is first read.
        /// </summary>
        static List<quizTotalsLecturesList> m_quizTotalsLecturesList;
        static List<quizTotalsLecturesList> m_quizTotalsSelectedLecturesList;
        /// <summary>
        /// Scratch struct filled by AddQuizInfo. Because it is a value type, List.Add stores a
        /// copy, so reusing it does not change entries already added.
        /// </summary>
        static quizTotalsLecturesList m_quizTotalsLecturesItem;

        static readonly object lockThis = new object();
        static string m_stringQuizInfo = string.Empty;

        static int m_thisLectureID = 0;
        static string m_thisLectureStartTime = string.Empty;

        public static QuizKeeper Instance
        {
            get
            {
                // The lock makes the null check and creation happen once even if two threads read
                // Instance together.
                Monitor.Enter(lockInstance);

                try
                {
                    if (instance == null)
                    {
                        instance = new QuizKeeper();

                        // The lists are created together with the instance.
                        m_quizTotalsLecturesList = new List<quizTotalsLecturesList>();
                        m_quizTotalsSelectedLecturesList = new List<quizTotalsLecturesList>();
                    }

                    return instance;
                }
                finally
                {
                    Monitor.Exit(lockInstance);
                }
            }
        }

        /// <summary>
        /// These setters and getters take no lock.
        /// </summary>
        public void SetThisLectureID(int thisLectureID)
        {
            m_thisLectureID = thisLectureID;
        }

        public int GetThisLectureID()
        {
            return m_thisLectureID;
        }

        public void SetThisLectureStartTime(string thisLectureStartTime)
        {
            m_thisLectureStartTime = thisLectureStartTime;
        }

        public string GetThisLectureStartTime()
        {
            return m_thisLectureStartTime;
        }

        public void ImportStringQuizInfo(string stringQuizInfo)
        {
            m_stringQuizInfo = stringQuizInfo;
        }

        public string GetStringQuizInfo()
        {
            return m_stringQuizInfo;
        }

        public void AddQuizInfo(int lectureID, string lectureDateBegin, string TSVString, string TSVStringShort, string CSVString, string CSVStringShort)
        {
            // Fills the scratch struct and appends a copy. Duplicate lecture IDs are kept as
            // separate entries.
            lock (lockThis)
            {
                m_quizTotalsLecturesItem.lectureID = lectureID;
                m_quizTotalsLecturesItem.lectureDateBegin = lectureDateBegin;
                
                m_quizTotalsLecturesItem.QuizTotalsStrings.TSVString = TSVString;
                m_quizTotalsLecturesItem.QuizTotalsStrings.TSVStringShort = TSVStringShort;
                m_quizTotalsLecturesItem.QuizTotalsStrings.CSVString = CSVString;
                m_quizTotalsLecturesItem.QuizTotalsStrings.CSVStringShort = CSVStringShort;

                m_quizTotalsLecturesList.Add(m_quizTotalsLecturesItem);
            }
        }

        public void EmptyQuizInfo()
        {
            lock (lockThis)
            {
                if (m_quizTotalsLecturesList.Count > 0)
                {
                    m_quizTotalsLecturesList.Clear();
                }
            }
        }

        /// <summary>
        /// Reverses in place without taking lockThis.
        /// </summary>
        public void ReverseQuizInfoList()
        {
            m_quizTotalsLecturesList.Reverse();
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see later adds and clears.
        /// </summary>
        public List<quizTotalsLecturesList> GetQuizInfo()
        {
            return m_quizTotalsLecturesList;
        }

        /// <summary>
        /// Results follow the order of selectedLecturesList, and a repeated ID yields a repeated
        /// entry.
        /// </summary>
        public List<quizTotalsLecturesList> GetSelectedQuizInfo(List<int> selectedLecturesList)
        {
            lock (lockThis)
            {
                // The shared result list is cleared first, so any list returned by an earlier call
                // is emptied too.
                if (m_quizTotalsSelectedLecturesList.Count > 0)
                {
                    m_quizTotalsSelectedLecturesList.Clear();
                }

                foreach (var selectedLectureID in selectedLecturesList)
                {
                    // Find returns the first entry with that ID. If none matches, it returns a
                    // default struct (ID 0, null strings), which is still added.
                    quizTotalsLecturesList quizTotalsLecturesListByKey = m_quizTotalsLecturesList.Find(selectedLecture => selectedLecture.lectureID == selectedLectureID);
                    m_quizTotalsSelectedLecturesList.Add(quizTotalsLecturesListByKey);
                }

                return m_quizTotalsSelectedLecturesList;
            }
        }
    }

}
