/*
 * Rebuilds the DrawState list from a byte stream written by BinaryStateGenerator, reading each
 * type's fields in the same order. Analyse must run before GetStates returns anything useful. If
 * any read fails, Analyse returns false at once, and the states parsed up to that point stay in
 * the list.
 */
using System.Collections.Generic;
using Assets.Server;
using Assets.common.draw;

namespace Assets.common
{
	public class BinaryStateParser : PacketIn
	{
		// копия данных буфера
		private byte[] m_data;
		//обработанные данные
		private List<DrawState> states = new List<DrawState>();

		public BinaryStateParser (byte[] aData, int aDataOffset, int aDataSize) : base(aData, aDataOffset, aDataSize)
		{}

		/// <summary>
		/// Обработка пакета
		/// </summary>
		/// <returns> true - если пакет прошёл обработку</returns>
		public override bool Analyse()
		{
			while (!data.EndOfData())
			{
				DrawState state = new DrawState();
				if (!data.Read (ref state.type))
				{
					return false;
				}
				if (state.type == DrawInfo.COLOR_STATE)
				{
					if (!data.Read (ref state.colorR))
					{
						return false;
					}
					if (!data.Read (ref state.colorG))
					{
						return false;
					}
					if (!data.Read (ref state.colorB))
					{
						return false;
					}
					if (!data.Read (ref state.colorA))
					{
						return false;
					}
				}
				else
				if (state.type == DrawInfo.WIDTH_STATE)
				{
					if (!data.Read (ref state.width))
					{
						return false;
					}
				}
				else
				if (state.type == DrawInfo.POSITION_STATE)
				{
					if (!data.Read (ref state.x))
					{
						return false;
					}
					if (!data.Read (ref state.y))
					{
						return false;
					}
					if (!data.Read (ref state.clickType))
					{
						return false;
					}
				}
				// A type byte that matches no known type is still added, with only its type field
				// set.
				states.Add (state);
			}
			// After the loop ends normally this is true, so success means every byte was consumed
			// by a complete state.
			return data.EndOfData ();
		}

		/// <summary>
		/// Получить обработанные дынные
		/// </summary>
		/// <returns></returns>
		public List<DrawState> GetStates()
		{
			return states;
		}

	    ~BinaryStateParser()
	    {
            data = null;
	    }
	}
}
