/*
 * Holds outgoing packets so they can be sent again. Each entry is a Hashtable with the keys
 * messageID, messageType and outPacket. AddMessage appends entries only while the queue is
 * started. RemoveMessage drops an entry by ID, ResetUpload drops the upload-related types, and
 * ResendAllMessages sends every entry in insertion order through a TestsSession without removing
 * any. Every access to the list happens under a lock on m_messages itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AssemblyCSharp;

namespace Assets.Server
{

public class MessagesQueue
{
    #region Членые данные

    private List<Hashtable> m_messages;
    private static MessagesQueue m_instance;
    private bool m_isWorking;

    #endregion

    #region Конструктор

    /// Создание экземпляра.
    public MessagesQueue() 
	{
        m_messages = new List<Hashtable>();
        m_isWorking = true;
    }

    #endregion

    #region Публичные функции

    /// <summary>
    /// Creates the shared instance lazily on first call. The public constructor can still create
    /// separate instances that do not share this queue.
    /// </summary>
    public static MessagesQueue GetInstance() {
		if(m_instance == null)
            m_instance = new MessagesQueue();
        return m_instance;
	}

    public void Reset()
    {
        lock(m_messages)
            m_messages.Clear();
    }

	/// <summary>
	/// Removes upload-part, fullscreen-image and get-file packets and keeps all others in their
	/// order. i advances only when nothing is removed, because RemoveAt shifts the next entry into
	/// slot i.
	/// </summary>
	public void ResetUpload() 
	{
		lock(m_messages)
		{
			var i = 0;
			while(i < m_messages.Count)
			{
				var hash = m_messages[i];
				var mType = (byte)hash["messageType"];
				if(mType == (byte)DataBuffer.MESSAGE_TYPE.UPLOAD_FILE_PART_OUT)
					m_messages.RemoveAt(i);
				else if(mType == (byte)DataBuffer.MESSAGE_TYPE.FULLSCREEN_IMAGE_OUT)
					m_messages.RemoveAt(i);
				else if(mType == (byte)DataBuffer.MESSAGE_TYPE.GET_FILE_OUT)
					m_messages.RemoveAt(i); 
				else
					i++;
			}
		}
    }

    public void Start()
	{
		m_isWorking = true;
	}

	public void Stop()
	{
		m_isWorking = false;
	}

    /// <summary>
    /// While the queue is stopped, new packets are dropped rather than held until Start.
    /// </summary>
    public void AddMessage(ushort messageID, byte messageType, DataBuffer outPacket) {
        if(m_isWorking == false)
            return;
        var ht = new Hashtable();
        ht["messageID"] = messageID;
        ht["messageType"] = messageType;
        ht["outPacket"] = outPacket;

        lock(m_messages)
            m_messages.Add(ht);
    }

    /// <summary>
    /// Only the first entry with a matching ID is removed, so any duplicates stay queued.
    /// </summary>
    public void RemoveMessage(ushort messageID) {
        lock(m_messages) {
            for(int i=0; i<m_messages.Count; i++) {
                var ht = m_messages[i];
                var mID = (ushort)ht["messageID"];
                if(mID == messageID) {
                    m_messages.RemoveAt(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Resent entries stay in the queue; they leave only through RemoveMessage or a reset. Each
    /// SendData call runs while the lock is held.
    /// </summary>
    public void ResendAllMessages(TestsSession session) {
        lock(m_messages) {
            for(int i=0; i<m_messages.Count; i++) {
                var ht = m_messages[i];
                var mType = (byte)ht["messageType"];
                var mID = (ushort)ht["messageID"];
                var outPacket = (DataBuffer)ht["outPacket"];
                Debug.Log("[QUEUE] Resend packet " + mID + " with type = " + mType);
                session.SendData(mType, mID, outPacket.GetBuffer(), outPacket.GetBufferSize());
            }
        }
    }

    #endregion
}

}
