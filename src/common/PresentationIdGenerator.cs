/*
 * Creates presentation identifiers and remembers them, using one instance that is created on first
 * use. GetUnicPresentationID builds an id from the current local date-time text plus a random
 * number. It retries until the id is not among those already issued, then records it and makes it
 * current. ResetPresentationID clears only the current id, so earlier ids are still excluded
 * later. Locking the instance guards both the list and the current id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Assets.common
{
    public class PresentationIdGenerator
    {
        private static PresentationIdGenerator instance = null;
        List<string> m_presentationsIDs = new List<string>();
        string m_currentPresentationID = string.Empty;

        public static PresentationIdGenerator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PresentationIdGenerator();
                }

                return instance;
            }

        }
        public bool IsHavePresentationID()
        {
            // Reads the current id through the locked getter; an empty string means no id is
            // current.
            if (GetCurrentPresentationID() == string.Empty)
            {
                return false;
            }
            return true;
        }

        public void ResetPresentationID()
        {
            lock (this)
            {
                m_currentPresentationID = string.Empty;
            }
        }

        public string GetCurrentPresentationID()
        {
            string aCurrentPresentationID = string.Empty;

            lock (this)
            {
                aCurrentPresentationID = m_currentPresentationID;
            }

            return aCurrentPresentationID;
        }

        public string GetUnicPresentationID()
        {
            string aUnicID = string.Empty;
            lock (this)
            {
                // The loop runs until it draws an id not in the list, so the number of tries
                // depends on how often the random part collides.
                do
                {
                    aUnicID = GetID();
                }
                while (IsExistID(aUnicID));

                m_presentationsIDs.Add(aUnicID);
                m_currentPresentationID = aUnicID;
            }

            return aUnicID;
        }

        string GetID()
        {
            // DateTime.ToString formats with the current culture, so the text depends on the
            // locale, and it usually has only second resolution.
            string id = System.DateTime.Now.ToString();
            // With int arguments the upper bound is excluded, giving 0 to 65534; the number is
            // appended as digits with no separator.
            int randNumb = UnityEngine.Random.Range(0, 65535);
            id += randNumb;

            return id;
        }


        bool IsExistID(string anID)
        {
            for (int i = 0; i < m_presentationsIDs.Count; i++)
            {
                if (m_presentationsIDs[i] == anID)
                {
                    return true;
                }
            }

            return false;

        }
    }
}
