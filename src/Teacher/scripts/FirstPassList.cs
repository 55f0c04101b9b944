/*
 * Records, per question number, which student gave the earliest correct answer, and serializes
 * that table. AddPassResult grows a list indexed by question, padding it with -1, and keeps a
 * separate per-question minimum answer order; it replaces the stored student only when a pass
 * arrives with a smaller order. Renumber rewrites the stored student indices after the owning
 * student list is reordered. ToBuffer and Import write and read a count followed by one int per
 * question.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Server;

namespace Assets.Teacher.scripts
{
	
	public class FirstPassList
    {
        /// <summary>
        /// Index is the question number; the value is the student index of the fastest pass, or -1
        /// when none is recorded.
        /// </summary>
        List<int> list = new List<int>();
		Dictionary<int, int> minStudentOrder = new Dictionary<int, int>();
		
		public FirstPassList()
		{
		}
		
		public void AddPassResult(int studentNumber, int questionNumber, int anAnswerOrderNum)
		{
			// Pads with -1 so the question index is valid; for questionNumber 3 on an empty list,
			// slots 0 to 3 are added.
			while ( list.Count < (questionNumber+1) )
			{
				list.Add(-1);
			}
			
			Debug.Log("questionNumber "+questionNumber+" studentNumber "+studentNumber+" anAnswerOrderNum "+anAnswerOrderNum);
			// Each question keeps its own minimum; the first pass recorded for a question always wins.
			int minOrder;
			// A pass with an equal order keeps the student already stored, and a smaller order
			// replaces it: order 2 for student 3, then order 0 for student 5, leaves student 5.
			if ( !minStudentOrder.TryGetValue(questionNumber, out minOrder) || minOrder > anAnswerOrderNum ) 
			{
				minStudentOrder[questionNumber] = anAnswerOrderNum;
				list[questionNumber] = studentNumber;
			}
			Debug.Log("minStudentOrder "+minStudentOrder[questionNumber]);
				
		}
		
		/// <summary>
		/// Student indices change: an entry i becomes newIndexOf[i]; -1 stays.
		/// </summary>
		public void Renumber(List<int> newIndexOf)
		{
			for (int i = 0; i < list.Count; i++)
			{
				// -1 entries are skipped, since they are not indices into newIndexOf.
				if ( list[i] >= 0 )
				{
					list[i] = newIndexOf[list[i]];
				}
			}
		}
		
		public int GetFastestStudentID(int questionNumber)
		{
			// Questions beyond the padded list report -1, the same as questions with no pass.
			if ( list.Count <= questionNumber )
			{
				return -1;
			}
			
			return list[questionNumber];
		}
		
		public string ToString(ResultKeeper rk)
		{
			string str = string.Empty;
			for (int i = 0; i < list.Count; i++)
			{
				if ( i != 0 )
				{
					str += " ";
				}
				str += rk.GetStudentNameByID(list[i]);
			}
			return str;
		}
		
		public DataBuffer ToBuffer()
		{
			DataBuffer buffer = new DataBuffer();
			buffer.Add(list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				buffer.Add(list[i]);
			}
			return buffer;
		}
		
		public void Import(DataReader dataReader)
		{
			// Reads the layout ToBuffer writes, an Int32 count and then that many ints; any short
			// read logs and throws.
			Int32 count = 0;
			if (!dataReader.Read(ref count))
			{
				Debug.Log("DataReader Read error");
				throw new System.Exception("DataReader Read error");
			}
			
			list = new List<int>();
			
			for (int i = 0; i < count; i++)
			{
				int fastID = 0;
				if (!dataReader.Read(ref fastID))
				{
					Debug.Log("DataReader Read error");
					throw new System.Exception("DataReader Read error");
				}
				list.Add(fastID);
			}				

		}
		
		public int GetCount
		{
			get {return list.Count;}
		}
	}
}
