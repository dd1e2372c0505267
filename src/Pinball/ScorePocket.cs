using UnityEngine;

namespace Pinball
{
    /// <summary>
    /// One pocket of a ScoreBoard. The board deals it a digit with Set and polls IsTripped every
    /// frame; each trip of the pocket's piece adds its digit to the board's score once.
    /// </summary>
    public class ScorePocket : PinballComponent
    {
        private int m_score;
        private int m_reportedTrips = 0;

        // the digit this pocket holds
        public int Score
        {
            get { return m_score; }
        }

        public void Set(int digit)
        {
            m_score = digit;
            TextMesh textMesh = GetComponentInChildren<TextMesh>();
            if (textMesh != null)
            {
                textMesh.text = digit.ToString();
            }
        }

        public override void OnReset()
        {
            m_reportedTrips = 0;
        }

        /// <summary>
        /// True once per trip of the piece, even though the piece stays tripped for several frames,
        /// so a polling board does not count one trip as many. A reset of the piece's counter is
        /// followed, not reported.
        /// </summary>
        public override bool IsTripped()
        {
            int tripCounter = GetTripCounter();
            bool isNewTrip = base.IsTripped() && tripCounter > m_reportedTrips;
            m_reportedTrips = tripCounter;
            return isNewTrip;
        }
    }
}
