/*
 * Collects each student's drawn answer by name and queues one check task per answer in the shared
 * task manager. The first time all queued tasks report done, it sends the teacher's selected zones
 * and switches the presentation to the ratings state. Check or HardCheck starts a run by disabling
 * the drawers and creating tasks. Update must then be called every frame: it draws new answers
 * during the question-end state, queues tasks for answers that arrive later, and detects
 * completion. In multi-choice mode the teacher's texture is also split into separate zones by a
 * scanline flood fill, and these zones go to every task with the full zone projection.
 */
using System.Collections.Generic;
using Assets.common;
using Assets.common.draw;
using AssemblyCSharp;
using UnityEngine;

namespace Assets.Teacher.scripts
{
    /// <summary>
    /// Обработчик ответов учеников
    /// </summary>
    public class ResultAnalyser
    {			
		/// <summary>
		/// Set by CheckInternal and cleared by Update once every task in m_executingTask is done;
		/// completion is acted on only while this is true.
		/// </summary>
		private bool							m_calculateStart = false;
		/// <summary>
		/// Passed to every task created after it is set; tasks created earlier keep the value they
		/// were given.
		/// </summary>
		private int								m_questionID;
        /// <summary>
        /// Becomes true after the first completed run and never goes back to false here, so ratings
        /// are prepared once and Update keeps queuing tasks for answers that arrive afterwards.
        /// </summary>
        private bool                            m_calculateResultFirstEnd = false;


		/// <summary>
		/// Holds one entry per studentName (see FindStudentResult). Entries are never removed here,
		/// so their startingCalculate and alreadyDrawed flags stop a student from being queued or
		/// drawn twice.
		/// </summary>
		private List<StudentResult>				m_testResults = new List<StudentResult>();
		/// <summary>
		/// Tasks created since the last completed run. CalculateResultEnded polls them, and they
		/// are cleared once all are done.
		/// </summary>
		private List<CalculateResultTask>		m_executingTask = new List<CalculateResultTask>();
		
        #region public

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public ResultAnalyser()
        {
        }
		
		/// <summary>
		/// Обновить
		/// </summary>
		public void Update()
		{
            // Draws only answers not yet drawn, so calling this every frame adds each newly
            // arrived answer once instead of redrawing them all.
            if (presentation.state == presentation.TEACHER_QUESTION_END_STATE)
            {
                //отображение ответов для выделения зон
                presentation.ShowObject("studentForCheckDraw", true);

                ResultsDrawer drawerStudentForCheck = GameObject.Find("studentForCheckDraw").GetComponent<ResultsDrawer>();
                for (int i = 0; i < m_testResults.Count; i++)
                {
                    if (m_testResults[i].alreadyDrawed == false)
                    {
                        drawerStudentForCheck.DrawAnswer(m_testResults[i].drawedAnswer);
                        m_testResults[i].alreadyDrawed = true;
                    }
                }
            }
            else
            {
            }

            //Проверка нужно ли создавать задания если получили ответы во время расчётов
            if (m_calculateResultFirstEnd == true)
            {
                // Answers received after the first run finished get tasks here. m_calculateStart
                // stays false, so their completion does not lead to another ratings step.
                CreateCalculateTasksIfNeeded();
            }

            //если все ответы проверены, отображаем результаты в рейтингах
            if (CalculateResultEnded() == true && m_calculateStart == true)
            {
                // CalculateResultEnded is true for an empty task list, so a check started with no
                // answers reaches this block on the next Update and still goes to ratings.
                Debug.Log("CalculateResultEnded");

                // Runs only on the first completion; m_calculateResultFirstEnd is set right after
                // and is never reset here.
                if (m_calculateResultFirstEnd == false)
                {                    
                    PrepareForShowRatings();
                }

                m_calculateResultFirstEnd = true;
                m_calculateStart = false;
                m_executingTask.Clear();                
            }
		}

        /// <summary>
        /// Проверка без вопросов
        /// </summary>
        public void HardCheck()
        {
            // Starts checking even when the teacher has drawn nothing, unlike Check.
            CheckInternal();
        }
		
		/// <summary>
		/// Проверка ответов
		/// </summary>
		public void Check()
		{
			// When the teacher has drawn nothing, no tasks are started and the left panel shows
			// its empty notification instead.
			if (GameObject.Find("teachDraw").GetComponent<TeachDrawer>().HasAnyDrawed() == true)
			{
                CheckInternal();
			}
			else
			{
                GameObject.Find("Main Camera").GetComponent<presentationLeftPanel>().ShowEmptyNotification();
			}
		}

        /// <summary>
        /// Подготовка к отображению окна рейтингов
        /// </summary>
        private void PrepareForShowRatings()
        {
            Debug.Log("PrepareForShowRatings");
            // The full binary state of the teacher's drawing is sent to the test session before
            // the state changes to the ratings window.
            BinaryStateGenerator gen = GameObject.Find("teachDraw").GetComponent<TeachDrawer>().GetFullBinaryState();
            Participator.Instance.GetTestsSession().SendTecherSelectedZonesBinaryState(gen.GetBuffer(), gen.GetBufferSize());
            presentation.state = presentation.TEACHER_QUESTION_SHOW_RESULT_STATE; //переходим к окну рейтингов
        }
		
		/// <summary>
		/// Устанавливаем номер текущего вопроса
		/// </summary>
		public void SetQuestionID(int aQuestionID)
		{
			m_questionID = aQuestionID;
		}

		/// <summary>
		/// Устанавливаем новый ответ ученика
		/// </summary>
		/// <param name="aResult">Данные ответа</param>
		public void SetStudentAnswer(StudentResult aResult)
		{
			// Replaces the stored answer reference. It does not reset startingCalculate or
			// alreadyDrawed, so a student who is already queued or drawn is not checked or drawn
			// again for the new answer.
			StudentResult tempSR = FindStudentResult(aResult);
			if (tempSR == null)
			{
				m_testResults.Add(aResult);
			}
			else
			{
				tempSR.drawedAnswer = aResult.drawedAnswer;
			}
		}

        /// <summary>
        /// Обновляем ответ ученика
        /// </summary>
        /// <param name="aResult">Данные ответа</param>
        public void UpdateStudentAnswer(StudentResult aResult)
        {
            StudentResult tempSR = FindStudentResult(aResult);
            if (tempSR == null)
            {
                m_testResults.Add(aResult);
            }
            else
            {
                // Copies the full state into the existing answer object instead of replacing the
                // reference, so other holders of that same object see the new state.
                tempSR.drawedAnswer.SetFullState(aResult.drawedAnswer.GetFullState());
            }
        }

		/// <summary>
		/// Найти ответы ученика
		/// </summary>
		/// <param name="aResult">Результат ученика в котором мы хотим найти ответ</param>
		/// <returns>Результат ученика</returns>
		public StudentResult FindStudentResult(StudentResult aResult)
		{
            for (int i = 0; i < m_testResults.Count; i++)
			{
                // Matches on name only. The first match wins, and null means the student has no
                // entry yet.
                if (m_testResults[i].studentName == aResult.studentName)
				{
					return m_testResults[i];
				}
			}
			
			return null;
		}

        /// <summary>
        /// Начинаем выделять зоны ответов учеников
        /// </summary>
        public void StartSelectZones()
        {
            // Clears the drawer and redraws every stored answer, marking each one drawn so Update
            // does not draw it a second time.
            ResultsDrawer drawerStudentForCheck = GameObject.Find("studentForCheckDraw").GetComponent<ResultsDrawer>();
            drawerStudentForCheck.ClearAll();

            //Отображение всех ответов учеников
            for (int i = 0; i < m_testResults.Count; i++)
            {
                drawerStudentForCheck.DrawAnswer(m_testResults[i].drawedAnswer);
                m_testResults[i].alreadyDrawed = true;
            }
        }

        #endregion

        #region private

		/// <summary>
		/// Проверка ответов
		/// </summary>
		private void CheckInternal()
		{
			TeachDrawer drawTeach = GameObject.Find("teachDraw").GetComponent<TeachDrawer>();
            // Both drawers are disabled before CreateCalculateTasksIfNeeded captures the teacher
            // texture.
            GameObject.Find("touchForCheckDraw").GetComponent<TouchDrawer>().SetEnabled(false);
            drawTeach.SetEnabled(false);

            //создаём задания если ещё не создали
            CreateCalculateTasksIfNeeded();

			// Set after the tasks exist, so the next Update polls a filled task list.
			m_calculateStart = true;
		}

		/// <summary>
		/// Создать задания для определения результата если ещё не создали
		/// </summary>
		private void CreateCalculateTasksIfNeeded()
		{
			//создаём задания если ещё не создали
            if (HaveNotCalculatedResults() == false)
			{
				// Returns before the teacher's texture is read when every stored answer already
				// has a task.
				return;
			}

            TeachDrawer drawTeach = GameObject.Find("teachDraw").GetComponent<TeachDrawer>();
            TextureDataContainer texTeach = new TextureDataContainer();
            Texture2D textTeach = (Texture2D)GameObject.Find("teachDraw").GetComponent<GUITexture>().texture;
            // The teacher's texture is wrapped once. The same container, with the drawn rectangle,
            // is shared by every task created in this call.
            texTeach.totalTexture = new Texture2DForMultiThread(textTeach, true);
			texTeach.drawedRect = drawTeach.DrawedRect;
            // The flag is true when the teacher's drawer is in CORRECT_SELECT mode, else false.
            CreateCalculateTasks(texTeach, drawTeach.SelectMode == DrawSelectMode.CORRECT_SELECT);
		}

        private bool HaveNotCalculatedResults()
        {
            for (int i = 0; i < m_testResults.Count; ++i)
            {
                if (m_testResults[i].startingCalculate == false)
                {
                    return true;
                }
            }

            return false;
        }
		
		/// <summary>
		/// Создать задания для определения результата
		/// </summary>
		/// <param name="aRightTextureContainer">Текстура правильного ответа</param>
		/// <param name="aSelectMode">Если true - значит, выделить надо правильный ответ ответ</param>
		private void CreateCalculateTasks(TextureDataContainer aRightTextureContainer, bool aSelectMode)
		{
            byte[,] byteZonePixels;
            List<byte[,]> teacherLayers = new List<byte[,]>();
            // The 0/1 projection is built on every call. Separate zones are built only in
            // multi-choice mode; otherwise the list stays empty, and only the multi-choice
            // overload of SetDrawHandlerForCheck receives the projection and zones.
            byteZonePixels = GetByteProection(aRightTextureContainer);
            if (presentation.multiChoiceMode == true)
            {
                teacherLayers = GetIndependZones(ref byteZonePixels);
            }



			//берём все ответы которые есть на данный момент
			for (int i = 0; i < m_testResults.Count; ++i)
			{
				//если задание было создано раньше - его не трогаем
				if (m_testResults[i].startingCalculate == true)
				{
					continue;
				}

				// The flag is set before the task is queued, so later calls skip this answer even
				// if they happen before the task finishes.
				m_testResults[i].startingCalculate = true;
				CalculateResultTask task = new CalculateResultTask();
                if (presentation.multiChoiceMode == true)
                {
                    task.SetDrawHandlerForCheck(
                        m_testResults[i].drawedAnswer,
                        aRightTextureContainer,
                        aSelectMode,
                        m_testResults[i].studentName,
                        m_questionID,
                        m_testResults[i].answerOrderNum, byteZonePixels, teacherLayers);
                }
                else
                {
                    task.SetDrawHandlerForCheck(
                        m_testResults[i].drawedAnswer,
                        aRightTextureContainer,
                        aSelectMode,
                        m_testResults[i].studentName,
                        m_questionID,
                        m_testResults[i].answerOrderNum);
                }


				// The task is tracked both by the task manager and by m_executingTask, which
				// CalculateResultEnded polls.
				TaskManager.Instance.AddTask(task); //добавляем в менеджера задач
				m_executingTask.Add(task);
			}
		}

		
		/// <summary>
		/// Scans every pixel column by column. Each set pixel not yet claimed by an earlier zone
		/// seeds a flood fill, and each fill becomes its own full-size layer. Example: two separate
		/// blobs give two layers, each width×height bytes, holding 1 only inside its own blob.
		/// </summary>
		List<byte[,]> GetIndependZones(ref byte[,] byteTextures)
		{
            List<byte[,]> teacherLayers = new List<byte[,]>();
            int textureWidth = byteTextures.GetLength(0);
            int textureHeight = byteTextures.GetLength(1);

            // Shared by all fills in this call; it marks pixels already placed in some zone so
            // they never seed a second layer.
            byte[,] arrayOfBusyes = new byte[textureWidth, textureHeight];
            for (int i = 0; i < textureWidth; i++)
            {
                for (int j = 0; j < textureHeight; j++)
                {

                    if (byteTextures[i, j] == 0)
                    {
                        continue;
                    }
                    if (arrayOfBusyes[i, j] == 1)
                    {
                        continue;
                    }
                    else
                    {
                        //начинаем искать незаполненную зону
                        byte[,] oneZone = GetSingleTeacherZone(byteTextures, i, j, textureWidth, textureHeight, ref arrayOfBusyes);
                        teacherLayers.Add(oneZone);

                    }
                }
            }
            return teacherLayers;
        }

        /// <summary>
        /// Scanline flood fill from (i, j) over pixels equal to 1. Each popped seed is extended
        /// left and right along its row, and the filled run is copied into a fresh layer. One seed
        /// is pushed per stretch of unfilled zone pixels in the rows above and below. Every reached
        /// pixel is also marked in arrayOfBusyes.
        /// </summary>
        private byte[,] GetSingleTeacherZone(byte[,] aZonesPixels, int i, int j, int textureWidth, int textureHeight, ref byte[,] arrayOfBusyes)
        {

            // Find the first 'busy' cell in provided template array
            Stack<ResultChecker.Coords> coordsStack = new Stack<ResultChecker.Coords>();
            byte[,] oneZone = new byte[textureWidth, textureHeight]; //Если это первый слой - Заполняем его;

            int widthLeft;
            int widthRight;
            bool isZoneCompleted = false;
            coordsStack.Push(new ResultChecker.Coords(i, j));
            oneZone[i, j] = aZonesPixels[i, j];
            arrayOfBusyes[i, j] = 1;

            while (coordsStack.Count > 0)
            {

                // get the next coords from the stack
                ResultChecker.Coords curCoords = coordsStack.Pop();
                // The left walk starts one pixel left of the seed and the right walk at the seed,
                // so the seed pixel is visited once.
                widthLeft = curCoords.x - 1;
                widthRight = curCoords.x;

                // Clamping keeps the first reads of the walks inside the texture when the seed
                // lies on the left or right edge.
                if (widthLeft < 0) widthLeft = 0;
                if (widthRight < 0) widthRight = 0;
                if (widthRight >= textureWidth) widthRight = textureWidth - 1;
                if (widthLeft >= textureWidth) widthLeft = textureWidth - 1;


                // Go back left until null template or left-edge reached
                while (aZonesPixels[widthLeft, curCoords.y] == 1)
                {
                    // set the 'declared' and 'busy'
                    oneZone[widthLeft, curCoords.y] = aZonesPixels[widthLeft, curCoords.y];
                    arrayOfBusyes[widthLeft, curCoords.y] = 1;
                    widthLeft--;

                    if (widthLeft < 0) break;

                }


                // Go right until template is null-'busy' or right-edge is reached
                while (aZonesPixels[widthRight, curCoords.y] == 1)
                {
                    oneZone[widthRight, curCoords.y] = aZonesPixels[widthRight, curCoords.y]; //declar to be free position
                    arrayOfBusyes[widthRight, curCoords.y] = 1;
                    widthRight++;
                    if (widthRight >= textureWidth) break;
                }

                // Now scan up and down, saving start-stop of the current line

                bool bRunning;

                // move up
                bRunning = false;
                // After both walks, widthLeft and widthRight sit on the first non-zone pixels (or
                // -1 and width), so this range is exactly the run just filled. Example: zone
                // pixels at x=3..6 with seed x=4: the left walk marks 3 and stops at 2, the right
                // walk marks 4..6 and stops at 7, so index runs from 6 down to 3.
                for (int index = widthRight - 1; index > widthLeft; index--)
                {
                    if (curCoords.y - 1 < 0) break;
                    if (aZonesPixels[index, curCoords.y - 1] == 1 && oneZone[index, curCoords.y - 1] != 1) // if this is free position
                    {
                        // bRunning pushes one seed per stretch of unfilled zone pixels in the
                        // adjacent row, not one per pixel; a gap resets it.
                        if (!bRunning)
                        {
                            coordsStack.Push(new ResultChecker.Coords(index, curCoords.y - 1));
                            arrayOfBusyes[index, curCoords.y - 1] = 1;
                            bRunning = true;
                        }
                    }
                    else
                    {
                        bRunning = false;
                    }
                }
                // move down

                bRunning = false;
                for (int index = widthRight - 1; index > widthLeft; index--)
                {
                    // The top and bottom rows have no neighbour row, so the vertical scans stop
                    // there.
                    if (curCoords.y + 1 >= textureHeight) break;
                    if (aZonesPixels[index, curCoords.y + 1] == 1 && oneZone[index, curCoords.y + 1] != 1)
                    {
                        if (!bRunning)
                        {
                            coordsStack.Push(new ResultChecker.Coords(index, curCoords.y + 1));
                            arrayOfBusyes[index, curCoords.y + 1] = 1;
                            bRunning = true;
                        }
                    }
                    else
                    {
                        bRunning = false;
                    }
                }
            }

            return oneZone;
        }

        private byte[,] GetByteProection(TextureDataContainer aRightTex)
		{
			Color32[]	rightT = (aRightTex.totalTexture).GetPixels();
			int			widthRightTextute = aRightTex.totalTexture.GetWidth();
			int			heightRightTextute = aRightTex.totalTexture.GetHeight();
            byte[,] arrayOfZones = new byte[widthRightTextute, heightRightTextute];

            for (int i = 0; i < rightT.Length; i++)
            {
                // Pixels come row by row: index i maps to x = i % width and y = i / width. For
                // example, width 4 and i = 9 give (1, 2). Any colour other than
                // BACKGROUND_CHECK_COLOR counts as a zone.
                int widthCoord = i % widthRightTextute;
                int heightCoord = i / widthRightTextute;

                if (GlobalManager.CompareColors(ref rightT[i], ref DrawColors.BACKGROUND_CHECK_COLOR) == false)
                {
                    arrayOfZones[widthCoord, heightCoord] = 1;

                }
                else
                {
                    arrayOfZones[widthCoord, heightCoord] = 0;
                }

            }

            return arrayOfZones;
		}


        /// <summary>
        /// Проверить что проверка окончена
        /// </summary>
        /// <returns>Истина если проверка окончена</returns>
        private bool CalculateResultEnded()
        {
			// Also true when no tasks are queued.
			for (int i = 0; i < m_executingTask.Count; ++i)
			{
				if (m_executingTask[i].IsDone() == false)
				{
                    return false;
				}
			}
            return true;
        }

        #endregion
    }
}
