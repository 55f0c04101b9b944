/*
 * Holds one student's per-question outcomes and a running count of passes, and derives a display
 * colour from the student's name. It writes the record as a binary buffer or as tab- or
 * semicolon-separated lines, and reads it back from a reader. Questions are stored by number, so
 * SetTestResult pads the list with Pending, and the export lines and percentages skip index 0.
 * ToBuffer and Import use the same field order, and Import regenerates the colour from the name it
 * reads.
 */
using System;
using System.Collections.Generic;
using Assets.Server;
using UnityEngine;

namespace Assets.Teacher.scripts
{
	/// <summary>
	/// Результаты ученика
	/// </summary>
	public class StudentTestsResult
	{
        /// <summary>
        /// Имя ученика
        /// </summary>
		private string		        studentName = string.Empty;
        
        /// <summary> "Оценка" ученика - определяем по количеству правильных решений
        /// </summary>
        private int                 gradeSum = 0;
        /// <summary>
        /// Number of fast solutions. It is set only through SetCountFast or Import and is written
        /// out as is.
        /// </summary>
        private int                 countFast = 0;

		/// <summary>
		/// Points for a fail (0) and a pass (1), so a gradeSum changed only through SetTestResult
		/// equals the number of Pass entries.
		/// </summary>
		private static readonly int failGrade = 0;
		private static readonly int passGrade = 1;

		/// <summary>
		/// Filled by GenerateColor; each component ends up between 0 and 255.
		/// </summary>
		private uint						colorR, colorG, colorB;
		private List<TestResultEnum> testResults = new List<TestResultEnum>();
		
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="studentName">Имя ученика</param>
		public StudentTestsResult(string studentName)
		{
			this.studentName = studentName;
			GenerateColor();
		}

        /// <summary>
        /// Adds each character shifted left by 2*i+1 bits, because shift binds more loosely than +
        /// and *. Sums wrap in the default unchecked context. Example: "AB" gives 65&lt;&lt;1 +
        /// 66&lt;&lt;3 = 130 + 528 = 658.
        /// </summary>
        public UInt32 GetHashCode(string str)
        {
            UInt32 hash = 0;
            for (int i = 0; i < str.Length; i++)
            {
                hash = hash + ((UInt32)str[i] << 2 * i + 1);
            }
            return hash;
        }

        /// <summary>
        /// Plain sum of character codes; "AB" gives 131.
        /// </summary>
        public UInt32 GetHashCode2(string str)
        {
            UInt32 hash = 0;
            for (int i = 0; i < str.Length; i++)
            {
                hash = hash + str[i];
            }
            return hash;
        }

		/// <summary>
		/// Генерация цвета
		/// </summary>
		public void GenerateColor()
		{
            UInt32 hashCode1 = GetHashCode(studentName);
            UInt32 hashCode2 = GetHashCode2(studentName);

            // colorG = 255 - (x % 255) is never 0, so the scale factor below is always finite. For
            // "AB": R = 789 % 255 = 24, G = 255 - 86198 % 255 = 247, B = 432964 % 255 = 229.
            colorR = (hashCode1 + hashCode2) % 255;
            colorG = 255 - (hashCode1 * hashCode2) % 255;
            colorB = (hashCode1 * hashCode1) % 255;


			// Each ratio is how far that component could grow before reaching 255. The smallest
			// ratio, applied to all three, lifts the largest component to 255 and keeps the
			// proportions. A zero R or B gives infinity, which never becomes the minimum.
			float   rrr = 255.0f / colorR;
			float   ggg = 255.0f / colorG;
			float   bbb = 255.0f / colorB;
		    float   mmm = (rrr > ggg) ? ggg : rrr;
		    mmm = (mmm > bbb) ? bbb : mmm;

			// For "AB" the factor is 255/247, about 1.032, so the components become 25, 255 and
			// 236 after rounding to the nearest integer.
			colorR = Convert.ToUInt32(colorR * mmm);
			colorG = Convert.ToUInt32(colorG * mmm);
			colorB = Convert.ToUInt32(colorB * mmm);
		}

        public void SetCountFast(int count)
        {
            countFast = count;
        }
		
		/// <summary>
		/// Имя ученика
		/// </summary>
		public string StudentName
		{
			get { return studentName; }
		}
		
		/// <summary>
		/// Цветовая компонента R
		/// </summary>
		public uint r
		{
			get { return colorR; }
		}

		/// <summary>
		/// Цветовая компонента G
		/// </summary>
		public uint g
		{
			get { return colorG; }
		}

		/// <summary>
		/// Цветовая компонента B
		/// </summary>
		public uint b
		{
			get { return colorB; }
		}

		public int GetCount
		{
			get	{ return testResults.Count;	}
		}

		/// <summary>
		/// Получить результат для заданного вопроса
		/// </summary>
		/// <param name="questionNumber">Номер вопроса</param>
		/// <returns>Результат решения заданного вопроса</returns>
		public TestResultEnum GetTestResult(int questionNumber)
		{
			if ((questionNumber == 1) && (testResults.Count < questionNumber))
			{
				return TestResultEnum.Pending;
			}

			// Any question number without a stored entry reads as Pending; otherwise the stored
			// value at that index is returned.
			if ((testResults.Count > questionNumber) == false)
			{
				return TestResultEnum.Pending;
			}

			return testResults[questionNumber];
		}

        /// <summary>
        /// Установит результат для заданного вопроса
        /// </summary>
        /// <param name="questionNumber">Номер вопроса</param>
        /// <param name="result">Устанавливаемый результат</param>
		public void SetTestResult(int questionNumber, bool result)
		{
			// Padding with Pending makes index questionNumber exist. For example, an empty list
			// and question 3 give four entries, 0 to 3.
			while(testResults.Count < questionNumber + 1)
			{
				testResults.Add(TestResultEnum.Pending);
			}
			
			// The old grade is removed before the new one is added, so setting a question again
			// counts it once. Example: true and then false for question 2 moves gradeSum from 0 to
			// 1 and back to 0.
			if (testResults[questionNumber] != TestResultEnum.Pending)
			{
				if (testResults[questionNumber] == TestResultEnum.Pass)
				{
					gradeSum = gradeSum - passGrade;
				}
				else
				{
					gradeSum = gradeSum - failGrade;
				}
			}

			if (result == true)
			{
				testResults[questionNumber] = TestResultEnum.Pass;
				gradeSum = gradeSum + passGrade;
			}
			else
			{
				testResults[questionNumber] = TestResultEnum.Fail;
				gradeSum = gradeSum + failGrade;
			}
		}
		
		/// <summary>
		/// Получить сумму всех оценок
		/// </summary>
        /// <param name="maxQuestionCount">Количество заданий</param>
		/// <returns>Сумма всех оценок ученика</returns>
        public int GetGradeSum(int maxQuestionCount)
		{
			//gradeSum пересчитываем
			int tempGradeSum = 0;
			
			//начинаем с единицы потому что вопросы нумеруются с единицы
			maxQuestionCount = maxQuestionCount < (testResults.Count - 1) ? maxQuestionCount : (testResults.Count - 1);
			
			// Recounts passes from the list instead of using gradeSum, then caps the count at the
			// smaller of maxQuestionCount and Count-1. Example: [Pending, Pass, Fail, Pass] with
			// maxQuestionCount 5 gives a cap of 3 and a result of 2.
			for(int i = 0; i < testResults.Count; i++)
			{
				if (testResults[i] == TestResultEnum.Pass)
				{				
					++tempGradeSum;
				}
			}
			
			if (tempGradeSum > maxQuestionCount)
			{
				tempGradeSum = maxQuestionCount;
			}
			
			return tempGradeSum;
		}

		private string		TestResultEnumToString(TestResultEnum result)
		{
			if (result == TestResultEnum.Fail)
			{
				return "Fail";
			}
			
			if (result == TestResultEnum.Pass)
			{
				return "Pass";
			}
						
			return "Pending";
		}

		/// <summary>
		/// Byte codes shared by ToBuffer and Import: Pending 0, Fail 1, Pass 2. Any other byte
		/// reads back as Pending.
		/// </summary>
		private byte		TestResultEnumToByte(TestResultEnum result)
		{
			if (result == TestResultEnum.Fail)
			{
				return 1;
			}
			
			if (result == TestResultEnum.Pass)
			{
				return 2;
			}
			
			return 0;
		}

		private TestResultEnum	ByteToTestResultEnum(byte result)
		{
			if (result == 1)
			{
				return TestResultEnum.Fail;
			}
			if (result == 2)
			{
				return TestResultEnum.Pass;
			}
			return TestResultEnum.Pending;
		}

        /// <summary>
        /// Переводит данные о студенте в строку
        /// </summary>
        /// <returns>Строку с информацией об ученике</returns>
		public override string ToString()
		{
			// Each result as a word followed by a space, then gradeSum.
			string tmp = string.Empty;
			for(int i = 0; i < testResults.Count; i++)
			{
				tmp += TestResultEnumToString(testResults[i]) + " ";
			}
			tmp += gradeSum;
			
			return tmp;
		}

		public DataBuffer ToBuffer()
		{
			DataBuffer db = new DataBuffer();

			// Layout: name, result count, one byte per result, gradeSum, then countFast. Import
			// reads in the same order.
			db.AddUnicode(studentName);
			db.Add(testResults.Count);                      // сколько ответов
			for (int i = 0; i < testResults.Count; i++)
			{
				db.Add(TestResultEnumToByte(testResults[i]));
			}
			db.Add(gradeSum);                               // консем это кол-во ПРАВИЛЬНЫХ ОТВЕТОВ
            db.Add(countFast);                              // количество быстрых решений
			return db;
		}
		
		/// <summary>
		/// Получить tsv строчку которая описывает данного студента
		/// </summary>
		/// <returns>tsv строка</returns>
		public string GetTSVString()
		{
			string	temp = studentName;
			// Starts at index 1, and both Fail and Pending write 0. The line ends with countFast,
			// gradeSum, and gradeSum as a percentage of Count-1 questions; for example, 5 entries
			// and gradeSum 3 give 75%.
			for (int i = 1; i < testResults.Count; ++i)
			{
				if (testResults[i] == TestResultEnum.Pass)
				{
					temp = temp + "\t" + "1";
				}
				else
				{
					temp = temp + "\t" + "0";
				}
			}
            temp = temp + "\t" + countFast;
            temp = temp + "\t" + gradeSum;
            temp = temp + "\t" + gradeSum * 100.0f / (testResults.Count - 1) + "%";

			return temp;
		}

        /// <summary>
        /// Получить csv строчку которая описывает данного студента
        /// </summary>
        /// <returns>csv строка</returns>
        public string GetCSVString()
        {
            string temp = studentName;
            // Same columns as GetTSVString, separated by ';'.
            for (int i = 1; i < testResults.Count; ++i)
            {
                if (testResults[i] == TestResultEnum.Pass)
                {
                    temp = temp + ";" + "1";
                }
                else
                {
                    temp = temp + ";" + "0";
                }
            }
            temp = temp + ";" + countFast;
            temp = temp + ";" + gradeSum;
            temp = temp + ";" + gradeSum * 100.0f / (testResults.Count - 1) + "%";

            return temp;
        }

        /// <summary>
        /// Получить csv строчку (сокращённую версию) которая описывает данного студента
        /// </summary>
        /// <returns>csv строка</returns>
        public string GetCSVStringShort()
        {
            // Leaves out the per-question columns but keeps the same percentage over Count-1.
            string temp = studentName;
            temp = temp + ";" + countFast;
            temp = temp + ";" + gradeSum;
            temp = temp + ";" + gradeSum * 100.0f / (testResults.Count - 1) + "%";

            return temp;
        }

        /// <summary>
        /// Получить tsv строчку (сокращённую версию) которая описывает данного студента
        /// </summary>
        /// <returns>tsv строка</returns>
        public string GetTSVStringShort()
        {

            string temp = studentName;
            temp = temp + "\t" + countFast;
            temp = temp + "\t" + gradeSum;
            temp = temp + "\t" + gradeSum * 100.0f / (testResults.Count - 1) + "%";

            return temp;
        }

		public void	Import(DataReader dataReaderImport)
		{            
			dataReaderImport.ReadUnicode(ref studentName);
			Debug.Log("start import studentName=" + studentName);
			
            // The colour depends only on the name, so an imported student gets the same colour as
            // when the record was built.
            GenerateColor();

			int count = 0;

			// A failed read of the count, gradeSum or countFast is logged and then thrown.
			if (dataReaderImport.Read(ref count) == false)
			{
				Debug.Log("DataReader Read error");
				throw new Exception("DataReader Read error");
			}

            // The list is replaced, so imported results never mix with earlier ones, and gradeSum
            // is taken from the stream rather than recounted.
            testResults = new List<TestResultEnum>();
			
			for (int i = 0; i < count; ++i)
			{
				byte temp = 0;
				dataReaderImport.Read(ref temp);
				testResults.Add(ByteToTestResultEnum(temp));
			}
			
			if (dataReaderImport.Read(ref gradeSum) == false)
			{
				Debug.Log("DataReader Read error gradeSum");
				throw new Exception("DataReader Read error gradeSum");
			}

            if (dataReaderImport.Read(ref countFast) == false)
            {
                Debug.Log("DataReader Read error countFast");
                throw new Exception("DataReader Read error countFast");
            }

		}

        /// <summary>
        /// Сама оценка ученика
        /// </summary>
        public int GradeSum
        {
            get
            {
                return gradeSum;
            }

        }

        public int CountFast
        {
            get
            {
                return countFast;
            }
        }

        /// <summary>
        /// Получить результат последнего ответа ученика - 0 или 1. Используется в случае когда задания нет на сервере
        /// </summary>
        public int GetLastResult
        {
            get
            {
                // Reads the shared presentation.questionID and returns 1 for Pass and 0 for
                // anything else, including Pending.
                if (GetTestResult(presentation.questionID) == TestResultEnum.Pass)
                {
                    return passGrade;
                }
                else
                {
                    return failGrade;
                }
            }
        }
	}
}
