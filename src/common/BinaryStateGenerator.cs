/*
 * Serializes drawing states into a DataBuffer in list order. For each state it writes the type
 * byte and then that type's fields: four color components, the width, or x, y and click type. Any
 * other type writes only its type byte. BinaryStateParser reads the fields back in this same
 * order.
 */
using System.Collections.Generic;
using Assets.Server;
using Assets.common.draw;
using System;

namespace Assets.common
{
	public class BinaryStateGenerator
	{
		private DataBuffer data = new DataBuffer();

		public BinaryStateGenerator(List<DrawState> aStates)
		{
			for (int i = 0; i<aStates.Count; i++)
			{
				byte type = aStates[i].type;
				data.Add (type);
				if (aStates[i].type == DrawInfo.COLOR_STATE)
				{
					data.Add (aStates[i].colorR);
					data.Add (aStates[i].colorG);
					data.Add (aStates[i].colorB);
					data.Add (aStates[i].colorA);
				}
				else
				if (aStates[i].type == DrawInfo.WIDTH_STATE)
				{
					data.Add (aStates[i].width);
				}
				else
				if (aStates[i].type == DrawInfo.POSITION_STATE)
				{
					data.Add (aStates[i].x);
					data.Add (aStates[i].y);
					data.Add (aStates[i].clickType);
				}
			}
		}

		~BinaryStateGenerator()
		{
			data.Clear ();
			data = null;
		}

		/// <summary>
		/// Возвращает буфер данных
		/// </summary>
		/// <returns></returns>
		public byte[] GetBuffer()
		{
			return data.GetBuffer ();
		}

		/// <summary>
		/// Возвращает размер буфера данных
		/// </summary>
		/// <returns></returns>
		public UInt32 GetBufferSize()
		{
			return data.GetBufferSize ();
		}
	}
}
