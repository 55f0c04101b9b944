/*
 * Base for incoming packets: each constructor hands a DataReader to the subclass, which parses it
 * in Analyse. The byte-array constructors copy the chosen range, or fall back to a reader built
 * with no data.
 */
using UnityEngine;

namespace Assets.Server {
	public abstract class PacketIn {
		protected DataReader data;	
		protected uint iDataSize;
		protected string report;
		public uint packetID;

		public PacketIn(byte[] aData) : this(aData, 0, aData == null ? 0 : aData.Length) {
		}

		public PacketIn(byte[] aData, int aDataOffset, int aDataSize) {
			bool all_ok = true;
			all_ok &= (aData != null);
			all_ok &= (aDataOffset >= 0);
			all_ok &= (aDataSize >= 0);
			if (aData != null) {
				// Checked only for a non-null array, so a range past its end selects the no-data
				// branch.
				all_ok &= ((aDataOffset + aDataSize) <= aData.Length);
			}		
			if (all_ok) {
				// copy data from domain		
				byte[] bCopy = new byte[aDataSize];
				int j = 0;
				for (int i=aDataOffset; j<aDataSize; i++) {
					bCopy[j] = aData[i];
					j++;
				}
				data = new DataReader (bCopy);
				iDataSize = (uint) bCopy.Length;
			}
			else {
				data = new DataReader ();
				iDataSize = 0;
			}			
		}

		/// <summary>
		/// Shares the caller's reader without copying; a null reader leaves iDataSize at 0.
		/// </summary>
		public PacketIn(DataReader aData) {
			data = aData;
			if (data != null) {
				iDataSize = (uint) data.GetDataSize();
			}
		}

		public abstract bool Analyse();

		protected bool EndOfData() {
			return data.EndOfData();		
		}

		public uint GetPacketID() {
			return packetID;
		}
	}
}
