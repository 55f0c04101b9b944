/*
 * Holds every student's test results for the current presentation as a process-wide singleton, and
 * turns them into rankings, CSV and TSV reports and a binary snapshot. AddResult is the write
 * path: it finds or appends a student by name, records correct answers in a FirstPassList keyed by
 * student index, and recomputes every student's fastest-answer count. Readers take lockThis and
 * copy or scan studentList; Sort and the two comparers order students by grade sum, then by
 * fastest count. ToBuffer and Import share one layout, and ToBuffer clears the HaveChanges flag
 * that ResultsHandler polls before resending the rating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Server;
using Assets.common;

namespace Assets.Teacher.scripts
{
    /// <summary>
    /// Репозиторий всех ответов всех учеников
    /// </summary>
	public class ResultKeeper
    {
		/// <summary>
		/// Created lazily under lockInstance by Instance; lockThis guards studentList and
		/// firstPassList.
		/// </summary>
		private static ResultKeeper instance = null;
		private static object lockInstance = new object();
		private object lockThis = new object();
		
		/// <summary>
		/// Set by AddResult and cleared only by ToBuffer, so it means the results changed since the
		/// last serialization.
		/// </summary>
		private bool m_hasChanges = false;
		
		List<StudentTestsResult> studentList = new List<StudentTestsResult>();
		/// <summary>
		/// Stores indices into studentList, so the order of studentList must stay in step with it
		/// (see AddResult and Sort).
		/// </summary>
		FirstPassList firstPassList = new FirstPassList();
		
		/// <summary>
		/// Both comparers name their arguments in reverse, so both sort in descending order.
		/// </summary>
		CompareStudentResults resultsComparer = new CompareStudentResults();
    	CompareStudentLastResults lastResultsComparer = new CompareStudentLastResults();

        public bool HaveChanges
        {
            get {return m_hasChanges;}
        }
	    public ResultKeeper()
	    {
	    }
		
		public static ResultKeeper Instance
		{
			get
			{
				lock (lockInstance)
				{
					if (instance == null)
					{
						instance = new ResultKeeper();
					}
				}
				return instance;
			}
		}

        /// <summary>
        /// Очистка, при старте новой презентации
        /// </summary>
		public void Clear()
		{
			lock (lockThis)
			{
				// Both are replaced together because firstPassList indices only have meaning for
				// the studentList they were recorded against; HaveChanges is not reset here.
				studentList = new List<StudentTestsResult>();
				firstPassList = new FirstPassList();
			}
		}

        /// <summary>
        /// Получить результат в формате csv
        /// </summary>
        /// <returns></returns>
		public String GetCSVStringShort()
		{
			String outStr = "Name";
			lock (lockThis)
			{
				outStr += ";";
				outStr += "Fastest score";
				outStr += ";";
				outStr += "Total score";
				outStr += ";";
				outStr += "Total percent";
				outStr += ";";
				outStr += "Best of the best";
				outStr += "\r\n";

				// Each row gets "*" in the last column when the student is tied at the highest
				// non-zero grade sum, and a blank otherwise.
				for (int i = 0; i < studentList.Count; i++)
				{			
					String str = studentList[i].GetCSVStringShort();
					if ( IsFirstPlace(studentList[i].StudentName ) )
					{
						str += ";*";
					}
					else
					{
						str += "; ";
					}
					str += "\r\n";
				
					outStr += str;
				}
			}
			return outStr;
		}
		
		public String GetTSVStringShort()
		{
			String outStr = "Name";
			lock (lockThis)
			{
				outStr += "\t";
				outStr += "Fastest score";
				outStr += "\t";
				outStr += "Total score";
				outStr += "\t";
				outStr += "Total percent";
				outStr += "\t";
				outStr += "Best of the best";
				outStr += "\r\n";

				// Same layout as GetCSVStringShort, with tabs instead of semicolons.
				for (int i = 0; i < studentList.Count; i++)
				{			
					String str = studentList[i].GetTSVStringShort();
					if ( IsFirstPlace(studentList[i].StudentName ) )
					{
						str += "\t*";
					}
					else
					{
						str += "\t ";
					}
					str += "\r\n";
				
					outStr += str;
				}
			}
			return outStr;
		}
		
		public String GetCSVString()
		{
			String outStr = string.Empty;
			int beginQuestionNumber = presentation.questionID;
			int beginQuestion = 1;
			
			// Question columns run from 1 to presentation.questionID; with questionID 3 the header
			// ends "Score;1;2;3".
			int endQuestionNumber = presentation.questionID;
			
			// Rows follow GetOrderedList(true): highest GradeSum first, with ties broken by higher
			// CountFast. The place column is only the 1-based row position, so tied students still
			// get distinct places.
			List<StudentTestsResult> list  = GetOrderedList(true);
			
			outStr += "Place;";
			outStr += "Name;";
			outStr += "TotalScore;";
			outStr += "BestOfTheBest;";
			outStr += "CountFast;";
			outStr += "Score;";
			
			for (int i = beginQuestion; i <= endQuestionNumber; i++)
			{			
				outStr += i;
				if ( i != endQuestionNumber )
				{
					outStr += ";";
				}
			}
			outStr += "\r\n";
			
			for (int i = 1; i <= list.Count; i++)
			{
				string  strPlace = string.Empty + i + string.Empty;
				StudentTestsResult student = list[i-1];
				if ( student == null )
				{
					continue;
				}
				outStr += strPlace;outStr += ";";
				string  strStudentName = student.StudentName;
				outStr += strStudentName;outStr += ";";
				string strTotalScore = student.GradeSum.ToString();
				outStr += strTotalScore;outStr += ";";
				
				if ( IsFirstPlace(student.StudentName) )
				{
					outStr += "1;";
				}
				else
				{
					outStr += "0;";
				}
				
				// CountFast is the cached value AddResult last set. Score counts every Pass result
				// the student holds from index 0 up, while the per-question columns show only 1 to
				// questionID.
				int countFast = student.CountFast;
				outStr += countFast;outStr += ";";
				
				int countRight = GetCountRight(student.StudentName);
				outStr += countRight;outStr += ";";
				
				for (int j = beginQuestion; j <= endQuestionNumber; j++)
				{
					// 1 for Pass and 0 for any other TestResultEnum value.
					TestResultEnum result = student.GetTestResult(j);
					if ( result == TestResultEnum.Pass )
					{
						outStr += 1;
					}
					else
					{
						outStr += 0;
					}
					if ( j != endQuestionNumber )
					{
						outStr += ";";
					}
				}
				outStr += "\r\n";
			}
			
			return outStr;
		}
		
		public string GetTSVString()
		{
			string outStr = string.Empty;
			int beginQuestionNumber = presentation.questionID;
			int beginQuestion = 1;
			
			int endQuestionNumber = presentation.questionID;
			
			// Same columns, ordering and place numbering as GetCSVString, separated by tabs.
			List<StudentTestsResult> list  = GetOrderedList(true);
			
			outStr += "Place\t";
			outStr += "Name\t";
			outStr += "TotalScore\t";
			outStr += "BestOfTheBest\t";
			outStr += "CountFast\t";
			outStr += "Score\t";
			
			for (int i = beginQuestion; i <= endQuestionNumber; i++)
			{			
				outStr += i;
				if ( i != endQuestionNumber )
				{
					outStr += "\t";
				}
			}
			outStr += "\r\n";
			
			for (int i = 1; i <= list.Count; i++)
			{
				string  strPlace = string.Empty + i + string.Empty;
				StudentTestsResult student = list[i-1];
				if ( student == null )
				{
					continue;
				}
				outStr += strPlace;outStr += "\t";
				string  strStudentName = student.StudentName;
				outStr += strStudentName;outStr += "\t";
				string strTotalScore = student.GradeSum.ToString();
				outStr += strTotalScore;outStr += "\t";
				
				if ( IsFirstPlace(student.StudentName) )
				{
					outStr += "1\t";
				}
				else
				{
					outStr += "0\t";
				}
				
				int countFast = student.CountFast;
				outStr += countFast;outStr += "\t";
				
				int countRight = GetCountRight(student.StudentName);
				outStr += countRight;outStr += "\t";
				
				for (int j = beginQuestion; j <= endQuestionNumber; j++)
				{
					TestResultEnum result = student.GetTestResult(j);
					if ( result == TestResultEnum.Pass )
					{
						outStr += 1;
					}
					else
					{
						outStr += 0;
					}
					if ( j != endQuestionNumber )
					{
						outStr += "\t";
					}
				}
				outStr += "\r\n";
			}
			
			return outStr;
		}
		
        /// <summary>
        /// Получить количество учеников
        /// </summary>
        /// <returns></returns>
		public int GetCountStudents()
		{
			// Reads Count without taking lockThis; IsFirstPlace calls it while already holding the
			// lock.
			return studentList.Count;
		}

        /// <summary>
        /// Создание нового не привязанного списка, 
        /// </summary>
        /// <param name="aNormalRating"></param>
        /// <returns></returns>
        public List<StudentTestsResult> GetOrderedList(bool aNormalRating)
		{
			// The copy is made under the lock and sorted after the lock is released, so sorting
			// does not hold lockThis. The entries refer to the same student objects studentList
			// holds.
			List<StudentTestsResult> list = new List<StudentTestsResult>();
			lock (lockThis)
			{
				for (int i = 0; i < studentList.Count; i++)
				{
					list.Add(studentList[i]);
				}
			}
			// true sorts by grade sum and then fastest count; false sorts by each student's last
			// result. Both orders are descending.
			if ( aNormalRating )
			{
				list.Sort(0, list.Count, resultsComparer);
			}
			else
			{
				list.Sort(0, list.Count, lastResultsComparer);
			}
			
			return list;
		}
		
        /// <summary>
        /// Создание нового не привязанного списка, 
        /// </summary>
        /// <param name="aNormalRating"></param>
        /// <returns></returns>
		public List<StudentTestsResult> GetUnorderedList(bool aNormalRating)
		{
			// Same copy as GetOrderedList, left in insertion order or in the order of the last
			// Sort.
			List<StudentTestsResult> list = new List<StudentTestsResult>();
			lock (lockThis)
			{
				for (int i = 0; i < studentList.Count; i++)
				{
					list.Add(studentList[i]);
				}
			}
			return list;
		}
		
		int GetCountFast(string studentName)
		{
			// AddResult calls this while holding lockThis; C# lock is re-entrant on the same
			// thread, so the nested lock does not deadlock.
			lock (lockThis)
			{
				int count = 0;
				try
				{
					string student = string.Empty;
					// Starts at question 1, so a fastest pass on question 0 is not counted, and
					// empty names mark questions with no pass. For example, a table [2, 0, -1, 0]
					// gives student 0 a count of 2 (questions 1 and 3).
					for (int i = 1; i < firstPassList.GetCount; i++)
					{
						student = GetFastestStudentName(i);
						if ( student == string.Empty )
						{
							continue;
						}
						if ( student == studentName )
						{
							count++;
						}
					}
				}
				catch (Exception e)
				{
					Debug.Log("GetCountFast e  = "+e);
				}
				return count;
			}
		}

        /// <summary>
        /// Получить максимальный балл в рейтинге
        /// </summary>
        /// <returns></returns>
        public int GetMaxStudentScore()
		{
			// Starts at 0, so with no students or only zero grades the result is 0.
			int maxCount = 0;
			lock (lockThis)
			{
				for (int k = 0; k < studentList.Count; k++)
				{
					StudentTestsResult student = studentList[k];
					if ( student.GradeSum > maxCount )
					{
						maxCount = student.GradeSum;
					}
				}
			}
			return maxCount;
		}
		
        /// <summary>
        ///  Получить количество учеников с одинаковым количеством ответов
        /// </summary>
        /// <param name="refCount"></param>
        /// <param name="questionCount"></param>
        /// <returns></returns>
        public int GetStudentsCountByRightAnswerCount(int refCount, int questionCount)
		{
			int count = 0;
			lock (lockThis)
			{
				for (int k = 0; k < studentList.Count; k++)
				{
					StudentTestsResult student = studentList[k];
					// Counts students for whom GetGradeSum(questionCount) equals refCount exactly.
					if ( student.GetGradeSum(questionCount) == refCount )
					{
						count++;
					}
				}
			}
			return count;
		}
		
        public int GetCountRight(string studentName)
		{
			lock (lockThis)
			{
				int count = 0;
				// Sums Pass results over indices 0 to GetCount-1 of every entry whose name
				// matches; an unknown name gives 0.
				for (int k = 0; k < studentList.Count; k++)
				{
					if ( studentName == studentList[k].StudentName )
					{
						StudentTestsResult	student = studentList[k];
						for (int i = 0; i < student.GetCount; i++)
						{
							TestResultEnum result = student.GetTestResult(i);
							if ( result == TestResultEnum.Pass )
							{
								count++;
							}
						}
					}
				}
				return count;
			}
		}
        /// <summary>
        /// получить i-го студента
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
		public StudentTestsResult GetStudent(int i)
		{
			// An index at or past the end gives null instead of throwing.
			if ( i >= studentList.Count )
			{
				return null;
			}
			return studentList[i];
		}
		
		int GetStudentInd(string studentName)
		{
			// Linear search by exact name that returns -1 when the name is absent; AddResult calls
			// it under lockThis.
			for (int i = 0; i < studentList.Count; i++)
			{
				if ( studentName == studentList[i].StudentName )
				{
					return i;
				}
			}
			return -1;
		}
		
		public void AddResult(string studentName, int questionNumber, int anAnswerOrderNum, bool result)
		{
			lock (lockThis)
			{
				m_hasChanges = true;
				
				// The student index is stored in FirstPassList, so studentList is reordered only
				// by Sort, which moves those indices too, and never trimmed while fastest data is
				// kept.
				int studentNumber = GetStudentInd(studentName);
				// A new name is appended at the end, so the indices firstPassList already holds
				// stay valid.
				if ( studentNumber == -1 )
				{
					studentList.Add(new StudentTestsResult(studentName));
					studentNumber = studentList.Count-1;
				}
				
				// Only correct answers compete for fastest, and the lowest anAnswerOrderNum per
				// question wins.
				if ( result )
				{
					firstPassList.AddPassResult(studentNumber, questionNumber, anAnswerOrderNum);
				}
				
				studentList[studentNumber].SetTestResult(questionNumber, result);
				
				// One new result can change who is fastest on a question, so the cached CountFast
				// is recomputed for every student, not only for this one.
				for (int i = 0; i < studentList.Count; i++)
				{
					studentList[i].SetCountFast(GetCountFast(studentList[i].StudentName));
				}
			}
		}
		
		/// <summary>
		/// Sorts studentList in place under the lock; the student indices stored in firstPassList
		/// are moved with their students.
		/// </summary>
		public void Sort()
		{
			lock (lockThis)
			{
				// The snapshot keeps each student's old position: [A,B] sorted to [B,A] gives the
				// mapping [1,0], so a stored 0 becomes 1.
				List<StudentTestsResult> before = new List<StudentTestsResult>(studentList);
				studentList.Sort(0, studentList.Count, resultsComparer);
				firstPassList.Renumber(before.ConvertAll(student => studentList.IndexOf(student)));
			}
		}
		
        /// <summary>
        /// Проверка студента на первенство среди учеников
        /// </summary>
        /// <param name="studentName"></param>
        /// <returns></returns>
		public bool IsFirstPlace(string studentName)
		{
			lock (lockThis)
			{
				int studentIndex = -1;
				// If the same name occurs more than once, the last match is used.
				for (int i = 0; i < GetCountStudents(); i++)
				{
					if ( studentList[i].StudentName == studentName )
					{
						studentIndex = i;
					}
				}
				if ( studentIndex != -1)
				{
					// A zero grade sum never counts as first place, so a class where every grade
					// is zero has no winner.
					if ( studentList[studentIndex].GradeSum == 0 )
					{
						return false;
					}
					// Ties count as first: with grade sums 4, 4 and 2, both students with 4 are
					// first.
					for (int i = 0; i < GetCountStudents(); i++)
					{
						if ( studentList[i].GradeSum > studentList[studentIndex].GradeSum )
						{
							return false;
						}
					}
				}
				else
				{
					return false;
				}
				return true;
			}
		}
		
		void TraceForOne(int index)
		{
			Debug.Log(studentList[index].StudentName+" "+studentList[index].ToString());
		}
		
		public void TraceForOne(string studentName)
		{
			int studentIndex = GetStudentInd(studentName);
			if ( studentIndex != -1)
			{
				TraceForOne(studentIndex);
			}
			else
			{
				Debug.Log("Student name is missing");
			}
		}
		
		public void TraceForAll()
		{
			for (int i = 0; i < studentList.Count; i++)
			{
				TraceForOne(i);
			}
		}
		
		public void TraceForAllSimple()
		{
			for (int i = 0; i < studentList.Count; i++)
			{
				Debug.Log(studentList[i].StudentName+" "+studentList[i].GradeSum);
			}
		}
		
		/// <summary>
		/// Writes debug output for two fixed names, for every student and for the fastest-student
		/// table, all while holding lockThis.
		/// </summary>
		public void Trace()
		{
			lock (lockThis)
			{
				TraceForOne("testStudent0");
				TraceForOne("missing");
				TraceForAll();
				TraceForAllSimple();
				Debug.Log(firstPassList.ToString(this));
			}
		}
		
        /// <summary>
        /// Получить имя ученика, по его идентификатору
        /// Pending - если он;и некорректны
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
		public string GetStudentNameByID(int id)
		{
			// -1 maps to "Pending"; any other value indexes studentList directly, so it must be a
			// valid student index.
			if ( id != -1 )
			{
				return studentList[id].StudentName;
			}
			return "Pending";
		}
		
		public string GetFastestStudentName(int questionNumber)
		{
			// Returns an empty string rather than "Pending" for questions with no pass, and
			// GetCountFast relies on this to skip them.
			int studentNumber = firstPassList.GetFastestStudentID(questionNumber);
			
			if ( studentNumber == -1 )
			{
				return string.Empty;
			}
			return GetStudentNameByID(studentNumber);
		}

        /// <summary>
        /// Упаковка в бинарный буфер
        /// </summary>
        /// <returns></returns>
		public DataBuffer ToBuffer()
		{
			DataBuffer buffer = new DataBuffer();	
			
			lock (lockThis)
			{
				// Layout is an Int32 student count, one AddData block per student, the
				// FirstPassList block, and then presentation.questionID; Import reads in the same
				// order.
				buffer.Add(studentList.Count);

				for (int i = 0; i < studentList.Count; i++)
				{
					buffer.AddData(studentList[i].ToBuffer());
				}

				buffer.AddData(firstPassList.ToBuffer());

				buffer.Add(presentation.questionID);	
				
				// Serializing counts as publishing, so HaveChanges stays false until the next
				// AddResult.
				m_hasChanges = false;
			}
			
			return buffer;
		}
		
        /// <summary>
        /// Упаковка в массив байт
        /// </summary>
        /// <returns></returns>
		public byte[] ToByteArray()
		{
			return ToBuffer().GetBuffer();
		}

        /// <summary>
        /// Утсановка состояния из массива байт
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="bufferSize"></param>
		public void Import(byte[] buffer, uint bufferSize)
		{
			lock (lockThis)
			{
				DataReader dataReaderImport = new DataReader(buffer);
				
				Int32 count = 0;
				if (!dataReaderImport.Read(ref count))
				{
					Debug.Log("DataReader Read error");
					throw new System.Exception("DataReader Read error");
				}	
				// A negative count throws; a count of zero yields an empty student list.
				if ( count >= 0 )
				{
					studentList = new List<StudentTestsResult>();
					for (int i = 0; i < count; i++)
					{
						uint arraySize = 0;
						// A uint precedes each student block; it is consumed here so that
						// StudentTestsResult.Import starts at the block itself.
						if (!dataReaderImport.Read(ref arraySize))
						{
							throw new System.Exception("DataReader Read error");
						}
						
						studentList.Add(new StudentTestsResult(string.Empty));
						studentList[i].Import(dataReaderImport);
					}
				}
				else
				{
					throw new System.Exception("Student count is less than zero"); 
				}
				
				// The same uint prefix is consumed ahead of the FirstPassList block.
				uint firstPassListSize = 0;
				if (!dataReaderImport.Read(ref firstPassListSize))
				{
					Debug.Log("DataReader Read error");
					throw new System.Exception("DataReader Read error");
				}
				
				firstPassList.Import(dataReaderImport);
				
				Int32 questionID = 0;
				if (!dataReaderImport.Read(ref questionID))
				{
					Debug.Log("DataReader Read error dataReaderImport.Read(ref questionID");
					throw new System.Exception("DataReader Read error dataReaderImport.Read(ref questionID");
				}
				// The imported question ID can only raise presentation.questionID, never lower it.
				if ( questionID > presentation.questionID )
				{
					presentation.questionID = questionID;
				}
				
			}
		}
		
		public void Import(DataBuffer buffer)
		{
			// Forwards the buffer's bytes and size to the byte-array overload.
			Import(buffer.GetBuffer(), buffer.GetBufferSize());
		}
		
    }
    /// <summary>
    /// Компаратор для установления первенства и последней позиции в рейтинге
    /// </summary>
    class CompareStudentResults : IComparer<StudentTestsResult>
    {
        public CompareStudentResults()
        {
        }
        /// <summary>
        /// Because the parameters are named in reverse, the result is second minus first. Grade
        /// sums 5 and 3 give 3-5 = -2, so the student with 5 sorts first; equal sums fall back to
        /// CountFast in the same way.
        /// </summary>
        public int Compare(StudentTestsResult obj2, StudentTestsResult obj1)
        {
            if (obj1.GradeSum == obj2.GradeSum)
            {
                // оценки равны? изменяем порядок
                return obj1.CountFast - obj2.CountFast;
            }

            // вернем стандартный порядок
            return obj1.GradeSum - obj2.GradeSum;
        }
    }
    
    /// <summary>
    /// Компаратор для установления последнего места
    /// </summary>
    class CompareStudentLastResults : IComparer<StudentTestsResult>
    {
    	public CompareStudentLastResults()
    	{
    	}
    	public int Compare(StudentTestsResult obj2, StudentTestsResult obj1)
    	{
			// Same reversal, so the higher GetLastResult sorts first.
			return obj1.GetLastResult - obj2.GetLastResult;
    	}
    }
}
