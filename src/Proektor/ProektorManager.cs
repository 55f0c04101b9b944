using System;
using AssemblyCSharp;
using Assets.Server;

namespace Assets.Proektor
{
    /// <summary>
    /// Parks the rating packets that arrive on the network thread (IN 10 rating data, IN 18 rating
    /// panel, IN 24 race student) until the main thread reads them. The reader uses a field and
    /// sets it back to null, so a packet that has not been read yet is replaced by a newer one.
    /// </summary>
    public class ProektorManager
    {
        private static ProektorManager m_instance = null;

        public ShowRatingIn m_ratingPacket = null;
        public RatingPanelIn m_panelRatingIn = null;
        public ShowRaceStudentIn m_showRaceStudentIn = null;

        public static ProektorManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new ProektorManager();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// Called right after Participator.GetInstance on each connect. Handlers are assigned, not
        /// added, so a reused Participator keeps one of each; packets of an earlier session are
        /// dropped.
        /// </summary>
        public void SetAppHandlers()
        {
            m_ratingPacket = null;
            m_panelRatingIn = null;
            m_showRaceStudentIn = null;

            Participator.Instance.evOnShowRating = OnShowRating;
            Participator.Instance.evOnRatingPanel = OnRatingPanel;
            Participator.Instance.evOnShowRaceStudent = OnShowRaceStudent;
        }

        private void OnShowRating(object sender, EventArgs e)
        {
            m_ratingPacket = (ShowRatingIn)sender;
        }

        private void OnRatingPanel(object sender, EventArgs e)
        {
            m_panelRatingIn = (RatingPanelIn)sender;
        }

        private void OnShowRaceStudent(object sender, EventArgs e)
        {
            m_showRaceStudentIn = (ShowRaceStudentIn)sender;
        }
    }
}
