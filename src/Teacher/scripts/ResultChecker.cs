using System;
using Assets.common;
using Assets.common.draw;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

namespace Assets.Teacher.scripts
{
    public class ResultChecker
    {
        /// <summary>
        /// x is the column and y the row, matching the [width, height] indexing of the byte arrays.
        /// </summary>
        public struct Coords
        {
            public int x;
            public int y;
            public Coords(int aX, int aY) { x = aX; y = aY; }
        }

        #region public
		
		/// <summary>
		/// Конструктор
		/// </summary>
        public ResultChecker()
		{
		}

        /// <summary>
        /// Сравнить 2 текстуры
        /// </summary>
        /// <param name="aRightTex">Правильный ответ</param>
        /// <param name="aByteRightTex">Проекция зон правильного ответа</param>
        /// <param name="teacherBytes">Отдельные зоны учителя</param>
        /// <param name="aCheckingTex">Ответ ученика</param>
        /// <param name="aCorrectZones">Если true - то сравнивать надо выбранные правильные зоны, в остальных случаях выделенные зоны</param>
        /// <returns>Результат проверки, истина если ответ правильный</returns>
        public bool Compare2Textures(TextureDataContainer aRightTex, byte[,] aByteRightTex, List<byte[,]> teacherBytes, TextureDataContainer aCheckingTex, bool aCorrectZones)
        {
            //если ученик не выделил ничего - сразу выходим, результат не правильный
            if (aCheckingTex.drawedRect.width == 0 || aCheckingTex.drawedRect.height == 0)
            {
                // An empty student selection always fails, even when the teacher marked nothing.
                return false;
            }

            if (aRightTex.drawedRect.width == 0 || aRightTex.drawedRect.height == 0)
            {
                // If the teacher marked nothing, any non-empty student selection passes.
                return true;
            }

            Color32[] aCheckingPixels = aCheckingTex.totalTexture.GetPixels();
            Color32[] aZonesPixels = aRightTex.totalTexture.GetPixels();

            int				w = aRightTex.totalTexture.GetWidth();
            int				h = aRightTex.totalTexture.GetHeight();
            // The teacher texture's size is used for the student pixels too, so both textures must
            // have the same dimensions.
            bool result = CheckTwoArray(
                teacherBytes, aByteRightTex,
                aCheckingPixels, aCorrectZones, w, h);

            return result;
        }

        /// <summary>
        /// Сравнить 2 текстуры попиксельно
        /// </summary>
        /// <param name="aRightTex">Правильный ответ</param>
        /// <param name="aCheckingTex">Ответ ученика</param>
        /// <param name="aCorrectZones">Учитывать только правильно выбранные</param>
        /// <returns>Результат проверки, истина если ответ правильный</returns>
        public bool Compare2Textures(TextureDataContainer aRightTex, TextureDataContainer aCheckingTex, bool aCorrectZones)
        {
            //если ученик не выделил ничего - сразу выходим, результат не правильный
            if (aCheckingTex.drawedRect.width == 0 || aCheckingTex.drawedRect.height == 0)
            {
                return false;
            }

            if (aRightTex.drawedRect.width == 0 || aRightTex.drawedRect.height == 0)
            {
                return true;
            }

            Color32[] aCheckingPixels = aCheckingTex.totalTexture.GetPixels();
            Color32[] aZonesPixels = aRightTex.totalTexture.GetPixels();
            Debug.Log("compare bitmap");
            return CheckTwoArray(aCheckingPixels, aZonesPixels, aCorrectZones);
        }

        /// <summary>
        ///1. Переводим выделение ученика в байтовую проекцию и считаем долю пикселей, попавших в зоны учителя
        ///2. Если доля не меньше порога - проверяем, что ученик коснулся каждой зоны учителя
        /// </summary>
        bool CheckTwoArray(List<byte[,]> teacherByteZones, byte[,] aZonesPixelsByte, Color32[] aChekingPixels, bool aCorrectZones, int textureWidth, int textureHeight)
        {
            List<bool> tZoneHazSZone = new List<bool>();
            ///формируем слои для проверки бит проекций вместо Color32
            byte[,] oneLayerOfZone = new byte[textureWidth, textureHeight];
            byte[,] aChekingPixelsByte = new byte[textureWidth, textureHeight];


            // At least 95% of the student's painted pixels must fall inside the teacher's zones.
            // For example, 190 inside and 10 outside gives 0.95 and passes, while 189 inside and
            // 11 outside gives 0.945 and fails.
            float ZERO_AMERCIMENT = 0.95f;

            float drewedColorChecking = 0;
            float backgroundColorChecking = 0;

            for (int x = 0; x < aChekingPixels.Length; ++x)
            {
                int widthCoord = x % textureWidth;
                int heigthCoord = x / textureWidth;


                //Если по данному пикселю ученик выделял хоть что-либо
                if (GlobalManager.CompareColors(ref aChekingPixels[x], ref DrawColors.TRANSPARENT_COLOR) == false)
                {
                    aChekingPixelsByte[widthCoord, heigthCoord] = 1;


                    if (aZonesPixelsByte[widthCoord, heigthCoord] == 1)
                    {
                        drewedColorChecking = drewedColorChecking + 1; //считаем количество поapопавших в зону пикселей
                    }
                    else
                    {
                        backgroundColorChecking = backgroundColorChecking + 1;
                    }
                }
                else
                {
                    aChekingPixelsByte[widthCoord, heigthCoord] = 0;
                }
            }

            // If the student painted nothing, the ratio is 0/0, which is NaN. NaN never satisfies
            // >=, so the answer fails.
            if ((drewedColorChecking / (drewedColorChecking + backgroundColorChecking)) >= ZERO_AMERCIMENT)
            {


                // Passing the ratio is not enough in multi-zone mode: every teacher zone must
                // share at least one pixel with the student's selection. An empty zone list passes
                // automatically.
                teacherByteZones.ForEach(
                    oneZone =>
                    {
                        tZoneHazSZone.Add(CheckTwoArray(ref oneZone, ref aChekingPixelsByte));
                    }
             );

                if (tZoneHazSZone.Contains(false) == true)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A single overlapping pixel counts as touching the zone. The search stops at the first
        /// one.
        /// </summary>
        bool CheckTwoArray(ref byte[,] oneZone, ref byte[,] aChekingPixelsByte)
        {

            for (int i = 0; i < oneZone.GetLength(0); i++)
            {
                for (int j = 0; j < oneZone.GetLength(1); j++)
                {
                    // Both arrays must have the same dimensions, because the loop bounds are taken
                    // from oneZone only.
                    if ((oneZone[i, j] == 1) && (aChekingPixelsByte[i, j] == 1))
                    {
                        return true;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Похоже на то что реализованно в скрипте, но для всей текстуры сразу
        /// </summary>
        /// <param name="aChekingPixels">Массив выделений</param>
        /// <param name="aZonesPixels">Массив зон</param>
        /// <param name="aCorrectZones">Учитывать только правильно выбранные</param>
        /// <returns>Истина если ответ правильный</returns>
        bool CheckTwoArray(Color32[] aChekingPixels, Color32[] aZonesPixels, bool aCorrectZones)
        {
            // This applies the same 95% rule as the byte version but has no per-zone check. The
            // loop follows aZonesPixels.Length, so aChekingPixels must be at least as long.
            float ZERO_AMERCIMENT = 0.95f; //настраиваемая точность
            float drewedColorRight = 0;
            float backgroundColorRight = 0;
            for (int z = 0; z < aZonesPixels.Length; ++z)
            {
                if (!GlobalManager.CompareColors(aChekingPixels[z], DrawColors.TRANSPARENT_COLOR))
                {
                    if (!GlobalManager.CompareColors(aZonesPixels[z], DrawColors.BACKGROUND_CHECK_COLOR))
                    {
                        drewedColorRight++;
                    }
                    else
                    {
                        backgroundColorRight++;
                    }
                }
            }

            if (drewedColorRight / (drewedColorRight + backgroundColorRight) >= ZERO_AMERCIMENT)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Проверяем массив заполнения со слоем ответа Учителя
        /// </summary>
        /// <param name="aZonesPixels">Проекция зон учителя</param>
        /// <param name="aChekingPixelsByte">Проекция выделения ученика</param>
        /// <param name="i">Начальная координата по ширине</param>
        /// <param name="j">Начальная координата по высоте</param>
        /// <param name="textureWidth">Ширина текстуры</param>
        /// <param name="textureHeight">Высота текстуры</param>
        /// <param name="arrayOfBusyes">Массив уже пройденных пикселей</param>
        /// <returns>Истина если ученик коснулся зоны</returns>
        bool GetSingleTeacherZone(byte[,] aZonesPixels, byte[,] aChekingPixelsByte, int i, int j, int textureWidth, int textureHeight, ref byte[,] arrayOfBusyes)
        {

            // Find the first 'busy' cell in provided template array
            Stack<Coords> coordsStack = new Stack<Coords>();
            byte[,] declarSingledLayer = new byte[textureWidth, textureHeight]; //Если это первый слой - Заполняем его;

            int widthLeft;
            int widthRight;
            bool isZoneCompleted = false;
            coordsStack.Push(new Coords(i, j));
            declarSingledLayer[i, j] = aZonesPixels[i, j];

            // The seed pixel is tested separately because the left scan starts at x-1 and the
            // right scan at x. In column 0 the seed would otherwise only be counted through the
            // right scan.
            if (aChekingPixelsByte[i, j] == 1) { isZoneCompleted = true; }

            arrayOfBusyes[i, j] = 1;

            while (coordsStack.Count > 0)
            {

                // get the next coords from the stack
                Debug.Log("coordsStack.Count: " + coordsStack.Count);

                Coords curCoords = coordsStack.Pop();
                widthLeft = curCoords.x - 1;
                widthRight = curCoords.x;

                if (widthLeft < 0) widthLeft = 0;
                if (widthRight < 0) widthRight = 0;
                if (widthRight >= textureWidth) widthRight = textureWidth - 1;
                if (widthLeft >= textureWidth) widthLeft = textureWidth - 1;


                Debug.Log("!!!!!!!!!!!!!!!!!x = " + widthLeft + "  CurCoords.y: " + curCoords.y);

                // Go back left until null template or left-edge reached
                while (aZonesPixels[widthLeft, curCoords.y] == 1)
                {
                    // set the 'declared' and 'busy'
                    declarSingledLayer[widthLeft, curCoords.y] = aZonesPixels[widthLeft, curCoords.y];
                    if (aChekingPixelsByte[widthLeft, curCoords.y] == 1) { isZoneCompleted = true; }

                    arrayOfBusyes[widthLeft, curCoords.y] = 1;
                    widthLeft--;

                    if (widthLeft < 0) break;

                }


                // Go right until template is null-'busy' or right-edge is reached
                while (aZonesPixels[widthRight, curCoords.y] == 1)
                {
                    declarSingledLayer[widthRight, curCoords.y] = aZonesPixels[widthRight, curCoords.y]; //declar to be free position
                    if (aChekingPixelsByte[widthRight, curCoords.y] == 1) { isZoneCompleted = true; }

                    arrayOfBusyes[widthRight, curCoords.y] = 1;
                    widthRight++;
                    if (widthRight >= textureWidth) break;
                }

                // Now scan up and down, saving start-stop of the current line

                bool bRunning;

                // move up
                bRunning = false;
                // As in the analyser's fill, only columns strictly between widthLeft and
                // widthRight belong to the current run.
                for (int index = widthRight - 1; index > widthLeft; index--)
                {
                    if (curCoords.y - 1 < 0) break;
                    if (aZonesPixels[index, curCoords.y - 1] == 1 && declarSingledLayer[index, curCoords.y - 1] != 1) // if this is free position
                    {
                        if (!bRunning)
                        {
                            coordsStack.Push(new Coords(index, curCoords.y - 1));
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
                    if (curCoords.y + 1 >= textureHeight) break;
                    if (aZonesPixels[index, curCoords.y + 1] == 1 && declarSingledLayer[index, curCoords.y + 1] != 1)
                    {
                        if (!bRunning)
                        {
                            coordsStack.Push(new Coords(index, curCoords.y + 1));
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

            return isZoneCompleted;
        }
        #endregion

        #region Методы для отладки

        public static void RemoveToFile(byte[,] teacherZone)
        {
            try
            {
                FileStream ostrm = File.Create("C:\\temp\\test" + System.DateTime.Now.ToString("HH_mm_ss_ff") + ".txt");
                BinaryWriter writer = new BinaryWriter(ostrm);

                // Rows are written from the highest j down, so row 0 of the texture, which is the
                // bottom, appears last in the file.
                for (var jj = teacherZone.GetLength(1) - 1; jj >= 0; jj--)
                {
                    for (var ii = 0; ii < teacherZone.GetLength(0); ii++)
                    {
                        if (teacherZone[ii, jj] == 1) writer.Write("*");
                        else writer.Write(".");

                    }
                    writer.Write("\n");
                }

                writer.Close();
            }
            catch (Exception e)
            {

                Debug.Log("Ex File Stream:  " + e);
            }

        }

        #endregion

    }
}
